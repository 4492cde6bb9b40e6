/*
 * Search screen that lists studies and turns the selected grid rows into reading requests. Every
 * branch keys off JobAssist.GetTarget(). For the QR target (ELTERA), btnSearch_Click calls LetQR,
 * which asks JobAssist.DicomConn.Find and lays the grid out with DICOM-tag column names through
 * InitGridQR. Other targets go through LetSearch, which runs SQL_SelPacsList1, overlays request
 * states read from the local Temp table and lays out named columns through InitGrid. A right-click
 * on the grid opens cmsGrid, whose item Tag strings reach RunCommand; that calls RequestStudyData
 * (and, for most targets, RelatedStudy), which either queues the row with JobAssist.SendListAdd or
 * replaces the study's request row through SQL_DelUnique followed by SQL_InsUnique. Start-up runs
 * in three stages: the constructor sets panel visibility, Load arms timStart, and the first tick
 * runs InitForm to fill the combo boxes and build the grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Dicom;
using dorvevia.remote;
using RemoteClass;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;

namespace SydeVo
{
    /// <summary>
    /// User control holding the search panel, the result grid grd1 and the request context menu.
    /// The current selection in grd1 is the input for every request command, and m_bReady is the
    /// only state kept between searches.
    /// </summary>
    public class ucRequestList : UserControl
    {
        /// <summary>
        /// InitializeComponent has to run first, because InitializeMember sets Visible and Width on
        /// the panels it creates.
        /// </summary>
        public ucRequestList()
        {
            InitializeComponent();

            InitializeMember();
        }

        /// <summary>
        /// 초기화
        /// </summary>
        private void InitializeMember()
        {
            // ELTERA searches by a single date and has no body part or status condition. The date
            // panel shrinks to fit the label and the first picker.
            if (JobAssist.GetTarget().Equals(JobAssist.enTarget.ELTERA))
            {
                // QR 대상은 신체부위 입력란을 숨긴다.
                pnlBodypart.Visible = false;
                // The QR search path never reads cbo_state, so the status filter is hidden
                // together with the body part panel.
                pnlStatus.Visible = false;
                lblTo.Visible = false;
                dttpStudyDate2.Visible = false;
                pnlDate.Width = 172;
            }
            else
            {
                // 그 외 대상은 모든 검색 조건 표시
                pnlModal.Visible = true;
                // Non-QR targets show every search panel; 287 is the designer width that fits both
                // date pickers and the "~" label.
                pnlPatientId.Visible = true;
                pnlBodypart.Visible = true;
                pnlStatus.Visible = true;
                pnlStudyDesc.Visible = true;
                lblTo.Visible = true;
                dttpStudyDate2.Visible = true;
                pnlDate.Width = 287;
            }
        }

        #region 초기화

        /// <summary>
        /// Cleared whenever LetQR or LetSearch binds a new DataSource, and set by
        /// grd1_DataBindingComplete. For the HEAD-fixed target, this makes the Temp lookup that
        /// fills OPINION run only once per search instead of on every later binding-complete event.
        /// </summary>
        bool m_bReady = false;

        private void ucRequestList_Load(object sender, System.EventArgs e)
        {
            // For this target the body part is fixed to "HEAD" and the box is disabled, so
            // LetSearch always sends "HEAD" as the body-part argument. This target is called the
            // HEAD-fixed target in the comments below.
            if (JobAssist.GetTarget() == JobAssist.enTarget.Vatech)
            {
                tbBodyPart.Text = "HEAD";
                tbBodyPart.Enabled = false;
            }

            // InitForm is deferred to the first timer tick, about 100 ms after Load, so it runs
            // from the message loop rather than inside the Load handler.
            timStart.Interval = 100;
            timStart.Start();
        }

        private void timStart_Tick(object sender, System.EventArgs e)
        {
            // Stopping the timer before InitForm keeps it one-shot; a repeating tick would append
            // the state items and modality items again every 100 ms.
            timStart.Stop();
            InitForm();
        }

        /// <summary>
        /// Fills the date pickers, the modality and state combos, menu availability and the grid
        /// layout. It needs the designer controls, and a second call would append the state items
        /// and InitModal's modality items again.
        /// </summary>
        private void InitForm()
        {
            // 검색일자 초기화
            dttpStudyDate1.Value = DateTime.Now;
            dttpStudyDate2.Value = DateTime.Now;

            // Target 별 Modality 정의
            if (JobAssist.GetTarget() == JobAssist.enTarget.Vatech)
            {
                #region Modal 셋팅....
                // DropDownList에 Display Member와 Value Member 바인딩
                Dictionary<int, string> enums = new Dictionary<int, string>();
                // The HEAD-fixed target filters by numeric modality code. LetSearch sends
                // cboModal.SelectedValue, which is the Key, so picking "CT" sends "5" and "전체"
                // sends "-1".
                enums.Add(-1, "전체");
                enums.Add(1, "파노라마");
                enums.Add(2, "스탠다드 엑스레이");
                enums.Add(3, "구강카메라");
                enums.Add(4, "세팔로");
                enums.Add(5, "CT");
                // A BindingSource over the dictionary exposes its KeyValuePair entries, which is
                // why DisplayMember and ValueMember name the pair's Value and Key properties.
                cboModal.DataSource = new BindingSource(enums, null);
                cboModal.DisplayMember = "Value";
                cboModal.ValueMember = "Key";
                #endregion
            }
            else
            {
                // Other targets list modalities from the ModalList setting as plain strings, and
                // LetSearch and LetQR send cboModal.Text.
                InitModal();
            }

            // 상태 초기화
            cbo_state.Items.AddRange(new object[] { "전체", "비교영상대기", "의뢰영상대기", "비교영상전송완료", "의뢰영상전송완료", "판독완료", "의뢰취소" });
            // These labels must stay identical to the strings LetSearch writes into the REQUEST
            // column, because the state filter compares cbo_state.Text with that column. Index 0
            // ("전체") means no filter.
            cbo_state.SelectedIndex = 0;

            // Request Control
            cmsRequestEmergency.Enabled = global::SydeVo.Properties.Settings.Default.EmergencyUse;
            cmsRequestOldfilm.Enabled = global::SydeVo.Properties.Settings.Default.OldFilmUse;

            // Grid 초기화
            if (JobAssist.GetTarget() == JobAssist.enTarget.ELTERA)
            {
                // The QR grid is built from DICOM tag names, the others from the InitGrid design
                // string. btnSearch_Click clears the columns, and the search method rebuilds them
                // after each search.
                InitGridQR(grd1);
            }
            else
            {
                InitGrid(grd1);
            }
        }

        private void InitModal()
        {
            // Builds the modality list from the comma-separated ModalList setting. Each part is
            // trimmed and empty parts are dropped, so "CR, CT,,MR" gives the items "", "CR", "CT",
            // "MR".
            string[] arrModal = global::SydeVo.Properties.Settings.Default.ModalList.Split(new char[] { ',' });

            // The leading blank item lets the user search without a modality, because
            // cboModal.Text is then "".
            cboModal.Items.Add("");

            for (int i = 0; i < arrModal.Length; i++)
            {
                string sModal = arrModal[i].Trim();

                if (!sModal.Equals(""))
                {
                    cboModal.Items.Add(sModal);
                }
            }
        }

        #endregion

        // 기존영상 확인하여 비교영상 전송 전송요청
        private CResult RelatedStudy(string sReqKey, string sReqPatID)
        {
            // 동일 환자의 다른 영상의 판독의뢰 상태 확인
            CResult oResult = JobAssist.GetData("SQL_SelPacsList2", new string[] { sReqKey });
            // Queues at most one related study for the patient of sReqKey. SQL_SelPacsList2
            // returns candidate rows, and RadnetGetSentUID lists the study UIDs already sent for
            // sReqPatID. The first row whose STUDYINSUID is not in that list has its request row
            // replaced with state "R"; later rows wait for the next call. A lookup that is not a
            // DataTable, has no rows or has every UID already sent writes nothing.
            if (oResult.IsSucceed)
            {
                // 요청 성공
                if (oResult.DataStyle == CResult.enDataStyle.DataTable)
                {
                    // DataTable 까지....
                    DataTable dt = oResult.Data as DataTable;
                    // No candidate rows means there is no related study, and nothing is written.
                    if (dt.Rows.Count > 0)
                    {
                        // 중복 확인--;
                        List<string> lstSeded = new List<string>();
                        // If this lookup fails, its error is shown at once and lstSeded stays
                        // empty, so every candidate counts as unsent and the first one is queued.
                        CResult oXResult = JobAssist.RadnetGetSentUID(sReqPatID);
                        if (oXResult.IsSucceed)
                        {
                            if (oXResult.DataStyle == CResult.enDataStyle.List)
                            {
                                lstSeded = oXResult.Data as List<string>;
                            }
                        }
                        else
                        {
                            JobAssist.ShowResult(oXResult);
                        }
                        // Rows are tried in the order SQL_SelPacsList2 returns them. STUDYINSUID
                        // is compared with the sent list, and STUDYKEY is the key written to the
                        // request table.
                        foreach (DataRow row in dt.Rows)
                        {
                            string sStudyInsUID = row["STUDYINSUID"].ToString();
                            if (!lstSeded.Contains(sStudyInsUID))
                            {
                                string sStudyKey = row["STUDYKEY"].ToString();
                                // "R", "N" and "O" mark a related (comparison) image that is not
                                // an emergency and is sent as an outside request. The clinical
                                // summary comes from the row's opinion column.
                                string sRequest = "R"; // 비교
                                string sEMGYYN = "N";  // 응급 아님....
                                string sStudyDesc = row["STUDYDESC"].ToString();
                                string sCoCT = ""; // 영상진단의가 영상을 보고 작성하는 참고자료
                                string sPatID = row["PID"].ToString();
                                string sCCINFO = row["opinion"].ToString().Trim(); // 임상요약
                                string sStudyID = "";
                                // Only the PACCNO target reads a study id, which its nine-value
                                // SQL_InsUnique expects.
                                if (JobAssist.GetTarget() == JobAssist.enTarget.SView)
                                {
                                    sStudyID = row["PACCNO"].ToString();
                                }
                                string sInOutCode = "O"; // 외부 의뢰....

                                // 중복 삭제
                                oXResult = JobAssist.SaveAccDB("SQL_DelUnique", new string[] { sStudyKey });
                                // The existing row for this study key is deleted first so the
                                // insert cannot collide with it; if the delete fails, no insert is
                                // attempted.
                                if (oXResult.IsSucceed)
                                {
                                    // 배포 DB 에 의뢰 자료 삽입
                                    if (JobAssist.GetTarget() == JobAssist.enTarget.SView)
                                    {
                                        // The argument order has to match the SQL_InsUnique text
                                        // for the current target. Here there are nine values with
                                        // the study id before the in/out code; below, eight
                                        // without it.
                                        oXResult = JobAssist.SaveAccDB("SQL_InsUnique", new string[] { sStudyKey, sRequest, sEMGYYN, sStudyDesc, sCoCT, sPatID, sStudyID, sInOutCode, sCCINFO });
                                    }
                                    else
                                    {
                                        oXResult = JobAssist.SaveAccDB("SQL_InsUnique", new string[] { sStudyKey, sRequest, sEMGYYN, sStudyDesc, sCoCT, sPatID, sInOutCode, sCCINFO });
                                    }
                                    // A successful insert is only logged, not counted; failures
                                    // are merged into oResult.
                                    if (oXResult.IsSucceed)
                                    {
                                        // Insert 성공
                                        JobAssist.ShowResult(string.Format("[참조]State:{1} Key:{0}", sStudyKey, sRequest), "", false);
                                    }
                                    else
                                    {
                                        // Insert 실패
                                        oResult.AddResult(oXResult);
                                    }
                                }
                                else
                                {
                                    // 중복 확인 실패
                                    oResult.AddResult(oXResult);
                                }
                                // Stops after the first unsent study whether or not its insert
                                // succeeded, so each call handles at most one related study.
                                break; //  Series 별로 판독의뢰 처리: Series check 1번만 처리....
                            }
                            
                        }
                    }
                }
            }

            // Returns the SQL_SelPacsList2 result with any AddResult failures merged in; a failed
            // lookup is returned as it is.
            return oResult;
        }

        /// <summary>
        /// Passes sReq as the request style ("N" request, "D" cancel) and sEMGY as the emergency
        /// flag ("N" or "E") to RequestStudyData.
        /// </summary>
        private CResult RequestStudy(string sReq, string sEMGY)
        {
            return RequestStudyData(sReq, sEMGY);
        }

        /// <summary>
        /// Builds a JSON request for each selected QR-grid row after checking that
        /// JobAssist.RemoteObject answers. The cell values come from the columns InitGridQR names
        /// by DICOM tag.
        /// </summary>
        private CResult RequestStudyDicomGet(CRemote.RequestCode eRequest, CRemote.EmergencyCode eEmergency)
        {
            CResult oResult = new CResult();

            bool bCheck = false;

            // A null RemoteObject leaves bCheck false, so no rows are processed and an empty
            // result comes back.
            if (JobAssist.RemoteObject != null)
            {
                try
                {
                    // The GetDateTime call serves only as a reachability probe: any exception is
                    // recorded in oResult and all rows are skipped.
                    DateTime sd = JobAssist.RemoteObject.GetDateTime();
                    bCheck = true;
                }
                catch (Exception e)
                {
                    oResult.AddError(e.Message, e.ToString());
                }
            }

            if (bCheck)
            {
                // Walks the selection from last to first, the same order RequestStudyData uses.
                for (int i = grd1.SelectedRows.Count - 1; i >= 0; i--)
                {
                    DataGridViewRow r = grd1.SelectedRows[i];

                    #region 판독의뢰생성

                    // Make Data
                    string sInOutCode = r.Cells["0001,0003"].Value.ToString();
                    string sClinicalInfo = r.Cells["0001,0004"].Value.ToString();
                    string sPatientId = r.Cells["0010,0020"].Value.ToString();
                    string sPatientName = r.Cells["0010,0010"].Value.ToString();
                    string sPatientBOD = r.Cells["0010,0030"].Value.ToString();
                    string sPatientSex = r.Cells["0010,0040"].Value.ToString();
                    string sModality = r.Cells["0008,0061"].Value.ToString();
                    // No QR-grid column carries the body part, so it is sent empty.
                    string sBodyPart = "";
                    string sStudyId = r.Cells["0020,000D"].Value.ToString();
                    string sAccessNo = r.Cells["0008,0050"].Value.ToString();
                    string sStudyUid = r.Cells["0020,000D"].Value.ToString();
                    string sStudyDesc = r.Cells["0008,1030"].Value.ToString();
                    string sStudyDate = r.Cells["0008,0020"].Value.ToString();
                    string sStudyTime = r.Cells["0008,0030"].Value.ToString();
                    string sImages = r.Cells["0020,1208"].Value.ToString();

                    // The object holds top-level request fields plus nested patientInfo, studyInfo
                    // and makeInfo objects; the key names are exactly the strings written here.
                    JObject json = new JObject();
                    json.Add("requesstCode", eRequest.ToString());
                    json.Add("emergencyCode", eEmergency.ToString());
                    json.Add("inOutCode", sInOutCode);
                    // Each new request starts in CRemote.RequestState.Requesting. It is written by
                    // its enum name, as are the request and emergency codes.
                    json.Add("requestState", CRemote.RequestState.Requesting.ToString());
                    json.Add("serviceId", "SERVICE_ID_PLACEHOLDER");
                    json.Add("perKey", JobAssist.ServerToken);
                    json.Add("clinicalInfo", sClinicalInfo);

                    JObject pcj = new JObject();
                    // The nested object is added before it is filled. JObject.Add keeps this
                    // parentless instance, so the later pcj.Add calls show up inside json.
                    json.Add("patientInfo", pcj);
                    pcj.Add("patientId", sPatientId);
                    pcj.Add("patientName", sPatientName);
                    pcj.Add("patientBOD", sPatientBOD);
                    pcj.Add("patientSex", sPatientSex);

                    JObject scj = new JObject();
                    json.Add("studyInfo", scj);
                    scj.Add("modality", sModality);
                    scj.Add("bodypart", sBodyPart);
                    scj.Add("studyId", sStudyId);
                    scj.Add("accessNo", sAccessNo);
                    scj.Add("studyUid", sStudyUid);
                    scj.Add("studyDesc", sStudyDesc);
                    scj.Add("studyDate", sStudyDate);
                    scj.Add("studyTime", sStudyTime);
                    scj.Add("imageCount", sImages);

                    JObject mcj = new JObject();
                    json.Add("makeInfo", mcj);
                    // Requests built here carry makeType "qr" with empty start and end times.
                    mcj.Add("makeType", "qr");
                    mcj.Add("makeStartDTime", "");
                    mcj.Add("makeEndDTime", "");

                    #region QR 대상 전용....

                    if (JobAssist.GetTarget() == JobAssist.enTarget.ELTERA)
                    {
                        // hospitalKey joins the study id and accession number with the "|^@^|"
                        // separator, so "S1" and "A100" give "S1|^@^|A100".
                        json.Add("hospitalKey", string.Format("{0}|^@^|{1}", sStudyId, sAccessNo));
                    }

                    #endregion

                    #endregion
                }
            }

            // oResult holds only the reachability error, if there was one.
            return oResult;
        }

        /// <summary>
        /// Creates a request for every selected row and returns the merged failures. The QR target
        /// only queues the row with JobAssist.SendListAdd. Other targets may first queue a related
        /// study, send a cancel ("D") through the REST call, and then replace the study's request
        /// row with SQL_DelUnique and a target-specific SQL_InsUnique.
        /// </summary>
        private CResult RequestStudyData(string sStyle, string sEMGY)
        {
            CResult oResult = new CResult();

            // iAll counts rows visited and drives the progress text; iSuc counts only successful
            // SQL_InsUnique calls.
            int iAll = 0, iSuc = 0;
            // Runs from the last selected row to the first. Nothing in the loop changes the
            // selection, so SelectedRows.Count stays the same throughout.
            for (int i = grd1.SelectedRows.Count - 1; i >= 0; i--)
            {
                // Increase
                iAll++;

                // Display Message
                lblMessage.Text = string.Format("의뢰생성 중...{0}/{1}", iAll, grd1.SelectedRows.Count);
                // DoEvents repaints the progress label between rows; it also lets other queued UI
                // events run while the loop is in progress.
                Application.DoEvents();

                // Variables
                CResult oXResult = new CResult();

                #region 판독의뢰생성
                
                // Make Data
                DataGridViewCellCollection c = grd1.SelectedRows[i].Cells;

                // QR 대상
                if (JobAssist.GetTarget() == JobAssist.enTarget.ELTERA)
                {
                    // SendList 에 추가....
                    string sAccessNo = c["0008,0050"].Value.ToString();
                    // The QR grid's DICOM-tag columns supply the accession number, patient id and
                    // study instance UID.
                    string sPatientID = c["0010,0020"].Value.ToString();
                    string sStudyUID = c["0020,000D"].Value.ToString();

                    System.Collections.Specialized.NameValueCollection nvc = new System.Collections.Specialized.NameValueCollection();

                    // The keys go to SendListAdd as they stand. H2PTIO "O" matches the outside
                    // in/out code used on the database path, H2PTNE carries the emergency flag,
                    // and the accession number fills both H2KEY1 and H2KEY3.
                    nvc.Add("H2PTIO", "O");
                    nvc.Add("H2PTNE", sEMGY);
                    nvc.Add("H2PID", sPatientID);
                    nvc.Add("H2KEY1", sAccessNo);
                    nvc.Add("H2KEY2", sPatientID);
                    nvc.Add("H2KEY3", sAccessNo);
                    nvc.Add("H2KEY4", sStudyUID);
                    nvc.Add("H2PATH", "");

                    // Queued rows are not counted in iSuc, so the closing label counts only
                    // database inserts.
                    JobAssist.SendListAdd(nvc);
                }
                else
                {
                    // These names are the SQL_SelPacsList1 columns laid out by InitGrid, so this
                    // branch needs that layout.
                    string sStudyKey = c["STUDYKEY"].Value.ToString();
                    string sRequest = sStyle;
                    string sEMGYN = sEMGY;
                    string sStudyDesc = c["STUDYDESC"].Value.ToString();
                    string sCoCT = ""; // 영상진단의가 영상을 보고 작성하는 참고자료
                    string sPatID = c["PID"].Value.ToString();
                    string sPacsBodyPart = "";
                    if (JobAssist.GetTarget() == JobAssist.enTarget.PacsPlus)
                        sPacsBodyPart = c["BODYPART"].Value.ToString().Trim();
                    string sStudyID = "";
                    if (JobAssist.GetTarget() == JobAssist.enTarget.SView)
                    {
                        // The PACCNO target's study id, passed to its nine-value insert.
                        sStudyID = c["PACCNO"].Value.ToString();
                    }
                    string sInOutCode = "O"; // 외부 의뢰....

                    // Every target except the HEAD-fixed one may queue a related study before this
                    // row's own request is written, cancels included. A failure there is recorded
                    // but does not stop this row.
                    if (!(JobAssist.GetTarget() == JobAssist.enTarget.Vatech))
                    {
                        // 동일 환자의 다른 영상의 판독의뢰 상태 확인
                        oXResult = RelatedStudy(sStudyKey, sPatID);
                        if (oXResult.IsFailed)
                        {
                            oResult.AddResult(oXResult);
                        }
                        oXResult.Dispose();
                    }

                    // A cancel first needs the SEND_ID that SQL_MdbUIDCall returns for the study
                    // key, and the code reads its first row. The REST cancel is sent only if that
                    // lookup succeeds, and SQL_AddCancel records it only if the REST call
                    // succeeds.
                    if (sStyle.Equals("D"))
                    {
                        oXResult = JobAssist.LoadAccDB("SQL_MdbUIDCall", new string[] { sStudyKey });
                        if (oXResult.IsSucceed)
                        {
                            DataTable Reqlist = oXResult.Data as DataTable;
                            string reqID = Reqlist.Rows[0]["SEND_ID"].ToString().Trim();

                            oXResult = StudyPassiveCancel(JobAssist.ServerToken, sStudyKey, reqID);

                            if(oXResult.IsSucceed) {
                                oXResult = JobAssist.SaveAccDB("SQL_AddCancel", new string[] { sStudyKey, sStyle });
                            }
                        }
                        // oXResult holds whichever of the three calls ran last, so a failure at
                        // any step is reported here.
                        if (oXResult.IsFailed)
                        {
                            oResult.AddResult(oXResult);
                        }
                    }

                    // 중복 삭제
                    oXResult = JobAssist.SaveAccDB("SQL_DelUnique", new string[] { sStudyKey });
                    // Whatever the cancel outcome, the request row is then replaced with sRequest,
                    // so a cancel also writes state "D" through SQL_DelUnique and SQL_InsUnique.
                    if (oXResult.IsSucceed)
                    {
                        // 배포 DB 에 의뢰 자료 삽입
                        if (JobAssist.GetTarget() == JobAssist.enTarget.SView)
                        {
                            // The PACCNO target passes the study id and an empty clinical summary
                            // as its last two values.
                            oXResult = JobAssist.SaveAccDB("SQL_InsUnique", new string[] { sStudyKey, sRequest, sEMGYN, sStudyDesc, sCoCT, sPatID, sStudyID, sInOutCode, "" });
                        }
                        else
                        {
                            // Vatech 대상 추가 항목
                            if (JobAssist.GetTarget() == JobAssist.enTarget.Vatech)
                            {
                                // The study date and time are joined with one space into a single
                                // value.
                                string sStudyDateTime = c["STUDYDATE"].Value.ToString() + " " + c["STUDYTIME"].Value.ToString();
                                string sPName = c["PKNAME"].Value.ToString();
                                string sPBirth = c["PBIRTHDATETIME"].Value.ToString();
                                string sPSex = c["PSEX"].Value.ToString();
                                string sPAge = c["PATAGE"].Value.ToString();
                                // CC is the one column users can edit, so its cell may hold null.
                                // A typed note goes into the position where other targets pass
                                // STUDYDESC.
                                string sCC = c["CC"].Value == null? "" : c["CC"].Value.ToString();

                                // Thirteen values: the common eight, then study date-time and the
                                // patient's name, birth date, sex and age.
                                oXResult = JobAssist.SaveAccDB("SQL_InsUnique", new string[] { sStudyKey, sRequest, sEMGYN, sCC, sCoCT, sPatID, sInOutCode, "", sStudyDateTime, sPName, sPBirth, sPSex, sPAge });
                            }
                            else if (JobAssist.GetTarget() == JobAssist.enTarget.PacsPlusV5141)
                            {
                                string sPName = c["PKNAME"].Value.ToString();
                                string sPSex = c["PSEX"].Value.ToString();
                                string sPAge = c["PATAGE"].Value.ToString();
                                string sPBirth = c["PBIRTHDATETIME"].Value.ToString();
                                string sModality = c["MODALITY"].Value.ToString();
                                string sBodyPart = c["BODYPART"].Value.ToString();
                                string sStudyInsUID = c["STUDYINSUID"].Value.ToString();
                                string sStudyDate = c["STUDYDATE"].Value.ToString();
                                string sStudyTime = c["STUDYTIME"].Value.ToString();

                                string sSICK = c["SICKNAME"].Value.ToString();
                                // An empty SICKNAME falls back to the study description.
                                if (sSICK == null || sSICK == "") sSICK = sStudyDesc;


                                // Eighteen values: the common eight plus patient name, sex, birth
                                // date, age, modality, body part, study UID, date, time and
                                // SICKNAME.
                                oXResult = JobAssist.SaveAccDB("SQL_InsUnique", new string[]{ sStudyKey, sRequest, sEMGYN, sStudyDesc, sCoCT, sPatID, sInOutCode, "",
                                                                                                sPName, sPSex, sPBirth, sPAge, sModality, sBodyPart, sStudyInsUID, sStudyDate, sStudyTime, sSICK});
                            }
                            else
                            {
                                // The remaining targets use the eight-value form, with an empty
                                // clinical summary last.
                                oXResult = JobAssist.SaveAccDB("SQL_InsUnique", new string[] { sStudyKey, sRequest, sEMGYN, sStudyDesc, sCoCT, sPatID, sInOutCode, "" });
                            }
                        }

                        // Only a successful insert counts toward the "생성완료[success/total]" label.
                        if (oXResult.IsSucceed)
                        {
                            // Insert 성공
                            iSuc++;

                            JobAssist.ShowResult(string.Format("[의뢰]State:{1} Key:{0}", sStudyKey, sRequest), "", false);
                        }
                        else
                        {
                            // Insert 실패
                            oResult.AddResult(oXResult);
                        }
                    }
                    else
                    {
                        // 중복 확인 실패
                        oResult.AddResult(oXResult);
                    }

                }
                #endregion
            }

            // Display Message
            lblMessage.Text = string.Format("생성완료[{0}/{1}]", iSuc, grd1.SelectedRows.Count);
            // DoEvents lets the final label paint before the caller shows the result.
            Application.DoEvents();

            // Holds only the failures added through AddResult; a run with no failures returns the
            // CResult created at the top with nothing added.
            return oResult;
        }

        /// <summary>
        /// 지정된 명령을 실행한다.
        /// </summary>
        /// <param name="sCmd">실행할 명령</param>
        /// <returns>실행결과</returns>
        private CResult RunCommand(string sCmd, params object[] oArgs)
        {
            // Commands come from menu item Tags and are compared in upper case. An unknown command
            // returns the empty CResult created here.
            CResult oResult = new CResult();

            switch (sCmd.ToUpper())
            {
                // 일반영상 판독의뢰
                case "REQUEST_NORMAL":
                    {
                        // Style "N" with emergency "N" is a normal request; the emergency item
                        // sends "E", and the cancel item sends style "D".
                        oResult = RequestStudy("N", "N");
                        break;
                    }
                case "REQUEST_EMERGENCY":
                    {
                        oResult = RequestStudy("N", "E");
                        break;
                    }
                case "REQUEST_RELATED":
                    {
                        // Queues a related study for each selected row. oResult is overwritten on
                        // each pass, so only the last row's RelatedStudy result is returned.
                        for (int i = grd1.SelectedRows.Count - 1; i >= 0; i--)
                        {
                            // 기존영상 확인하여 비교영상 전송 전송요청
                            DataGridViewCellCollection c = grd1.SelectedRows[i].Cells;
                            string sStudyKey = c["STUDYKEY"].Value.ToString();
                            string sReqPatID = c["PID"].Value.ToString();
                            oResult = RelatedStudy(sStudyKey, sReqPatID);
                        }
                        break;
                    }
                case "REQUEST_CANCEL":
                    {
                        oResult = RequestStudy("D", "N");
                        break;
                    }
            }
            return oResult;
        }

        /// <summary>
        /// Sends the passive cancel for one request. The URL_STUDY_CANCEL resource is a format
        /// string whose {0}, {1} and {2} receive the request id, the token and a two-line reason
        /// naming the study key.
        /// </summary>
        private CResult StudyPassiveCancel(string strToken, string strUniqueId, string strReqId)
        {
            CResult oResult = new CResult();

            //--- REST API 호출 URL
            string strRequestUrl = global::SydeVo.Properties.Resources.ResourceManager.GetString("URL_STUDY_CANCEL");
            //--- REST API
            string strCancelRe = string.Format("수동의뢰취소\r\nUniqueId : {0}", strUniqueId);

            //--- REST API 전문생성
            string strPostVal = string.Format(strRequestUrl, strReqId, strToken, strCancelRe);

            string sEResult = "";

            // The returned CResult is what RequestStudyData checks before it records the cancel
            // with SQL_AddCancel.
            oResult = JobAssist.GetValueFromServer(null, ref sEResult, strPostVal, "delete");


            return oResult;
        }

        /// <summary>
        /// Shared Click handler for every cmsGrid item: the item's Tag names the command. An item
        /// with a null or blank Tag shows the empty result without running anything.
        /// </summary>
        private void ToolStripItem_Click(object sender, EventArgs e)
        {
            // 반환객체
            CResult oResult = new CResult();

            ToolStripItem m = sender as ToolStripItem;
            if (m != null)
            {
                if (m.Tag != null)
                {
                    if (!m.Tag.ToString().Trim().Equals(""))
                    {
                        // 명령태크 매개로 명령 실행....
                        oResult = RunCommand(m.Tag.ToString().Trim());
                    }
                }
            }

            // 결과 전시
            JobAssist.ShowResult(oResult);
        }

        #region Dicom QRScu

        private void InitGridQR(DataGridView grd)
        {
            // Cells change only through code, and whole rows are selected with several allowed at
            // once; the request commands iterate over that row selection.
            grd.EditMode = DataGridViewEditMode.EditProgrammatically; //수정 못하게
            grd.SelectionMode = DataGridViewSelectionMode.FullRowSelect; // Row 선택....
            grd.MultiSelect = true;                                   //멀티선택
            grd.RowHeadersVisible = false;
            grd.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
            grd.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;

            grd.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grd.AllowUserToAddRows = false;
            grd.AllowUserToResizeRows = false;
            grd.AllowUserToDeleteRows = false;
            grd.AllowUserToOrderColumns = true;
            grd.AllowUserToResizeColumns = true;

            // sCaptions and sColumns are parallel, with 20 entries each: column sColumns[i] gets
            // header sCaptions[i]. Column names are DICOM group,element tags, and the 0001,xxxx
            // names carry Request, Emergency, In/Out and CC.
            string[] sCaptions = {	"Request", "Emergency", "In/Out", "CC", "StudyDate", "StudyTime", "AccessNo", "QR Level", "AE Title", "Availability", 
                                     "Modal", "Modality",
                                     "StudyDescription", 
                                     "PatientID", "PatientName", "PatientBOD", "PatientSex", 
                                     "StudyInstanceUID", "StudyID", "Images"};

            string[] sColumns =	{	"0001,0001", "0001,0002", "0001,0003", "0001,0004", "0008,0020", "0008,0030", "0008,0050", "0008,0052", "0008,0054", "0008,0056",
                                    "0008,0060", "0008,0061", 
                                    "0008,1030", 
                                    "0010,0020", "0010,0010", "0010,0030", "0010,0040", 
                                    "0020,000D", "0020,0010", "0020,1208"};

            for (int i = 0; i < sColumns.Length; i++)
            {
                if (grd.Columns.Contains(sColumns[i]))
                {
                    DataGridViewColumn c = grd.Columns[sColumns[i]];
                    c.HeaderText = sCaptions[i];
                }
                else
                {
                    grd.Columns.Add(sColumns[i], sCaptions[i]);
                }
            }
        }
        #endregion

        #region MDB Search

        /// <summary>
        /// Lays out the non-QR grid from a design string built per target. Each entry is
        /// "NAME_!_Header_!_Width_!_Visible_!_Align_!_Sort", and entries end with "_@_". For
        /// example, "PID_!_P.ID_!_100_!_1_!_MC_!_S_@_" gives column PID with header "P.ID", width
        /// 100, visible, centred and automatically sortable.
        /// </summary>
        private void InitGrid(DataGridView grd)
        {
            grd.EditMode = DataGridViewEditMode.EditProgrammatically; //수정 못하게
            grd.SelectionMode = DataGridViewSelectionMode.FullRowSelect; // Row 선택....
            grd.MultiSelect = true;                                   //멀티선택
            grd.RowHeadersVisible = false;
            grd.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
            grd.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;

            grd.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grd.AllowUserToAddRows = false;
            grd.AllowUserToResizeRows = false;
            grd.AllowUserToDeleteRows = false;
            grd.AllowUserToOrderColumns = true;
            grd.AllowUserToResizeColumns = true;


            // Request	_!_ 
            // EMGY	_!_ 
            // CC	_!_
            // PID	_!_ 환자ID
            // (PACCNO)	_!_ IMPAX 고유환자ID
            // PKNAME	_!_ 환자명
            // PSEX	_!_ 성별
            // PBIRTHDATETIME	_!_ 생일
            // PATAGE	_!_ 나이
            // STUDYKEY	_!_ 검사 KEY
            // STUDYINSUID	_!_
            // ACCESSNUM	_!_ 접수번호
            // STUDYDATE	_!_ 검사일자
            // STUDYTIME	_!_ 검사시간
            // STUDYDESC	_!_ 검사명
            // MODALITY	_!_
            // BODYPART	_!_
            // SERIESCNT	_!_
            // IMAGECNT	_!_ 
            // OPINION	_!_ 판독문
            // EXAMSTATUS	_!_
            // REPORTSTATUS	_!_
            // CONFIRMSTATE	_!_
            // CONFIRMDATETIME	_!_ 확인일시
            // READINGDATETIME	_!_ 판독일시
            // READINGDR	_!_ 판독의
            // CONFIRMDR	_!_ 확인의


            string sDesign = "REQUEST_!_REQUEST_!_100_!_1_!_MC_!_S_@_";
            // Both CONFIRMSTATE targets show the confirm state right after REQUEST.
            if (JobAssist.GetTarget() == JobAssist.enTarget.PacsPlus || JobAssist.GetTarget() == JobAssist.enTarget.PacsPlusV5141)
                sDesign += "CONFIRMSTATE_!_CONFIRMSTATE_!_100_!_1_!_MC_!_S_@_";
            sDesign += "PID_!_P.ID_!_100_!_1_!_MC_!_S_@_";
            // The PACCNO target adds its column after PID; RequestStudyData and RelatedStudy read
            // PACCNO for this target.
            if (JobAssist.GetTarget() == JobAssist.enTarget.SView)
                sDesign += "PACCNO_!_P.ACCNO_!_100_!_1_!_MC_!_S_@_";
            sDesign += "PKNAME_!_P.Name_!_100_!_1_!_MC_!_S_@_";
            sDesign += "PSEX_!_Sex_!_100_!_1_!_MC_!_S_@_";
            sDesign += "PBIRTHDATETIME_!_Birthday_!_100_!_1_!_MC_!_S_@_";
            sDesign += "PATAGE_!_Age_!_100_!_1_!_MC_!_S_@_";
            sDesign += "STUDYKEY_!_StudyKey_!_100_!_1_!_MC_!_S_@_";

            
            if (JobAssist.GetTarget() == JobAssist.enTarget.PacsPlus || JobAssist.GetTarget() == JobAssist.enTarget.PacsPlusV5141)
                sDesign += "STUDYINSUID_!_StudyInsUID_!_100_!_1_!_MC_!_S_@_";         
            // Every target except the HEAD-fixed one gets the accession, study and count columns.
            // The HEAD-fixed target gets CC, OPINION and a shorter study set instead, which
            // grd1_DataBindingComplete and the left-click copy rely on.
            if (!(JobAssist.GetTarget() == JobAssist.enTarget.Vatech))
            {
                sDesign += "ACCESSNUM_!_AccessNum_!_100_!_1_!_MC_!_S_@_";
                sDesign += "STUDYDATE_!_StudyDate_!_100_!_1_!_MC_!_S_@_";
                sDesign += "STUDYTIME_!_StudyTime_!_100_!_1_!_MC_!_S_@_";
                sDesign += "STUDYDESC_!_StudyDesc_!_100_!_1_!_MC_!_S_@_";
                sDesign += "MODALITY_!_Modality_!_100_!_1_!_MC_!_S_@_";
                sDesign += "BODYPART_!_Bodypart_!_100_!_1_!_MC_!_S_@_";
                sDesign += "SERIESCNT_!_Series_!_100_!_1_!_MC_!_S_@_";
                sDesign += "IMAGECNT_!_Image_!_100_!_1_!_MC_!_S_@_";
            }
            else if (JobAssist.GetTarget() == JobAssist.enTarget.PacsPlusV5141)
            {
                sDesign += "SICKNAME_!_SICKNAME_!_100_!_1_!_MC_!_S_@_";
            }
            else
            {
                //-- Table Header
                sDesign += "CC_!_CC_!_100_!_1_!_MC_!_S_@_";
                sDesign += "OPINION_!_OPINION_!_100_!_1_!_MC_!_S_@_";
                sDesign += "STUDYDATE_!_StudyDate_!_100_!_1_!_MC_!_S_@_";
                sDesign += "STUDYTIME_!_StudyTime_!_100_!_1_!_MC_!_S_@_";
                sDesign += "STUDYDESC_!_StudyDesc_!_100_!_1_!_MC_!_S_@_";
                sDesign += "MODALITY_!_Modality_!_100_!_1_!_MC_!_S_@_";
                
            }
            // Status, confirm and reading columns are added only for the two CONFIRMSTATE targets.
            if (JobAssist.GetTarget() == JobAssist.enTarget.PacsPlus || JobAssist.GetTarget() == JobAssist.enTarget.PacsPlusV5141)
            {
                sDesign += "EXAMSTATUS_!_EXAMSTATUS_!_100_!_1_!_MC_!_S_@_";
                sDesign += "REPORTSTATUS_!_REPORTSTATUS_!_100_!_1_!_MC_!_S_@_";
                sDesign += "CONFIRMDATETIME_!_CONFIRMDATETIME_!_100_!_1_!_MC_!_S_@_";
                sDesign += "READINGDATETIME_!_Reading_!_100_!_1_!_MC_!_S_@_";
                sDesign += "READINGDR_!_Reading_!_100_!_1_!_MC_!_S_@_";
                sDesign += "CONFIRMDR_!_Confirm_!_100_!_1_!_MC_!_S_@_";
            }
            

            // RemoveEmptyEntries drops the empty piece after the final "_@_".
            string[] arrDesigns = sDesign.Split(new string[] { "_@_" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < arrDesigns.Length; i++)
            {
                // 0	- Name
                // 1	- Header Name
                // 2	- Width
                // 3	- Visible
                // 4	- Content Alignment
                // 5	- Sort

                // Init
                string col_0_ColName = "";
                string col_1_ColText = "";
                int col_2_Width = 100;
                bool col_3_Visible = true;
                string col_4_ContentA = "";
                string col_5_SortMode = "";

                // Read design row
                string sDesignRow = arrDesigns[i];

                // A design entry that does not split into exactly six fields is skipped without
                // notice.
                string[] arrDesignCol = sDesignRow.Split(new string[] { "_!_" }, StringSplitOptions.RemoveEmptyEntries);
                if (!sDesignRow.Equals("") && arrDesignCol.Length == 6)
                {
                    col_0_ColName = arrDesignCol[0].ToUpper();
                    col_1_ColText = arrDesignCol[1];
                    // A width that is not an integer falls back to 100.
                    if(!int.TryParse(arrDesignCol[2], out col_2_Width))
                    {
                        col_2_Width = 100;
                    }
                    // Only "1" makes a column visible; later, sort "S" means automatic and
                    // anything else means not sortable.
                    col_3_Visible = arrDesignCol[3].Equals("1");
                    col_4_ContentA = arrDesignCol[4].ToUpper();
                    col_5_SortMode = arrDesignCol[5].ToUpper();


                    // set table
                    DataGridViewColumn c;

                    // Create
                    if (grd.Columns.Contains(col_0_ColName))
                    {
                        // Columns generated from the bound DataTable are reused, so the design
                        // only restyles and reorders them. A design name missing from the data
                        // gets a new unbound text column.
                        c = grd.Columns[col_0_ColName];
                    }
                    else
                    {
                        c = new DataGridViewColumn();
                        c.Name = col_0_ColName;

                        // A newly created CC column is left editable. With EditMode set to
                        // EditProgrammatically, editing starts only from
                        // grd1_CellMouseDoubleClick.
                        if (c.Name.CompareTo("CC").Equals(0)) {
                            c.ReadOnly = false;
                        }
                        else
                        c.ReadOnly = true;

                        DataGridViewCell col_0_cell = new DataGridViewTextBoxCell();
                        c.CellTemplate = col_0_cell;

                        grd.Columns.Add(c);
                    }
                    // Set
                    c.HeaderText = col_1_ColText;
                    c.Width = col_2_Width;
                    c.Visible = col_3_Visible;
                    // DisplayIndex follows the design order, so the i-th entry appears i-th from
                    // the left.
                    c.DisplayIndex = i;
                    c.DefaultCellStyle.Alignment = GetCellAlignment(col_4_ContentA);
                    c.SortMode = col_5_SortMode.Equals("S") ? DataGridViewColumnSortMode.Automatic : DataGridViewColumnSortMode.NotSortable;
                }
            }
        }

        /// <summary>
        /// Maps a two-letter code (vertical T/M/B, then horizontal L/R/C) to an alignment. Anything
        /// else, including lower case, gives MiddleCenter; InitGrid upper-cases the code before
        /// calling.
        /// </summary>
        private DataGridViewContentAlignment GetCellAlignment(string sAlign)
        {
            switch (sAlign)
            {
                case "TL":
                    return DataGridViewContentAlignment.TopLeft;
                case "TR":
                    return DataGridViewContentAlignment.TopRight;
                case "TC":
                    return DataGridViewContentAlignment.TopCenter;
                case "ML":
                    return DataGridViewContentAlignment.MiddleLeft;
                case "MR":
                    return DataGridViewContentAlignment.MiddleRight;
                case "MC":
                    return DataGridViewContentAlignment.MiddleCenter;
                case "BL":
                    return DataGridViewContentAlignment.BottomLeft;
                case "BR":
                    return DataGridViewContentAlignment.BottomRight;
                case "BC":
                    return DataGridViewContentAlignment.BottomCenter;
                default:
                    return DataGridViewContentAlignment.MiddleCenter;
            }
        }

        #endregion

        private void grd1_AllowUserToOrderColumnsChanged(object sender, EventArgs e)
        {

        }

        private void grd1_AllowUserToResizeColumnsChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// A right-click on a data row that is not already selected replaces the selection with
        /// that row, so the menu acts on what was clicked. A click inside an existing multi-row
        /// selection keeps it. Header clicks (RowIndex -1) are ignored.
        /// </summary>
        private void grd1_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (e.RowIndex == -1)
                    return;

                if (!grd1.Rows[e.RowIndex].Selected)
                {
                    grd1.ClearSelection();
                    grd1.Rows[e.RowIndex].Selected = true;
                }
                // Show context menu
                cmsGrid.Show(Cursor.Position);
            }
            else if (e.Button == MouseButtons.Left)
            {
                // With the CopyReport setting on, a left-click copies the row's OPINION text when
                // exactly one row is selected and the text is non-empty. Convert.ToString turns a
                // DBNull or null cell into "".
                if (global::SydeVo.Properties.Settings.Default.CopyReport)
                {
                    if (e.RowIndex == -1)
                        return;

                    string strOp = Convert.ToString(grd1.Rows[e.RowIndex].Cells["OPINION"].Value);

                    if (grd1.SelectedRows.Count == 1 && strOp != null && strOp != "")  Clipboard.SetText(strOp);

                    return;
                }                
            }
            
        }

        /// <summary>
        /// The count is shown with thousands separators, so 1234 selected rows display "선택: 1,234".
        /// </summary>
        private void grd1_SelectionChanged(object sender, EventArgs e)
        {
            // Selectec Rows....
            lblSels.Text = string.Format("선택: {0:#,##0}", grd1.SelectedRows.Count);
        }

        /// <summary>
        /// Clearing the DataSource and all columns first lets each target's layout be rebuilt from
        /// nothing after the search.
        /// </summary>
        private void btnSearch_Click(object sender, EventArgs e)
        {
            // GRID 클리어...
            grd1.DataSource = null;
            grd1.Columns.Clear();
            lblRows.Text = string.Format("{0}", "Result : 0");
            lblSels.Text = string.Format("{0}", "Selected : 0");

            if (JobAssist.GetTarget() == JobAssist.enTarget.ELTERA)
            {
                LetQR();
            }
            else
            {
                LetSearch();
            }
        }

        /// <summary>
        /// Runs a single-date query. It sends the trimmed patient id, the name, the first picker as
        /// yyyyMMdd, the modality text and the study description to DicomConn.Find; the body part
        /// and state filter are not used.
        /// </summary>
        private void LetQR()
        {
            // 커서 상태 변경 : WaitCursor => 검색을 시작하면 30초까지 기다리라는 표시 유지...
            this.Cursor = Cursors.WaitCursor;

            lblRows.Text = string.Format("{0}", "Result : 0");
            lblSels.Text = string.Format("{0}", "Selected : 0");

            DataTable oDataTable = JobAssist.DicomConn.Find(tbPatientID.Text.Trim(),
                                                            tbPatientName.Text,
                                                            dttpStudyDate1.Value.ToString("yyyyMMdd"),
                                                            cboModal.Text,
                                                            tbStudyDesc.Text);
            // A null table leaves the grid without rows, though InitGridQR still adds its 20
            // columns.
            if (oDataTable != null)
            {
                // m_bReady is cleared before binding so grd1_DataBindingComplete treats this as a
                // new result.
                m_bReady = false;
                grd1.DataSource = oDataTable;
                // The custom format prints the count with separators after the literal text, so
                // 1500 rows give "Result : 1,500".
                lblRows.Text = oDataTable.Rows.Count.ToString("Result : #,##0");
            }

            InitGridQR(grd1);

            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Builds the positional parameters for SQL_SelPacsList1, in this order: start date, end
        /// date, patient id, modality, body part and study description. The order has to match that
        /// query.
        /// </summary>
        private void LetSearch()
        {
            List<string> arrSP = new List<string>();
            arrSP.Add(dttpStudyDate1.Value.ToString("yyyyMMdd"));
            arrSP.Add(dttpStudyDate2.Value.ToString("yyyyMMdd"));
            arrSP.Add(tbPatientID.Text.Trim());
            // 대상별 검색 항목 수정
            if (!(JobAssist.GetTarget() == JobAssist.enTarget.Vatech))
            {
                arrSP.Add(cboModal.Text.Trim());
            }
            else
            {
                // For the HEAD-fixed target, the modality sent is the selected Key ("-1" for all).
                arrSP.Add(cboModal.SelectedValue.ToString().Trim());

                // 숫자가 아니면 검사명 조건을 비운다
                int _n;
                // This target treats the study description as a number. Any non-numeric text, ""
                // included, is cleared in the box itself, so an empty condition is sent and the
                // user sees the box emptied.
                bool isNumeric = int.TryParse(tbStudyDesc.Text, out _n);
                if (!isNumeric)
                {
                    tbStudyDesc.Text = null;
                }
            }
            
            arrSP.Add(tbBodyPart.Text.Trim());
            arrSP.Add(tbStudyDesc.Text.Trim());

            CResult oResult = JobAssist.GetData("SQL_SelPacsList1", arrSP.ToArray());
            if (oResult.IsSucceed)
            {
                DataTable dtData = oResult.Data as DataTable;

                //request table 조회
                Dictionary<string, string> dicMdb = new Dictionary<string, string>();
                // Only the PACCNO and HEAD-fixed targets read request states from the Temp table.
                if (JobAssist.GetTarget() == JobAssist.enTarget.SView
                    || JobAssist.GetTarget() == JobAssist.enTarget.Vatech)
                {
                    // Loads rows that have a SEND_ID and are in state R, N, E, S or Y, plus every
                    // cancelled (D) row.
                    CResult resultTemp = JobAssist.LoadAccDB2("select * from Temp Where (STUDY_STATE IN ('R','N','E','S','Y') And SEND_ID <> '') Or STUDY_STATE = 'D'");
                     if (resultTemp.IsSucceed)
                     {
                         DataTable dtTemp = resultTemp.Data as DataTable;
                         // Maps UNIQUE_ID to STUDY_STATE. UNIQUE_ID must be unique within these
                         // rows, because ToDictionary throws ArgumentException on a repeated key.
                         dicMdb = dtTemp.Rows.Cast<System.Data.DataRow>()
                                        .Select(x => new KeyValuePair<string, string>(x["UNIQUE_ID"].ToString(), x["STUDY_STATE"].ToString()))
                                        .ToDictionary(x => x.Key, x => x.Value);
                     }
                }

                // Clone copies only the schema; the rows are imported below.
                DataTable dt = dtData.Clone();

                if (dicMdb.Count > 0)
                {
                    // The lambda overwrites REQUEST on dtData's own rows with the label for the
                    // matching Temp state, and ImportRow then copies them into dt. A study key
                    // that is not in Temp keeps the REQUEST value the query returned.
                    List<DataRow> rows = dtData.Rows.Cast<DataRow>().Select(x =>
                    {
                        if (dicMdb.Keys.Contains(x["STUDYKEY"].ToString()))
                        {
                            switch (dicMdb[x["STUDYKEY"].ToString()])
                            {
                                case "R":
                                    x["REQUEST"] = "비교영상대기";
                                    break;
                                case "N":
                                    x["REQUEST"] = "의뢰영상대기";
                                    break;
                                case "E":
                                    x["REQUEST"] = "비교영상전송완료";
                                    break;
                                case "S":
                                    x["REQUEST"] = "의뢰영상전송완료";
                                    break;
                                case "Y":
                                    x["REQUEST"] = "판독완료";
                                    break;
                                case "D":
                                    x["REQUEST"] = "의뢰취소";
                                    break;
                            }
                        }
                        return x;
                    }).ToList();

                    foreach (DataRow row in rows)
                        dt.ImportRow(row);
                }
                else
                    dt = dtData.Copy();                

                // Any state other than "전체" filters DefaultView, which is what the bound grid
                // shows.
                if(!cbo_state.Text.CompareTo("전체").Equals(0))
                    dt.DefaultView.RowFilter = "REQUEST = '" + cbo_state.Text + "'";
                
                // lblRows counts dtData, the unfiltered result, so it can exceed the number of
                // rows shown.
                if (dtData != null)
                {
                    m_bReady = false;
                    grd1.DataSource = dt;
                    lblRows.Text = dtData.Rows.Count.ToString("Result : #,##0");
                }
            }

            InitGrid(grd1);

            // Result
            JobAssist.ShowResult(oResult);

        }

        /// <summary>
        /// Keeps the start date no later than the end date. yyyyMMdd read as an integer orders
        /// dates like the calendar and ignores the time of day; moving the start past the end moves
        /// the end up to it.
        /// </summary>
        private void dttpStudyDate1_ValueChanged(object sender, EventArgs e)
        {
            int decDate1 = int.Parse(dttpStudyDate1.Value.ToString("yyyyMMdd"));
            int decDate2 = int.Parse(dttpStudyDate2.Value.ToString("yyyyMMdd"));

            if (decDate1 > decDate2)
            {
                dttpStudyDate2.Value = dttpStudyDate1.Value;
            }
        }

        /// <summary>
        /// The mirror rule: moving the end before the start moves the start down. Either change
        /// fires the other picker's handler, which then finds the dates equal and stops.
        /// </summary>
        private void dttpStudyDate2_ValueChanged(object sender, EventArgs e)
        {
            int decDate1 = int.Parse(dttpStudyDate1.Value.ToString("yyyyMMdd"));
            int decDate2 = int.Parse(dttpStudyDate2.Value.ToString("yyyyMMdd"));

            if (decDate1 > decDate2)
            {
                dttpStudyDate1.Value = dttpStudyDate2.Value;
            }
        }

        private void grd1_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Only CC cells enter edit mode on double-click; BeginEdit(false) leaves the text
            // unselected.
            if (grd1.Columns[e.ColumnIndex].Name.CompareTo("CC").Equals(0))
            {
                grd1.BeginEdit(false);
            }

        }

        /// <summary>
        /// For the HEAD-fixed target, copies stored report text into OPINION once per new result.
        /// m_bReady is set first so later binding-complete events skip this block. Temp rows in
        /// state E or Y are matched by UNIQUE_ID against each row's STUDYKEY, and the first match's
        /// RESULT_TEXT is written.
        /// </summary>
        private void grd1_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            if(!m_bReady && JobAssist.GetTarget() == JobAssist.enTarget.Vatech)
            {
                m_bReady = true;                

                CResult rResult = JobAssist.LoadAccDB2("select * from Temp where study_state = 'E' or study_state = 'Y'");
                DataTable dt2 = rResult.Data as DataTable;

                if (dt2 != null)
                {
                    // The pass is scheduled on the UI synchronization context, so it runs on the
                    // UI thread after this handler returns and touches grid cells only from that
                    // thread.
                    Task t = Task.Factory.StartNew(() =>
                    {
                        foreach (DataGridViewRow dgvr in grd1.Rows)
                        {
                            DataRow[] arrMatch = dt2.Rows.Cast<DataRow>().Where(x => x["UNIQUE_ID"].ToString().CompareTo(dgvr.Cells["STUDYKEY"].Value.ToString()).Equals(0)).ToArray();
                            if (arrMatch.Count() > 0) dgvr.Cells["OPINION"].Value = arrMatch[0]["RESULT_TEXT"];
                        }
                    }, System.Threading.CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
                    }
                }
        }

        #region 20210319 연말...

        /// <summary>
        /// Resets the dates, the modality and the text conditions; the body part, the state filter
        /// and the grid are left as they are.
        /// </summary>
        private void btnInitControl_Click(object sender, EventArgs e)
        {
            // 검색일자 초기화
            dttpStudyDate1.Value = DateTime.Now;
            dttpStudyDate2.Value = DateTime.Now;

            cboModal.Text = "";
            tbPatientID.Clear();
            tbPatientName.Clear();
            tbStudyDesc.Clear();
        }

        /// <summary>
        /// Opens a.dcm from the working directory, overwrites its identifying, date and time tags,
        /// and saves the result as a_SR2.dcm. Series and content date and time come from the
        /// current clock; AddOrUpdate replaces tags that already exist.
        /// </summary>
        private void btnSR_Click(object sender, EventArgs e)
        {
            DicomFile file = DicomFile.Open(@"a.dcm");
            DicomDataset ds = file.Dataset;
            DateTime dt = DateTime.Now;

            ds.AddOrUpdate(DicomTag.MediaStorageSOPInstanceUID, "1.2.410.200001.82.11122.99.2018062700001556.9.1.1");
            ds.AddOrUpdate(DicomTag.SOPInstanceUID, "1.2.410.200001.82.11122.99.2018062700001556.9.1.2");
            ds.AddOrUpdate(DicomTag.StudyDate, "20180704");
            ds.AddOrUpdate(DicomTag.SeriesDate, dt.ToString("yyyyMMdd"));
            ds.AddOrUpdate(DicomTag.ContentDate, dt.ToString("yyyyMMdd"));
            ds.AddOrUpdate(DicomTag.StudyTime, "090909");
            ds.AddOrUpdate(DicomTag.SeriesTime, dt.ToString("HHmmss"));
            ds.AddOrUpdate(DicomTag.ContentTime, dt.ToString("HHmmss"));
            ds.AddOrUpdate(DicomTag.AccessionNumber, "2018062790001556");
            ds.AddOrUpdate(DicomTag.Manufacturer, "SampleVendor");
            ds.AddOrUpdate(DicomTag.PatientName, "테스트환자");
            ds.AddOrUpdate(DicomTag.PatientID, "TEST0000001");
            ds.AddOrUpdate(DicomTag.PatientBirthDate, "19000101");
            ds.AddOrUpdate(DicomTag.PatientSex, "M");
            ds.AddOrUpdate(DicomTag.StudyInstanceUID, "1.2.410.200001.82.11122.99.2018062700001911");
            ds.AddOrUpdate(DicomTag.StudyID, "25911");
            // The series UID is the study UID with yyMMddHHmmssfff appended directly, with no dot
            // between them.
            ds.AddOrUpdate(DicomTag.SeriesInstanceUID, "1.2.410.200001.82.11122.99.2018062700001911" + dt.ToString("yyMMddHHmmssfff"));
            ds.AddOrUpdate(DicomTag.SeriesNumber, "1912");

            DicomFile dicomFile = new DicomFile(ds);
            dicomFile.Save(@"a_SR2.dcm");

            MessageBox.Show("Saved");
        }


        /// <summary>
        /// Builds a Basic Text SR dataset for the given study. Study and patient fields come from
        /// estudio, and new series and SOP instance UIDs come from generateUID. Creation and
        /// content date and time all come from one DateTime.Now reading so they agree, and one
        /// ConceptNameCodeSequence item carries the meaning "Findings".
        /// </summary>
        public Dicom.DicomDataset fillDataset(DicomStudy estudio)
        {
            Dicom.DicomDataset DS = new Dicom.DicomDataset();
            DS.Add(DicomTag.SOPClassUID, DicomUID.BasicTextSRStorage);
            DS.Add(DicomTag.TransferSyntaxUID, DicomUID.ExplicitVRLittleEndian);
            DS.Add(DicomTag.StudyInstanceUID, estudio.StudyInstanceUID);
            DS.Add(DicomTag.SeriesInstanceUID, generateUID(".1"));
            DS.Add(DicomTag.SOPInstanceUID, generateUID(".2"));
            // "ISO_IR 192" is the DICOM character-set term for UTF-8, so non-ASCII names can be
            // stored.
            DS.Add(DicomTag.SpecificCharacterSet, "ISO_IR 192");
            DS.Add(DicomTag.PatientID, estudio.PatientID);
            DS.Add(DicomTag.PatientName, estudio.PatientName);
            DS.Add(DicomTag.PatientBirthDate, estudio.PatientBirthDate);
            DS.Add(DicomTag.PatientSex, estudio.PatientSex);
            DS.Add(DicomTag.StudyDate, estudio.StudyDate);
            DS.Add(DicomTag.StudyTime, estudio.StudyTime);
            DateTime n = DateTime.Now;
            DS.Add(DicomTag.InstanceCreationDate, n.ToString("yyyyMMdd"));
            DS.Add(DicomTag.InstanceCreationTime, n.ToString("HHmmss"));
            DS.Add(DicomTag.ContentDate, n.ToString("yyyyMMdd"));
            DS.Add(DicomTag.ContentTime, n.ToString("HHmmss"));
            DS.Add(DicomTag.AccessionNumber, estudio.AccessionNumber);
            DS.Add(DicomTag.ReferringPhysicianName, estudio.MedRef);
            DS.Add(DicomTag.StudyID, estudio.StudyID);
            DS.Add(DicomTag.SeriesNumber, "9");
            DS.Add(DicomTag.SeriesDescription, estudio.StudyDescription);
            DS.Add(DicomTag.ModalitiesInStudy, "SR");
            DS.Add(DicomTag.Modality, "SR");
            DS.Add(DicomTag.Manufacturer, "ServicesinIT");
            DS.Add(DicomTag.ManufacturerModelName, "WordPACSClient");
            DS.Add(DicomTag.SoftwareVersions, "1.0");
            DicomDataset conceptNameCodeSequenceNestedDS = new DicomDataset();
            conceptNameCodeSequenceNestedDS.Add<string>(DicomTag.CodeMeaning, "Findings");
            DicomSequence conceptNameCodeSequence = new DicomSequence(DicomTag.ConceptNameCodeSequence, new DicomDataset[] { conceptNameCodeSequenceNestedDS });

            DS.Add(new DicomItem[] { conceptNameCodeSequence });


            return DS;
        }

        /// <summary>
        /// fillDataset passes ".1" for the series and ".2" for the instance. In both cases the
        /// DicomUID is typed as a SOP Instance UID and marked not retired.
        /// </summary>
        private Dicom.DicomUID generateUID(string sKind)
        {
            string root = "1.08.1982.10121984.2.0.07.";
            StringBuilder str = new StringBuilder(root);
            str.Append(DateTime.UtcNow.Ticks);
            str.Append(sKind);

            // The UID is the fixed root followed by the current UTC tick count and the kind, which
            // keeps the series and instance UIDs made in the same tick apart.
            return new Dicom.DicomUID(str.ToString(), "SOP Instance UID", Dicom.DicomUidType.SOPInstance, false);
        }

        /// <summary>
        /// Reads the whole file into one array sized from the stream length. Convert.ToInt32 throws
        /// OverflowException for a file longer than int.MaxValue bytes.
        /// </summary>
        private byte[] readBytesFromFile(string fileName)
        {
            FileStream fs = File.OpenRead(fileName);
            try
            {
                byte[] bytes = new byte[fs.Length];
                fs.Read(bytes, 0, Convert.ToInt32(fs.Length));
                fs.Close();
                return bytes;
            }
            finally
            {
                fs.Close();
            }
        }





        /// <summary>
        /// Writes the SR built by fillDataset to a fixed path. It returns the exception message if
        /// saving fails; otherwise error stays at its initial value.
        /// </summary>
        public string uploadReport(DicomStudy estudio)
        {

            string error = "";

            Dicom.DicomDataset DS = fillDataset(estudio);
            Dicom.DicomFile DF = new Dicom.DicomFile(DS);

            try
            {
                DF.Save(@"C:\AlbeFen\aaa.dcm");
            }catch(Exception e)
            {
                error = e.Message;

            }
            

            return error;

        }




        #region Report 전송 code

        /// <summary>
        /// For each selected QR-grid row, asks DicomConn.GetStudy to fetch the study by instance
        /// UID and accession number, logs the start, and shows the connection state with the
        /// result. It reads the DICOM-tag columns, so it fits only the QR layout, and each row
        /// waits for its message box.
        /// </summary>
        private void btnSRTrans_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < grd1.SelectedRows.Count; i++)
            {
                //--- 검색된 리스트 정보 취득
                DataGridViewRow row = grd1.SelectedRows[i];

                #region 판독의뢰생성
                //--- 검색리스트의 정보 Getting
                string sStudyInsUID = row.Cells["0020,000D"].Value.ToString();
                string sAccessionNo = row.Cells["0008,0050"].Value.ToString();
                JobAssist.ShowResult("GetStudy Start", "C-GET", string.Format("AccessNo:{0}\r\nStudyUID:{1}", sAccessionNo, sStudyInsUID), false);
                string sResult = JobAssist.DicomConn.GetStudy(sStudyInsUID, sAccessionNo);
                MessageBox.Show(JobAssist.DicomConn.GetState.ToString() + " : " + sResult);

                #endregion
            }
        }

        void Client_AssociationReleased(object sender, EventArgs e)
        {
            MessageBox.Show("Client_AssociationReleased");
        }

        /// <summary>
        /// Rejection and acceptance both show a box and log the event text; release only shows a
        /// box.
        /// </summary>
        void Client_AssociationRejected(object sender, Dicom.Network.AssociationRejectedEventArgs e)
        {
            MessageBox.Show("Client_AssociationRejected");
            JobAssist.ShowResult(e.ToString(), "Client_AssociationRejected", false);
        }

        void Client_AssociationAccepted(object sender, Dicom.Network.AssociationAcceptedEventArgs e)
        {
            MessageBox.Show("Client_AssociationAccepted");
            JobAssist.ShowResult(e.ToString(), "Client_AssociationAccepted", false);
        }
        #endregion


        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Owns timStart and cmsGrid, which the designer creates with this container so that
        /// Dispose releases them.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the search panels sit in flowLayoutPanel1 docked at the top, grd1 fills
        /// the middle, and panel6 holds the status labels at the bottom. Each cmsGrid item's Tag is
        /// the command string that ToolStripItem_Click passes to RunCommand, and the Init, Change
        /// and Trans buttons start hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.pnlDate = new System.Windows.Forms.Panel();
            this.dttpStudyDate2 = new System.Windows.Forms.DateTimePicker();
            this.lblTo = new System.Windows.Forms.Label();
            this.dttpStudyDate1 = new System.Windows.Forms.DateTimePicker();
            this.lblStudy = new System.Windows.Forms.Label();
            this.pnlModal = new System.Windows.Forms.Panel();
            this.cboModal = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.pnlBodypart = new System.Windows.Forms.Panel();
            this.tbBodyPart = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.pnlStudyDesc = new System.Windows.Forms.Panel();
            this.tbStudyDesc = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.pnlPatientId = new System.Windows.Forms.Panel();
            this.tbPatientID = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.pnlPatientName = new System.Windows.Forms.Panel();
            this.tbPatientName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.pnlStatus = new System.Windows.Forms.Panel();
            this.cbo_state = new System.Windows.Forms.ComboBox();
            this.lbl_state = new System.Windows.Forms.Label();
            this.btnSearch = new System.Windows.Forms.Button();
            this.btnInitControl = new System.Windows.Forms.Button();
            this.btnSRChange = new System.Windows.Forms.Button();
            this.btnSRTrans = new System.Windows.Forms.Button();
            this.grd1 = new System.Windows.Forms.DataGridView();
            this.timStart = new System.Windows.Forms.Timer(this.components);
            this.cmsGrid = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmsRequestNormal = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.cmsRequestEmergency = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.cmsRequestOldfilm = new System.Windows.Forms.ToolStripMenuItem();
            this.cmsRequestCancle = new System.Windows.Forms.ToolStripMenuItem();
            this.panel6 = new System.Windows.Forms.Panel();
            this.lblMessage = new System.Windows.Forms.Label();
            this.lblSels = new System.Windows.Forms.Label();
            this.lblRows = new System.Windows.Forms.Label();
            this.flowLayoutPanel1.SuspendLayout();
            this.pnlDate.SuspendLayout();
            this.pnlModal.SuspendLayout();
            this.pnlBodypart.SuspendLayout();
            this.pnlStudyDesc.SuspendLayout();
            this.pnlPatientId.SuspendLayout();
            this.pnlPatientName.SuspendLayout();
            this.pnlStatus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grd1)).BeginInit();
            this.cmsGrid.SuspendLayout();
            this.panel6.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.Controls.Add(this.pnlDate);
            this.flowLayoutPanel1.Controls.Add(this.pnlModal);
            this.flowLayoutPanel1.Controls.Add(this.pnlBodypart);
            this.flowLayoutPanel1.Controls.Add(this.pnlStudyDesc);
            this.flowLayoutPanel1.Controls.Add(this.pnlPatientId);
            this.flowLayoutPanel1.Controls.Add(this.pnlPatientName);
            this.flowLayoutPanel1.Controls.Add(this.pnlStatus);
            this.flowLayoutPanel1.Controls.Add(this.btnSearch);
            this.flowLayoutPanel1.Controls.Add(this.btnInitControl);
            this.flowLayoutPanel1.Controls.Add(this.btnSRChange);
            this.flowLayoutPanel1.Controls.Add(this.btnSRTrans);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(889, 58);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // pnlDate
            // 
            this.pnlDate.Controls.Add(this.dttpStudyDate2);
            this.pnlDate.Controls.Add(this.lblTo);
            this.pnlDate.Controls.Add(this.dttpStudyDate1);
            this.pnlDate.Controls.Add(this.lblStudy);
            this.pnlDate.Location = new System.Drawing.Point(3, 3);
            this.pnlDate.Name = "pnlDate";
            this.pnlDate.Size = new System.Drawing.Size(287, 23);
            this.pnlDate.TabIndex = 2;
            // 
            // dttpStudyDate2
            // 
            this.dttpStudyDate2.CustomFormat = "yyyy-MM-dd";
            this.dttpStudyDate2.Dock = System.Windows.Forms.DockStyle.Left;
            this.dttpStudyDate2.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dttpStudyDate2.Location = new System.Drawing.Point(181, 0);
            this.dttpStudyDate2.Name = "dttpStudyDate2";
            this.dttpStudyDate2.Size = new System.Drawing.Size(103, 21);
            this.dttpStudyDate2.TabIndex = 1;
            this.dttpStudyDate2.Value = new System.DateTime(2016, 10, 28, 15, 54, 20, 0);
            this.dttpStudyDate2.ValueChanged += new System.EventHandler(this.dttpStudyDate2_ValueChanged);
            // 
            // lblTo
            // 
            this.lblTo.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblTo.Location = new System.Drawing.Point(166, 0);
            this.lblTo.Name = "lblTo";
            this.lblTo.Size = new System.Drawing.Size(15, 23);
            this.lblTo.TabIndex = 2;
            this.lblTo.Text = "~";
            this.lblTo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // dttpStudyDate1
            // 
            this.dttpStudyDate1.CustomFormat = "yyyy-MM-dd";
            this.dttpStudyDate1.Dock = System.Windows.Forms.DockStyle.Left;
            this.dttpStudyDate1.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dttpStudyDate1.Location = new System.Drawing.Point(63, 0);
            this.dttpStudyDate1.Name = "dttpStudyDate1";
            this.dttpStudyDate1.Size = new System.Drawing.Size(103, 21);
            this.dttpStudyDate1.TabIndex = 0;
            this.dttpStudyDate1.Value = new System.DateTime(2016, 10, 28, 15, 54, 20, 0);
            this.dttpStudyDate1.ValueChanged += new System.EventHandler(this.dttpStudyDate1_ValueChanged);
            // 
            // lblStudy
            // 
            this.lblStudy.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblStudy.Location = new System.Drawing.Point(0, 0);
            this.lblStudy.Name = "lblStudy";
            this.lblStudy.Size = new System.Drawing.Size(63, 23);
            this.lblStudy.TabIndex = 3;
            this.lblStudy.Text = "StudyDate";
            this.lblStudy.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlModal
            // 
            this.pnlModal.Controls.Add(this.cboModal);
            this.pnlModal.Controls.Add(this.label3);
            this.pnlModal.Location = new System.Drawing.Point(296, 3);
            this.pnlModal.Name = "pnlModal";
            this.pnlModal.Size = new System.Drawing.Size(112, 23);
            this.pnlModal.TabIndex = 5;
            // 
            // cboModal
            // 
            this.cboModal.Dock = System.Windows.Forms.DockStyle.Left;
            this.cboModal.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboModal.FormattingEnabled = true;
            this.cboModal.Location = new System.Drawing.Point(32, 0);
            this.cboModal.MaxDropDownItems = 30;
            this.cboModal.Name = "cboModal";
            this.cboModal.Size = new System.Drawing.Size(79, 20);
            this.cboModal.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.Dock = System.Windows.Forms.DockStyle.Left;
            this.label3.Location = new System.Drawing.Point(0, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(32, 23);
            this.label3.TabIndex = 0;
            this.label3.Text = "Mod";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlBodypart
            // 
            this.pnlBodypart.Controls.Add(this.tbBodyPart);
            this.pnlBodypart.Controls.Add(this.label4);
            this.pnlBodypart.Location = new System.Drawing.Point(414, 3);
            this.pnlBodypart.Name = "pnlBodypart";
            this.pnlBodypart.Size = new System.Drawing.Size(146, 23);
            this.pnlBodypart.TabIndex = 6;
            // 
            // tbBodyPart
            // 
            this.tbBodyPart.Dock = System.Windows.Forms.DockStyle.Left;
            this.tbBodyPart.Location = new System.Drawing.Point(63, 0);
            this.tbBodyPart.Name = "tbBodyPart";
            this.tbBodyPart.Size = new System.Drawing.Size(81, 21);
            this.tbBodyPart.TabIndex = 1;
            // 
            // label4
            // 
            this.label4.Dock = System.Windows.Forms.DockStyle.Left;
            this.label4.Location = new System.Drawing.Point(0, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(63, 23);
            this.label4.TabIndex = 0;
            this.label4.Text = "BodyPart";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlStudyDesc
            // 
            this.pnlStudyDesc.Controls.Add(this.tbStudyDesc);
            this.pnlStudyDesc.Controls.Add(this.label5);
            this.pnlStudyDesc.Location = new System.Drawing.Point(566, 3);
            this.pnlStudyDesc.Name = "pnlStudyDesc";
            this.pnlStudyDesc.Size = new System.Drawing.Size(196, 23);
            this.pnlStudyDesc.TabIndex = 7;
            // 
            // tbStudyDesc
            // 
            this.tbStudyDesc.Dock = System.Windows.Forms.DockStyle.Left;
            this.tbStudyDesc.Location = new System.Drawing.Point(68, 0);
            this.tbStudyDesc.Name = "tbStudyDesc";
            this.tbStudyDesc.Size = new System.Drawing.Size(125, 21);
            this.tbStudyDesc.TabIndex = 1;
            // 
            // label5
            // 
            this.label5.Dock = System.Windows.Forms.DockStyle.Left;
            this.label5.Location = new System.Drawing.Point(0, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(68, 23);
            this.label5.TabIndex = 0;
            this.label5.Text = "StudyDesc";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlPatientId
            // 
            this.pnlPatientId.Controls.Add(this.tbPatientID);
            this.pnlPatientId.Controls.Add(this.label2);
            this.pnlPatientId.Location = new System.Drawing.Point(768, 3);
            this.pnlPatientId.Name = "pnlPatientId";
            this.pnlPatientId.Size = new System.Drawing.Size(114, 23);
            this.pnlPatientId.TabIndex = 3;
            // 
            // tbPatientID
            // 
            this.tbPatientID.Dock = System.Windows.Forms.DockStyle.Left;
            this.tbPatientID.Location = new System.Drawing.Point(41, 0);
            this.tbPatientID.Name = "tbPatientID";
            this.tbPatientID.Size = new System.Drawing.Size(72, 21);
            this.tbPatientID.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.Dock = System.Windows.Forms.DockStyle.Left;
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(41, 23);
            this.label2.TabIndex = 0;
            this.label2.Text = "환자ID";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlPatientName
            // 
            this.pnlPatientName.Controls.Add(this.tbPatientName);
            this.pnlPatientName.Controls.Add(this.label1);
            this.pnlPatientName.Location = new System.Drawing.Point(3, 32);
            this.pnlPatientName.Name = "pnlPatientName";
            this.pnlPatientName.Size = new System.Drawing.Size(130, 23);
            this.pnlPatientName.TabIndex = 13;
            // 
            // tbPatientName
            // 
            this.tbPatientName.Dock = System.Windows.Forms.DockStyle.Left;
            this.tbPatientName.Location = new System.Drawing.Point(54, 0);
            this.tbPatientName.Name = "tbPatientName";
            this.tbPatientName.Size = new System.Drawing.Size(72, 21);
            this.tbPatientName.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Left;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(54, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "환자성명";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlStatus
            // 
            this.pnlStatus.Controls.Add(this.cbo_state);
            this.pnlStatus.Controls.Add(this.lbl_state);
            this.pnlStatus.Location = new System.Drawing.Point(139, 32);
            this.pnlStatus.Name = "pnlStatus";
            this.pnlStatus.Size = new System.Drawing.Size(134, 23);
            this.pnlStatus.TabIndex = 11;
            // 
            // cbo_state
            // 
            this.cbo_state.Dock = System.Windows.Forms.DockStyle.Left;
            this.cbo_state.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbo_state.FormattingEnabled = true;
            this.cbo_state.Location = new System.Drawing.Point(32, 0);
            this.cbo_state.MaxDropDownItems = 30;
            this.cbo_state.Name = "cbo_state";
            this.cbo_state.Size = new System.Drawing.Size(99, 20);
            this.cbo_state.TabIndex = 10;
            // 
            // lbl_state
            // 
            this.lbl_state.Dock = System.Windows.Forms.DockStyle.Left;
            this.lbl_state.Location = new System.Drawing.Point(0, 0);
            this.lbl_state.Name = "lbl_state";
            this.lbl_state.Size = new System.Drawing.Size(32, 23);
            this.lbl_state.TabIndex = 9;
            this.lbl_state.Text = "상태";
            this.lbl_state.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnSearch
            // 
            this.btnSearch.Location = new System.Drawing.Point(279, 32);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(60, 23);
            this.btnSearch.TabIndex = 10;
            this.btnSearch.Text = "Search";
            this.btnSearch.UseVisualStyleBackColor = true;
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // btnInitControl
            // 
            this.btnInitControl.Location = new System.Drawing.Point(345, 32);
            this.btnInitControl.Name = "btnInitControl";
            this.btnInitControl.Size = new System.Drawing.Size(60, 23);
            this.btnInitControl.TabIndex = 12;
            this.btnInitControl.Text = "Init";
            this.btnInitControl.UseVisualStyleBackColor = true;
            this.btnInitControl.Visible = false;
            this.btnInitControl.Click += new System.EventHandler(this.btnInitControl_Click);
            // 
            // btnSRChange
            // 
            this.btnSRChange.Location = new System.Drawing.Point(411, 32);
            this.btnSRChange.Name = "btnSRChange";
            this.btnSRChange.Size = new System.Drawing.Size(60, 23);
            this.btnSRChange.TabIndex = 14;
            this.btnSRChange.Text = "Change";
            this.btnSRChange.UseVisualStyleBackColor = true;
            this.btnSRChange.Visible = false;
            this.btnSRChange.Click += new System.EventHandler(this.btnSR_Click);
            // 
            // btnSRTrans
            // 
            this.btnSRTrans.Location = new System.Drawing.Point(477, 32);
            this.btnSRTrans.Name = "btnSRTrans";
            this.btnSRTrans.Size = new System.Drawing.Size(60, 23);
            this.btnSRTrans.TabIndex = 15;
            this.btnSRTrans.Text = "Trans";
            this.btnSRTrans.UseVisualStyleBackColor = true;
            this.btnSRTrans.Visible = false;
            this.btnSRTrans.Click += new System.EventHandler(this.btnSRTrans_Click);
            // 
            // grd1
            // 
            this.grd1.AllowUserToAddRows = false;
            this.grd1.AllowUserToDeleteRows = false;
            this.grd1.BackgroundColor = System.Drawing.Color.White;
            this.grd1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.grd1.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this.grd1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grd1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grd1.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.grd1.Location = new System.Drawing.Point(0, 58);
            this.grd1.Name = "grd1";
            this.grd1.RowTemplate.Height = 23;
            this.grd1.Size = new System.Drawing.Size(889, 395);
            this.grd1.TabIndex = 1;
            this.grd1.AllowUserToOrderColumnsChanged += new System.EventHandler(this.grd1_AllowUserToOrderColumnsChanged);
            this.grd1.AllowUserToResizeColumnsChanged += new System.EventHandler(this.grd1_AllowUserToResizeColumnsChanged);
            this.grd1.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.grd1_CellMouseDoubleClick);
            this.grd1.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.grd1_CellMouseUp);
            this.grd1.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.grd1_DataBindingComplete);
            this.grd1.SelectionChanged += new System.EventHandler(this.grd1_SelectionChanged);
            // 
            // timStart
            // 
            this.timStart.Tick += new System.EventHandler(this.timStart_Tick);
            // 
            // cmsGrid
            // 
            this.cmsGrid.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.cmsGrid.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmsRequestNormal,
            this.toolStripSeparator1,
            this.cmsRequestEmergency,
            this.toolStripMenuItem1,
            this.cmsRequestOldfilm,
            this.cmsRequestCancle});
            this.cmsGrid.Name = "cmsGrid";
            this.cmsGrid.Size = new System.Drawing.Size(151, 104);
            // 
            // cmsRequestNormal
            // 
            this.cmsRequestNormal.Name = "cmsRequestNormal";
            this.cmsRequestNormal.Size = new System.Drawing.Size(150, 22);
            this.cmsRequestNormal.Tag = "REQUEST_NORMAL";
            this.cmsRequestNormal.Text = "일반 판독의뢰";
            this.cmsRequestNormal.Click += new System.EventHandler(this.ToolStripItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(147, 6);
            // 
            // cmsRequestEmergency
            // 
            this.cmsRequestEmergency.Enabled = false;
            this.cmsRequestEmergency.Name = "cmsRequestEmergency";
            this.cmsRequestEmergency.Size = new System.Drawing.Size(150, 22);
            this.cmsRequestEmergency.Tag = "REQUEST_EMERGENCY";
            this.cmsRequestEmergency.Text = "응급 판독의뢰";
            this.cmsRequestEmergency.Click += new System.EventHandler(this.ToolStripItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(147, 6);
            // 
            // cmsRequestOldfilm
            // 
            this.cmsRequestOldfilm.Enabled = false;
            this.cmsRequestOldfilm.Name = "cmsRequestOldfilm";
            this.cmsRequestOldfilm.Size = new System.Drawing.Size(150, 22);
            this.cmsRequestOldfilm.Tag = "REQUEST_RELATED";
            this.cmsRequestOldfilm.Text = "비교영상 전송";
            this.cmsRequestOldfilm.Click += new System.EventHandler(this.ToolStripItem_Click);
            // 
            // cmsRequestCancle
            // 
            this.cmsRequestCancle.Enabled = false;
            this.cmsRequestCancle.Name = "cmsRequestCancle";
            this.cmsRequestCancle.Size = new System.Drawing.Size(150, 22);
            this.cmsRequestCancle.Tag = "REQUEST_CANCEL";
            this.cmsRequestCancle.Text = "판독의뢰 취소";
            this.cmsRequestCancle.Click += new System.EventHandler(this.ToolStripItem_Click);
            // 
            // panel6
            // 
            this.panel6.Controls.Add(this.lblMessage);
            this.panel6.Controls.Add(this.lblSels);
            this.panel6.Controls.Add(this.lblRows);
            this.panel6.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel6.Location = new System.Drawing.Point(0, 453);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(889, 18);
            this.panel6.TabIndex = 2;
            // 
            // lblMessage
            // 
            this.lblMessage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblMessage.Location = new System.Drawing.Point(0, 0);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(729, 18);
            this.lblMessage.TabIndex = 0;
            this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblSels
            // 
            this.lblSels.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblSels.Location = new System.Drawing.Point(729, 0);
            this.lblSels.Name = "lblSels";
            this.lblSels.Size = new System.Drawing.Size(80, 18);
            this.lblSels.TabIndex = 2;
            this.lblSels.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblRows
            // 
            this.lblRows.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblRows.Location = new System.Drawing.Point(809, 0);
            this.lblRows.Name = "lblRows";
            this.lblRows.Size = new System.Drawing.Size(80, 18);
            this.lblRows.TabIndex = 1;
            this.lblRows.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ucRequestList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grd1);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.panel6);
            this.Name = "ucRequestList";
            this.Size = new System.Drawing.Size(889, 471);
            this.Load += new System.EventHandler(this.ucRequestList_Load);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.pnlDate.ResumeLayout(false);
            this.pnlModal.ResumeLayout(false);
            this.pnlBodypart.ResumeLayout(false);
            this.pnlBodypart.PerformLayout();
            this.pnlStudyDesc.ResumeLayout(false);
            this.pnlStudyDesc.PerformLayout();
            this.pnlPatientId.ResumeLayout(false);
            this.pnlPatientId.PerformLayout();
            this.pnlPatientName.ResumeLayout(false);
            this.pnlPatientName.PerformLayout();
            this.pnlStatus.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grd1)).EndInit();
            this.cmsGrid.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        /// <summary>
        /// Shared by every search, layout and request method; its columns and selection are the
        /// data those methods pass between them.
        /// </summary>
        private System.Windows.Forms.DataGridView grd1;
        private System.Windows.Forms.Panel pnlDate;
        private System.Windows.Forms.DateTimePicker dttpStudyDate2;
        private System.Windows.Forms.Label lblTo;
        private System.Windows.Forms.DateTimePicker dttpStudyDate1;
        private System.Windows.Forms.Panel pnlPatientId;
        private System.Windows.Forms.TextBox tbPatientID;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Timer timStart;
        private System.Windows.Forms.Label lblStudy;
        private System.Windows.Forms.ContextMenuStrip cmsGrid;
        private System.Windows.Forms.ToolStripMenuItem cmsRequestNormal;
        private System.Windows.Forms.ToolStripMenuItem cmsRequestEmergency;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem cmsRequestOldfilm;
        private System.Windows.Forms.Panel pnlModal;
        private System.Windows.Forms.ComboBox cboModal;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel pnlBodypart;
        private System.Windows.Forms.TextBox tbBodyPart;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel pnlStudyDesc;
        private System.Windows.Forms.TextBox tbStudyDesc;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.Label lblRows;
        private System.Windows.Forms.Label lblSels;
        private System.Windows.Forms.ToolStripMenuItem cmsRequestCancle;
        private System.Windows.Forms.Button btnSearch;
        private System.Windows.Forms.Panel pnlStatus;
        private System.Windows.Forms.ComboBox cbo_state;
        private System.Windows.Forms.Label lbl_state;
        private System.Windows.Forms.Button btnInitControl;
        private System.Windows.Forms.Panel pnlPatientName;
        private System.Windows.Forms.TextBox tbPatientName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnSRChange;
        private System.Windows.Forms.Button btnSRTrans;
    }
}
