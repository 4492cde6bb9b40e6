/*
 * Classifies a study by testing its description words, body part and price against an ordered list
 * of rules, and remembers the first rule that matches. Rules come from DataTable rows or from
 * comma-separated include strings added one at a time. IsCompare resets MatchItem before each
 * search, so MatchItem reflects only the latest call.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace dorvevia.basic.dicom
{
    public class CStudyClassify
    {
        private List<CStudyClassifyItem> Items = new List<CStudyClassifyItem>();
        private CStudyClassifyItem m_MatchItem = null;

        public CStudyClassify()
        {

        }

        /// <summary>
        /// Builds one rule per row, in table order, and that order is the priority IsCompare uses.
        /// A row missing a read column or holding a non-numeric id or price throws.
        /// </summary>
        public CStudyClassify(DataTable dt)
        {
            for(int i=0; i<dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];

                CStudyClassifyItem item = new CStudyClassifyItem(dr);
                Items.Add(item);
            }
        }

        /// <summary>
        /// Adds a rule with include words only. Blank input adds nothing and returns false, and a
        /// null argument throws on Trim. With price bounds of 0 any price passes, and the empty
        /// BodypartCode matches only an empty cleaned body part.
        /// </summary>
        public bool AddItem(string sInclude)
        {
            bool rc = false;

            if(!sInclude.Trim().Equals(""))
            {
                CStudyClassifyItem item = new CStudyClassifyItem();
                item.IncludeString = sInclude;

                this.Items.Add(item);

                rc = true;
            }

            return rc;
        }

        /// <summary>
        /// 분류된 검사내용의 매핑아이템을 참조한다.
        /// </summary>
        public CStudyClassifyItem MatchItem
        {
            get { return m_MatchItem; }
        }

        /// <summary>
        /// 자동분류의 소견,BodyPart가 일치하는지 확인한다.
        /// </summary>
        /// <param name="sStudy">소견</param>
        /// <param name="sBodypart">바디파트</param>
        /// <returns></returns>
        public bool IsCompare(string sStudy, string sBodypart, int nPrice)
        {
            bool rc = false;

            // Cleared first so a failed search leaves no stale match from an earlier call.
            m_MatchItem = null;

            for(int i=0; i<Items.Count; i++)
            {
                // Rules are tried in list order, and the loop stops at the first one that matches.
                if(Items[i].IsCompare(sStudy, sBodypart, nPrice))
                {
                    m_MatchItem = Items[i];
                    rc = true;

                    break;
                }
            }

            return rc;
        }

        /// <summary>
        /// 아이템 개수
        /// </summary>
        public int Count
        {
            get { return Items.Count; }
        }

    }

    public class CStudyClassifyItem
    {
        private List<string> m_lstInclude = new List<string>();
        private string m_sIncludeString = "";
        private List<string> m_lstExclude = new List<string>();
        private string m_sExcludeString = "";

        public List<string> IncludeList
        {
            get { return m_lstInclude; }
        }

        public string IncludeString
        {
            get { return m_sIncludeString; }
            set
            {
                m_sIncludeString = value;

                // The whole string is trimmed and upper-cased, then split on commas with empty
                // pieces dropped. For example, "ct,brain" gives CT and BRAIN, while spaces next to
                // a comma stay inside the pieces.
                string sTemp = m_sIncludeString.Trim().ToUpper();
                string[] sSpllits = sTemp.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                m_lstInclude = new List<string>(sSpllits);
            }
        }

        public List<string> ExcludeList
        {
            get { return m_lstExclude; }
        }

        public string ExcludeString
        {
            get { return m_sExcludeString; }
            set
            {
                m_sExcludeString = value;

                string sTemp = m_sExcludeString.Trim().ToUpper();
                string[] sSpllits = sTemp.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                m_lstExclude = new List<string>(sSpllits);
            }
        }

        public int StudyId { get; set; } = 0;
        public int HospitalId { get; set; } = 0;
        /// <summary>
        /// A bound of 0 disables that price check in IsCompare.
        /// </summary>
        public int PriceLt { get; set; } = 0;
        public int PriceGt { get; set; } = 0;
        public string SectionCode { get; set; } = "";
        public string ModalityCode { get; set; } = "";
        public string BodypartCode { get; set; } = "";
        public string BodypartName { get; set; } = "";

        public CStudyClassifyItem()
        {

        }

        public CStudyClassifyItem(DataRow dr)
        {
            // int.Parse throws on an empty or non-numeric value, so a DBNull cell here fails
            // construction.
            this.StudyId = int.Parse(dr["stdid"].ToString());
            this.HospitalId = int.Parse(dr["hspid"].ToString());

            this.SectionCode = dr["seccd"].ToString();
            this.BodypartCode = dr["bdycd"].ToString();
            this.BodypartName = dr["bdynm"].ToString();
            this.ModalityCode = dr["modcd"].ToString();
            // Going through the property setters also rebuilds IncludeList and ExcludeList.
            this.IncludeString = dr["innnm"].ToString();
            this.ExcludeString = dr["outnm"].ToString();

            this.PriceLt = int.Parse(dr["prilt"].ToString());
            this.PriceGt = int.Parse(dr["prigt"].ToString());
        }

        public bool IsCompare(string sStudy, string sBodypart, int nPrice)
        {
            bool rc = false;

            bool bInclude = false; //포함,제외 관련 검사일 경우.

            string sTemp = sStudy.Trim().ToUpper();
            // In the description, punctuation becomes spaces before splitting, so "CT-Brain(2)"
            // yields the words CT, BRAIN and 2.
            sTemp = System.Text.RegularExpressions.Regex.Replace(sTemp, @"[\[\]{}~`!@#$%^&*()_+\-=\\|/.,<>?;':""]", " ");

            string[] sStudySpllits = sTemp.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);

            sTemp = sBodypart.Trim().ToUpper();
            // In the body part, punctuation and spaces are removed entirely, so "L-Spine" becomes
            // "LSPINE". BodypartCode is compared as stored, so it must be upper case with no
            // spaces or punctuation to match.
            sTemp = System.Text.RegularExpressions.Regex.Replace(sTemp, @"[\[\]{}~`!@#$%^&*()_+\-=\\|/.,<>?;':""]", "");
            sTemp = sTemp.Replace(" ", "");

            int n = 0;

            // Counts include words found among the study words, each one at most once because of
            // the break.
            for (int i = 0; i < IncludeList.Count; i++)
            {
                string sInclude = IncludeList[i];

                for (int j = 0; j < sStudySpllits.Length; j++)
                {
                    string sStudyItem = sStudySpllits[j];

                    if (sInclude.Equals(sStudyItem))
                    {

                        n++;
                        break;
                    }
                }
            }

            bool rcEx = false;

            // Every include word must be present. An empty include list gives 0 equals 0, so this
            // step passes for any study. For example, include CT,BRAIN against "CT Brain w/o"
            // passes with n = 2.
            if (n.Equals(IncludeList.Count))
            {
                bInclude = true;

                rcEx = true;

                // Any exclude word present among the study words rejects the rule.
                for (int j = 0; j < ExcludeList.Count; j++)
                {
                    string sExclude = ExcludeList[j];
                    for (int k = 0; k < sStudySpllits.Length; k++)
                    {
                        string sStudyItem = sStudySpllits[k];

                        if (sExclude.Equals(sStudyItem))
                        {
                            rcEx = false;
                            break;
                        }
                    }

                    if (rcEx.Equals(false))
                    {
                        break;
                    }
                }
            }

            if (bInclude && rcEx)
            {
                bool bPriceLt = false;
                bool bPriceGt = false;

                // Both bounds are strict. With PriceLt 50000 and PriceGt 10000, a price of 30000
                // passes, while 50000 or 10000 fails.
                if (this.PriceLt.Equals(0) || nPrice < PriceLt)
                {
                    bPriceLt = true;
                }

                if (this.PriceGt.Equals(0) || nPrice > PriceGt)
                {
                    bPriceGt = true;
                }

                if (bPriceLt && bPriceGt)
                {
                     // The body part is checked last, only after the words and price have passed.
                     if (sTemp.Equals(this.BodypartCode))
                    {
                        rc = true;
                    }
                }
            }

            return rc;
        }

    }

}
