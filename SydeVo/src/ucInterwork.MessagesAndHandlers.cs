/*
 * Status and batch routines for the ucInterwork control. SendListMsg and ReceiveMsg write
 * localized status text and call DoEvents so long loops on the UI thread stay visible.
 * GetDiagnosisWSCH reads diagnosis text from a Sybase stored procedure into a CResult.
 * QueueUnsentCaltetiaStudies compares two text-file lists with an Oracle study table, copies each
 * unmatched study's images into a per-study folder and adds it to JobAssist.SendList.
 * ExtractRequestFields and MatchRequestsToStudies form a two-step pass: the first writes
 * "___"-joined records, and the second matches records in that layout against Oracle studies and
 * appends the results to text files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using Oracle.ManagedDataAccess.Client;
using System.IO;
using RemoteClass;
using System.Security.Principal;
using System.Data;
using Newtonsoft.Json;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using System.ServiceProcess;
using System.IO.Compression;
using System.Collections;
using System.Net.Http;
using System.Net.Mail;
using System.Security.Authentication;

namespace SydeVo
{
    public partial class ucInterwork : UserControl
    {
        /// <summary>
        /// Progress poller for a background extraction. It recounts the files in the target folder
        /// about every 100 ms and publishes the figure through the shared field m_sProgress.
        /// </summary>
        private void Bgw_worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {

            // Key is the expected total and Value is the folder being counted. A
            // non-KeyValuePair<int,string> argument makes this cast throw before the loop starts.
            var arg = (KeyValuePair<int, string>)e.Argument;
            System.ComponentModel.BackgroundWorker worker = sender as System.ComponentModel.BackgroundWorker;
            // Nothing in this method sets m_bComplete, so the loop exits only once it becomes true
            // elsewhere.
            while (m_bComplete == false)
            {
                try
                {
                    // The extracted count is one less than the number of files in the folder. For
                    // example, 11 files with Key 50 reports "10/50 Extracted".
                    int nPro = Directory.GetFiles(arg.Value).Count() - 1;
                    m_sProgress = string.Format("{0}/{1} Extracted", nPro, arg.Key);
                    Thread.Sleep(100);
                }
                catch (Exception ex)
                {
                    // A failure such as a missing folder puts the exception message in place of
                    // the count, and the loop keeps going.
                    m_sProgress = ex.Message;
                }
            }
        }

        /// <summary>
        /// Writes the send-list status line. A non-blank sMsg is shown exactly as given and nCount
        /// is ignored. Otherwise nCount picks a fixed message or a count. sMsg must not be null,
        /// because Trim is called on it.
        /// </summary>
        private void SendListMsg(int nCount, string sMsg)
        {
            // QueueUnsentCaltetiaStudies always takes this branch: it passes 0 together with its
            // own progress text.
            if (!sMsg.Trim().Equals(""))
            {
                tbSendListMsg.Text = sMsg;
            }
            else
            {
                // -1 means the load failed and 0 means there is nothing to send. English text is
                // used only when the Language setting equals LANGUAGE.English; any other value
                // gets the Korean text.
                if (nCount == -1)
                { if (Properties.Settings.Default.Language.Equals(LANGUAGE.English)) tbSendListMsg.Text = "Load error"; else tbSendListMsg.Text = "불러오기 오류"; }
                else if (nCount == 0)
                { if (Properties.Settings.Default.Language.Equals(LANGUAGE.English)) tbSendListMsg.Text = "Empty"; else tbSendListMsg.Text = "자료없음"; }
                else
                {

                    string sMsg2 = "";

                    #region SEND
                    // When SendListLoadCount is positive, the loaded total is appended. For
                    // example, nCount 1234 with SendListLoadCount 5000 gives "Waiting : 1,234 /
                    // 5,000". Otherwise the text is just "Waiting : 1,234".
                    if (SendListLoadCount > 0)
                    {            
                        if (Properties.Settings.Default.Language.Equals(LANGUAGE.English)) sMsg2 = string.Format("Waiting : {0:#,##0} / {1:#,##0}", nCount, SendListLoadCount); else sMsg2 = string.Format("전달대기 : {0:#,##0} / {1:#,##0}", nCount, SendListLoadCount);
                    }
                    else
                    {
                        if (Properties.Settings.Default.Language.Equals(LANGUAGE.English)) sMsg2 = string.Format("Waiting : {0:#,##0}", nCount); else sMsg2 = string.Format("전달대기 : {0:#,##0}", nCount);
                    }
                    #endregion
                    tbSendListMsg.Text = sMsg2;
                }
            }

            // DoEvents repaints the label while the caller keeps the UI thread busy, as in the
            // long copy loop in QueueUnsentCaltetiaStudies.
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Shows the receive summary as applied count, received count and base time, formatted to
        /// the second. For example, nApply 3 and nAllLoad 10 give "3 Processed, 10 Received, Date
        /// by ..." in English.
        /// </summary>
        private void ReceiveMsg(DateTime dttBase, int nAllLoad, int nApply)
        {
            if (Properties.Settings.Default.Language.Equals(LANGUAGE.English)) tbReceiveListMsg.Text = string.Format("{0} Processed, {1} Received, Date by {2}", nApply, nAllLoad, dttBase.ToString("yyyy-MM-dd HH:mm:ss"));
            else tbReceiveListMsg.Text = string.Format("{0}건 처리됨, {1}건 받음, {2}자 기준", nApply, nAllLoad, dttBase.ToString("yyyy-MM-dd HH:mm:ss"));


            System.Windows.Forms.Application.DoEvents();
        }
        /// <summary>
        /// Overload that shows free text as given, for errors or custom status.
        /// </summary>
        private void ReceiveMsg(string sMsg)
        {
            tbReceiveListMsg.Text = sMsg;
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Dispatches toolbar and menu commands by the item's Tag. Items with no sender cast, a
        /// null Tag or an empty Tag are ignored.
        /// </summary>
        private void ToolstripItem_Click(object sender, EventArgs e)
        {
            ToolStripItem t1 = sender as ToolStripItem;
            if (t1 != null && t1.Tag != null && !t1.Tag.ToString().Equals(""))
            {
                // The Tag is trimmed and upper-cased, so " load_sendlist " also matches. Tags with
                // no case here do nothing.
                switch (t1.Tag.ToString().Trim().ToUpper())
                {
                    case "LOAD_SENDLIST":
                        LoadSendList();
                        break;
                }
            }
        }

        /// <summary>
        /// Looks up diagnosis text for one patient, order number and study time. It returns a
        /// CResult holding the joined text, or an error or warning code that shows which stage
        /// failed.
        /// </summary>
        private CResult GetDiagnosisWSCH(string sPatNo, string sAccNo, string sStudyDate)
        {
            CResult rst = new CResult();
            string sRst = "";
            // Host, port and database are fixed in this string. Only the user ID and password come
            // from settings.
            string sConn = string.Format(@"Data Source='{0}';Port={1};Database={2};Uid={3};Pwd={4};", "203.0.113.21", "4100", "spo", Properties.Settings.Default.WSCH_ID, Properties.Settings.Default.WSCH_PWD);
            Sybase.Data.AseClient.AseConnection conn = new Sybase.Data.AseClient.AseConnection(sConn);
            try
            {
                conn.Open();
                // If Open returns without reaching the Open state, the result gets warning
                // GetDiagnosisMILARIX-3 and no query runs.
                if (conn.State == ConnectionState.Open)
                {
                    Sybase.Data.AseClient.AseCommand command = new Sybase.Data.AseClient.AseCommand();
                    try
                    {
                        // sStudyDate must be exactly 14 digits in yyyyMMddHHmmss form. A parse
                        // failure is reported as error GetDiagnosisMILARIX-11, and no query is
                        // run.
                        DateTime dt = DateTime.ParseExact(sStudyDate, "yyyyMMddHHmmss", null);

                        command.Connection = conn;
                        // sp_PACSDiagInfo takes @pt_no, @ord_num and @meas_ymd, in the order they
                        // are added below.
                        command.CommandText = "sp_PACSDiagInfo";
                        command.CommandType = CommandType.StoredProcedure;
                        Sybase.Data.AseClient.AseParameter p1 = new Sybase.Data.AseClient.AseParameter();
                        p1.ParameterName = "@pt_no";
                        p1.AseDbType = Sybase.Data.AseClient.AseDbType.VarChar;
                        p1.Direction = ParameterDirection.Input;
                        p1.Value = sPatNo;
                        command.Parameters.Add(p1);

                        Sybase.Data.AseClient.AseParameter p2 = new Sybase.Data.AseClient.AseParameter();
                        p2.ParameterName = "@ord_num";
                        p2.AseDbType = Sybase.Data.AseClient.AseDbType.VarChar;
                        p2.Direction = ParameterDirection.Input;
                        p2.Value = sAccNo;
                        command.Parameters.Add(p2);

                        Sybase.Data.AseClient.AseParameter p3 = new Sybase.Data.AseClient.AseParameter();
                        p3.ParameterName = "@meas_ymd";
                        p3.AseDbType = Sybase.Data.AseClient.AseDbType.DateTime;
                        p3.Direction = ParameterDirection.Input;
                        // The parsed time is sent as "yyyy-MM-dd HH:mm:ss" text, even though the
                        // parameter is typed as DateTime.
                        p3.Value = dt.ToString("yyyy-MM-dd HH:mm:ss");
                        command.Parameters.Add(p3);

                        Sybase.Data.AseClient.AseDataReader dr = command.ExecuteReader();
                        while (dr.Read())
                        {
                            // Only the second column (index 1) of each row is used. Each value is
                            // preceded by CRLF, so a non-empty result starts with a line break.
                            string sTmp = dr.GetString(1);
                            sRst += string.Format("\r\n{0}", sTmp);
                        }
                        // If every row is blank, or there are no rows, the data is an empty string
                        // rather than whitespace. Non-empty text keeps its leading CRLF.
                        if(sRst.Trim().Equals(""))
                        {
                            rst.SetData(CResult.enDataStyle.String, "");
                        }
                        else
                        {
                            rst.SetData(CResult.enDataStyle.String, sRst);
                        }
                    }
                    catch(Exception ex)
                    {
                        // Parse, parameter or reader failures all end up here. The connection is
                        // still disposed by the outer finally.
                        rst.AddError("GetDiagnosisMILARIX-11", ex.ToString());
                    }
                    finally
                    {
                        command.Dispose();
                    }
                }
                else
                {
                    rst.AddWarning("GetDiagnosisMILARIX-3", "접속오류");
                }
            }
            catch (Exception ex)
            {
                // Failures to build or open the connection are reported under -2, unlike -11,
                // which covers the query stage.
                rst.AddError("GetDiagnosisMILARIX-2", ex.ToString());
            }
            finally
            {
                conn.Dispose();
            }

            return rst;
        }
        /// <summary>
        /// Batch routine with two phases. Phase one finds studies listed in CALTETIA_MR.txt whose
        /// patient appears in CALTETIA_SentFilm.txt but with no entry of the same minute and
        /// modality. Phase two copies each found study's image files into StudyFolder\key and
        /// queues the study on JobAssist.SendList. Message boxes between the stages pause the run
        /// until they are dismissed.
        /// </summary>
        private void QueueUnsentCaltetiaStudies(object sender, EventArgs e)
        {
            Hashtable htJson = new Hashtable();
            // Each line of this file is a "||"-separated record. ReadAllLines throws if the file
            // is missing in the working directory, and nothing here catches that.
            String[] result = System.IO.File.ReadAllLines("CALTETIA_SentFilm.txt");
            for (int i = 0; i < result.Length; i++)
            {
                String[] sJson = result[i].Split(new string[] { "||" }, StringSplitOptions.None);
                // Only lines with exactly five fields are kept. Any other line is skipped without
                // a message.
                if (sJson.Length == 5)
                {
                    CYGH cyu = new CYGH(sJson[0], sJson[1], sJson[2], sJson[3], sJson[4]);
                    // Records are grouped by PatientID into one List<CYGH> per patient, so later
                    // lookups by patient need a single hashtable probe.
                    if (htJson.ContainsKey(cyu.PatientID))
                    {
                        List<CYGH> list1 = htJson[cyu.PatientID] as List<CYGH>;
                        list1.Add(cyu);
                        htJson[cyu.PatientID] = list1;
                    }
                    else
                    {
                        List<CYGH> list1 = new List<CYGH>();
                        list1.Add(cyu);
                        htJson.Add(cyu.PatientID, list1);
                    }
                }
            }
            result = null;
            List<string> lstCV3 = new List<string>();
            // Every non-blank trimmed line is a study OID to check. Duplicate lines are kept and
            // checked more than once.
            result = System.IO.File.ReadAllLines("CALTETIA_MR.txt");
            for (int i = 0; i < result.Length; i++)
            {
                string s = result[i].Trim();
                if (s.Length > 0)
                {
                    lstCV3.Add(s);
                }
            }
            result = null;

            // Shows the OID count and the number of distinct patients in the sent list before any
            // database work starts.
            MessageBox.Show("CV3:" + lstCV3.Count.ToString("#,##0") + "   RADNET:" + htJson.Count.ToString("#,##0"));
            // Holds the studies chosen for copying, one row per OID, in the column order used by
            // Rows.Add below.
            DataTable dtCopy = new DataTable();
            dtCopy.Columns.Add("REMOTESTATUS");
            dtCopy.Columns.Add("PACSKEYCODE");
            dtCopy.Columns.Add("MODALITYCODE");
            dtCopy.Columns.Add("BODYPARTNAME");
            dtCopy.Columns.Add("STUDYDATETIME");
            dtCopy.Columns.Add("PHYSICIANCOMMENT");
            dtCopy.Columns.Add("PATIENTID");
            dtCopy.AcceptChanges();

            // Phase one reads from the VIEWREX Oracle data source, using credentials from
            // settings.
            string sConn = string.Format("Data Source=VIEWREX;User Id={0};Password={1};", Properties.Settings.Default.VIEWREX_ID, Properties.Settings.Default.VIEWREX_PWD);
            OracleConnection conn = new OracleConnection(sConn);
            try
            {
                int nFD = 0;
                //Oracle11g 연결
                conn.Open();
                if (conn.State == ConnectionState.Open)
                {
                    for (int i = 0; i < lstCV3.Count; i++)
                    {
                        string sID = lstCV3[i];
                        DataTable dt = new DataTable();
                        // The OID is bound as a parameter rather than put into the SQL text. Only
                        // the first row returned is used.
                        OracleDataAdapter da = new OracleDataAdapter("SELECT * FROM StudyInformation Where OID=:OID", conn);
                        da.SelectCommand.Parameters.Add(new OracleParameter("OID", sID));
                        try
                        {
                            da.Fill(dt);
                            if (dt.Rows.Count > 0)
                            {
                                String PACSKEYCODE = sID;
                                String PATIENTID = (dt.Rows[0]["PATIENTID"] == null ? "" : dt.Rows[0]["PATIENTID"].ToString().ToUpper());
                                String MODALITYCODE = (dt.Rows[0]["MODALITY"] == null ? "" : dt.Rows[0]["MODALITY"].ToString().ToUpper());
                                String BODYPARTNAME = (dt.Rows[0]["BODYPARTNAME"] == null ? "" : dt.Rows[0]["BODYPARTNAME"].ToString().ToUpper());
                                String STUDYDATETIME = (dt.Rows[0]["StudyDate"] == null ? "" : dt.Rows[0]["StudyDate"].ToString().ToUpper());
                                String PHYSICIANCOMMENT = (dt.Rows[0]["OCSComment"] == null ? "" : dt.Rows[0]["OCSComment"].ToString().ToUpper());
                                // A StudyDate that DateTime.Parse cannot read throws into the
                                // catch below, which stops the whole OID loop.
                                DateTime dt1 = DateTime.Parse(STUDYDATETIME);

                                // A study is queued only if its patient appears in the sent list.
                                // Patients missing from the list entirely are skipped.
                                if (htJson.ContainsKey(PATIENTID))
                                {
                                    List<CYGH> list1 = htJson[PATIENTID] as List<CYGH>;
                                    bool bFind = true;
                                    for (int j = 0; j < list1.Count; j++)
                                    {
                                        CYGH cyu = list1[j];
                                        DateTime dt2 = DateTime.Parse(cyu.StudyDateTime);

                                        // Both times are compared as yyyyMMddHHmm, so entries that
                                        // differ only in seconds count as the same study. The
                                        // modality must also match exactly after upper-casing.
                                        if (dt1.ToString("yyyyMMddHHmm").Equals(dt2.ToString("yyyyMMddHHmm")) && MODALITYCODE.Equals(cyu.Modality))
                                        {
                                            nFD++;
                                            JobAssist.ShowResult("있음", "", string.Format("{0} : {1}", cyu.BodyPart, BODYPARTNAME), false);

                                            bFind = false;
                                            // Shows matches found over the zero-based index of the
                                            // current OID. For example, "4/9" means the tenth OID
                                            // is being checked.
                                            button1.Text = nFD + "/" + i;
                                            Application.DoEvents();
                                            break;
                                        }
                                    }

                                    // No sent entry matched, so the study is added with status
                                    // "S".
                                    if (bFind == true)
                                    {
                                        dtCopy.Rows.Add("S", PACSKEYCODE, MODALITYCODE, BODYPARTNAME, STUDYDATETIME, PHYSICIANCOMMENT, PATIENTID);
                                        dtCopy.AcceptChanges();
                                    }

                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // Any failure for one OID ends the whole loop, so the OIDs after it
                            // are not checked.
                            JobAssist.ShowResult(ex.ToString(), "정보조회2", true);
                            break;
                        }
                        finally
                        {
                            da.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                JobAssist.ShowResult(ex.ToString(), "정보조회", true);
            }
            finally
            {
                conn.Clone();
                conn.Dispose();
            }
            // Reports how many studies will be copied before phase two starts.
            MessageBox.Show("파일이동:" + dtCopy.Rows.Count.ToString("#,##0"));
            CResult rst = new CResult();
            long lTotal = 0;
            long lCount = 0;

            // Phase two uses the main connection string. Stored procedure names are prefixed with
            // the OracleDbName schema.
            sConn = Properties.Settings.Default.DB_ConnectionString;
            conn = new OracleConnection(sConn);
            string sDB = Properties.Settings.Default.OracleDbName;
            try
            {
                //Oracle11g 연결
                conn.Open();
                if (conn.State == ConnectionState.Open)
                {
                    for (int i = 0; i < dtCopy.Rows.Count; i++)
                    {
                        string sRemoteStatus = (dtCopy.Rows[i]["REMOTESTATUS"] == null ? "" : dtCopy.Rows[i]["REMOTESTATUS"].ToString().ToUpper());
                        string sPACSKEYCODE = (dtCopy.Rows[i]["PACSKEYCODE"] == null ? "0" : dtCopy.Rows[i]["PACSKEYCODE"].ToString());
                        string sMODALITYCODE = (dtCopy.Rows[i]["MODALITYCODE"] == null ? "" : dtCopy.Rows[i]["MODALITYCODE"].ToString().ToUpper());
                        string sBODYPARTNAME = (dtCopy.Rows[i]["BODYPARTNAME"] == null ? "" : dtCopy.Rows[i]["BODYPARTNAME"].ToString().ToUpper());
                        string sSTUDYDATETIME = (dtCopy.Rows[i]["STUDYDATETIME"] == null ? "" : dtCopy.Rows[i]["STUDYDATETIME"].ToString().ToUpper());
                        CResult rst2 = new CResult(true);
                        int nSeriesCopyCount = 0;
                        // The same study-level progress text is rewritten at each stage, with more
                        // detail at series and image level.
                        SendListMsg(0, string.Format("Study : {0}/{1}", (i + 1), dtCopy.Rows.Count));
                        #region STUDY축영상DB에서 시리즈 가져오기
                        string sPatientID = dtCopy.Rows[i]["PATIENTID"].ToString();
                        // Diagnosis text built from the upper-cased comment and the study key. It
                        // is stored later as H2DIAG.
                        string sMSG = GetClinicalInfo(dtCopy.Rows[i]["PHYSICIANCOMMENT"] == null ? "" : dtCopy.Rows[i]["PHYSICIANCOMMENT"].ToString().ToUpper(), sPACSKEYCODE);
                        // Each study has its own folder named after its PACS key, and that folder
                        // is then queued as H2PATH.
                        string sTempPath = string.Format(@"{0}\{1}", Properties.Settings.Default.StudyFolder, sPACSKEYCODE);
                        bool bSendFileOK = false;
                        if (Directory.Exists(sTempPath) == true)
                        {
                            // Any earlier contents are removed first, so the folder holds only
                            // files from this run.
                            Directory.Delete(sTempPath, true);
                        }
                        DataTable dtSeries = new DataTable();
                        OracleCommand command = new OracleCommand();
                        try
                        {
                            command.Connection = conn;
                            command.CommandText = sDB + ".spInterFace_GetSeries";
                            command.CommandType = CommandType.StoredProcedure;
                            // The key must parse as Int32. If it does not, the outer catch records
                            // an error and the study is not queued.
                            command.Parameters.Add(new OracleParameter("P_StudyInfoID", OracleDbType.Int32, int.Parse(sPACSKEYCODE), ParameterDirection.Input));
                            command.Parameters.Add(new OracleParameter("P_CURSOR_SERIES", OracleDbType.RefCursor, ParameterDirection.Output));
                            OracleDataAdapter da = new OracleDataAdapter(command);
                            try
                            {
                                da.Fill(dtSeries);
                                // Each series is expanded into its image rows by
                                // spInterFace_GetImage, and each image is then copied one by one.
                                for (int iSeries = 0; iSeries < dtSeries.Rows.Count; iSeries++)
                                {
                                    SendListMsg(0, string.Format("Study:{0}/{1}  Series:{2}/{3}", new object[] { (i + 1), dtCopy.Rows.Count, (iSeries + 1), dtSeries.Rows.Count }));
                                    string sPACSSERIESCODE = dtSeries.Rows[iSeries]["PACSSERIESCODE"].ToString();
                                    DataTable dtImage = new DataTable();
                                    OracleCommand command1 = new OracleCommand();
                                    try
                                    {
                                        command1.Connection = conn;
                                        command1.CommandText = sDB + ".spInterFace_GetImage";
                                        command1.CommandType = CommandType.StoredProcedure;
                                        command1.Parameters.Add(new OracleParameter("P_SeriesID", OracleDbType.Int32, int.Parse(sPACSSERIESCODE), ParameterDirection.Input));
                                        command1.Parameters.Add(new OracleParameter("P_CURSOR_IMAGE", OracleDbType.RefCursor, ParameterDirection.Output));
                                        OracleDataAdapter da1 = new OracleDataAdapter(command1);
                                        try
                                        {
                                            da1.Fill(dtImage);
                                            for (int iCopy = 0; iCopy < dtImage.Rows.Count; iCopy++)
                                            {
                                                SendListMsg(0, string.Format("Study:{0}/{1}  Series:{2}/{3}  Image:{4}/{5}  Copys:{6}", new object[] { (i + 1), dtCopy.Rows.Count, (iSeries + 1), dtSeries.Rows.Count, (iCopy + 1), dtImage.Rows.Count, nSeriesCopyCount }));
                                                DataRow dr1 = dtImage.Rows[iCopy];
                                                string sFileRootPath = dr1["FILEROOTPATH"].ToString().Trim();
                                                string sPath = dr1["FILEPATH"].ToString().Trim();
                                                string sFileName = dr1["FILENAME"].ToString().Trim();

                                                // A trailing backslash is added when missing, so
                                                // root "R", path "P" and name "F" join as "R\P\F".
                                                if (sFileRootPath.EndsWith("\\") == false)
                                                {
                                                    sFileRootPath += @"\";
                                                }
                                                if (sPath.EndsWith("\\") == false)
                                                {
                                                    sPath += @"\";
                                                }
                                                string sFileToRead = string.Format(@"{0}{1}{2}", sFileRootPath, sPath, sFileName);
                                                FileInfo fii = new FileInfo(sFileToRead);
                                                bool bExists = fii.Exists;
                                                // An unreachable file may sit on a share that is not
                                                // yet connected. The share is opened with the
                                                // network credentials, and the file is checked
                                                // again.
                                                if (bExists == false)
                                                {
                                                    // If connecting fails, its messages are merged into
                                                    // rst2, and the file is then reported below as
                                                    // missing.
                                                    CResult rst3 = OpenNetworkFolder(fii.Directory.FullName, Properties.Settings.Default.NetworkPWD, Properties.Settings.Default.NetworkID, 64);
                                                    if (rst3.IsSucceed)
                                                    {
                                                        fii.Refresh();
                                                        bExists = fii.Exists;
                                                    }
                                                    else
                                                    {
                                                        rst2.AddResult(rst3);
                                                    }
                                                    rst3.Dispose();
                                                }
                                                // One copied file is enough for the study to count
                                                // as having files to send.
                                                if (bExists == true)
                                                {
                                                    bSendFileOK = true;
                                                    // The folder is created only when the first file is
                                                    // found, so a study with no reachable files leaves
                                                    // no folder.
                                                    if (Directory.Exists(sTempPath) == false)
                                                    {
                                                        Directory.CreateDirectory(sTempPath);
                                                    }
                                                    string sToFile = string.Format(@"{0}\{1}", sTempPath, fii.Name);
                                                    // An existing destination file is removed before
                                                    // copying. Files with the same name from different
                                                    // series end up as one file in the study folder.
                                                    if (File.Exists(sToFile) == true)
                                                    {
                                                        File.Delete(sToFile);
                                                    }
                                                    int nCheck = 0;
                                                    // The copy is repeated until the destination exists
                                                    // with a non-zero length, or the source is empty
                                                    // itself. A failed attempt is logged
                                                    // starting from the second failure.
                                                    while (true)
                                                    {
                                                        fii.CopyTo(sToFile, true);


                                                        FileInfo fii2 = new FileInfo(sToFile);
                                                        if (fii2.Exists && (fii2.Length > 0 || fii.Length == 0))
                                                        {
                                                            break;
                                                        }
                                                        nCheck++;
                                                        if (nCheck > 1)
                                                        {
                                                            JobAssist.ShowResult("중복복사:" + nCheck + " " + sToFile, "", false);
                                                        }
                                                    }
                                                    // These totals cover the whole run, across all
                                                    // studies, and are shown at the end.
                                                    lCount++;
                                                    lTotal += fii.Length;
                                                    // Megabytes use integer division. For example,
                                                    // 5,500,000 bytes shows as 5.
                                                    button1.Text = string.Format("{0} : {1}", lCount, lTotal / 1024 / 1024);
                                                    Application.DoEvents();

                                                    nSeriesCopyCount++;
                                                    SendListMsg(0, string.Format("Study:{0}/{1}  Series:{2}/{3}  Image:{4}/{5}  Copys:{6}", new object[] { (i + 1), dtCopy.Rows.Count, (iSeries + 1), dtSeries.Rows.Count, (iCopy + 1), dtImage.Rows.Count, nSeriesCopyCount }));
                                                }
                                                else
                                                {
                                                    // A file missing even after the share is opened is
                                                    // recorded as a warning in rst2, with its full path.
                                                    rst2.AddWarning("파일이 존재하지 않습니다.", sFileToRead);
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            rst2.AddError("오류발생[LoadSendList_GalroviaOracle]", ex.Message);
                                        }
                                        finally
                                        {
                                            da1.Dispose();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        rst2.AddError("오류발생[LoadSendList_GalroviaOracle]", ex.Message);
                                    }
                                    finally
                                    {
                                        command1.Dispose();
                                        command1 = null;
                                        dtImage.Dispose();
                                        dtImage = null;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                rst2.AddError("오류발생[LoadSendList_GalroviaOracle]", ex.Message);
                            }
                            finally
                            {
                                da.Dispose();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors from the series stage, including a non-numeric key, are
                            // collected in rst2 and decide the step below.
                            rst2.AddError("오류발생[LoadSendList_GalroviaOracle]", ex.Message);
                        }
                        finally
                        {
                            command.Dispose();
                            command = null;
                            dtSeries.Dispose();
                            dtSeries = null;
                        }
                        #endregion

                        // Only a study whose result passes and that copied at least one file is
                        // queued. A study that passes with no files is dropped without a message.
                        if (rst2.IsSucceed)
                        {
                            if (bSendFileOK == true)
                            {
                                sRemoteStatus = "S";

                                bool b1 = true;
                                #region CheckDuple
                                //SENDLIST 체크
                                for (int ij = 0; ij < JobAssist.SendList.Rows.Count; ij++)
                                {
                                    // A study whose key is already in H2KEY1 of the send list is
                                    // not added a second time.
                                    if (sPACSKEYCODE == JobAssist.SendList.Rows[ij]["H2KEY1"].ToString())
                                    {
                                        b1 = false;
                                        break;
                                    }
                                }
                                #endregion

                                if (b1)
                                {
                                    // The queued entry holds key, patient, status "S", folder and
                                    // diagnosis text, plus fixed H2PTIO "O" and H2PTNE "N".
                                    System.Collections.Specialized.NameValueCollection n1 = new System.Collections.Specialized.NameValueCollection();
                                    n1.Add("H2KEY1", sPACSKEYCODE);
                                    n1.Add("H2KEY2", sPatientID);
                                    n1.Add("H2KEY3", sRemoteStatus);
                                    n1.Add("H2PATH", sTempPath);
                                    n1.Add("H2DIAG", sMSG);
                                    n1.Add("H2PTIO", "O");
                                    n1.Add("H2PTNE", "N");
                                    JobAssist.SendListAdd(n1);
                                }
                            }
                        }
                        else
                        {
                            // Only failed studies add their messages to the run result shown at
                            // the end.
                            rst.AddResult(rst2);
                        }
                        rst2.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                rst.AddError("오류", ex.ToString());
            }
            finally
            {
                conn.Clone();
                conn.Dispose();
            }

            // Final totals: files copied across the run and their total size in whole megabytes.
            MessageBox.Show(string.Format("{0:#,##0} : {1:#,##0}MB", lCount, lTotal / 1024 / 1024));
            JobAssist.ShowResult(rst);
        }
        /// <summary>
        /// Empty handler. QueueUnsentCaltetiaStudies rewrites button1's Text as a progress readout.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Pulls five quoted fields out of JSON-like text by searching for strings. It writes one
        /// "___"-joined line per requestId to D:\bbb.txt and shows "END" when no requestId is left.
        /// </summary>
        private void ExtractRequestFields()
        {
            // The input path is fixed, and the whole file is held in memory for the scan.
            string s = System.IO.File.ReadAllText(@"D:\aaa.txt");
            int iStart = 0;
            string sLog = "";
            while (true)
            {
                // The pattern includes the space-colon-space spacing, so text written as
                // "requestId":"x" is never found and the output is empty.
                string sFindT = "\"requestId\" : \"";
                int iT1 = s.IndexOf(sFindT, iStart);
                if (iT1 == -1)
                {
                    System.IO.File.WriteAllText(@"D:\bbb.txt", sLog, Encoding.Default);
                    MessageBox.Show("END");
                    break;
                }
                // Each value ends at the next quote followed by a comma. Each following field is
                // searched from just past that point, so the fields must appear in the order
                // written here.
                int iT2 = s.IndexOf("\",", iT1 + sFindT.Length);
                string requestId = s.Substring(iT1 + sFindT.Length, iT2 - (iT1 + sFindT.Length));

                sFindT = "\"studyInstanceUID\" : \"";
                iT1 = s.IndexOf(sFindT, iT2 + 2);
                iT2 = s.IndexOf("\",", iT1 + sFindT.Length);
                string studyInstanceUID = s.Substring(iT1 + sFindT.Length, iT2 - (iT1 + sFindT.Length));

                sFindT = "\"modality\" : \"";
                iT1 = s.IndexOf(sFindT, iT2 + 2);
                iT2 = s.IndexOf("\",", iT1 + sFindT.Length);
                string modality = s.Substring(iT1 + sFindT.Length, iT2 - (iT1 + sFindT.Length));

                sFindT = "\"patientID\" : \"";
                iT1 = s.IndexOf(sFindT, iT2 + 2);
                iT2 = s.IndexOf("\",", iT1 + sFindT.Length);
                string patientID = s.Substring(iT1 + sFindT.Length, iT2 - (iT1 + sFindT.Length));

                sFindT = "\"studyDescription\" : \"";
                iT1 = s.IndexOf(sFindT, iT2 + 2);
                // studyDescription ends at the next quote alone, so it can be the last field in
                // its object.
                iT2 = s.IndexOf("\"", iT1 + sFindT.Length);
                string studyDescription = s.Substring(iT1 + sFindT.Length, iT2 - (iT1 + sFindT.Length));

                // Fields are joined with "___" in the order that MatchRequestsToStudies splits and indexes.
                sLog += string.Format("{0}___{1}___{2}___{3}___{4}\r\n", requestId, studyInstanceUID, modality, patientID, studyDescription);

                // The next requestId search starts two characters after the description's closing
                // quote.
                iStart = iT2 + 2;
            }
        }
        /// <summary>
        /// Matches each "___" record in bbb.txt from the application folder against studies from
        /// spInterFace_GetStudy2. The outcomes are tallied, and lines are appended to none.txt or
        /// waitlist2.txt.
        /// </summary>
        private void MatchRequestsToStudies()
        {
            DataTable dt = new DataTable();

            string sConn = Properties.Settings.Default.DB_ConnectionString;
            OracleConnection conn = new OracleConnection(sConn);
            try
            {
                //Oracle11g 연결
                conn.Open();
                if (conn.State == ConnectionState.Open)
                {
                    OracleCommand command = new OracleCommand();
                    try
                    {
                        command.Connection = conn;
                        string sDB = Properties.Settings.Default.OracleDbName;
                        command.CommandText = sDB + ".spInterFace_GetStudy2";
                        command.CommandType = CommandType.StoredProcedure;
                        // Studies are requested with the remote target value "X".
                        command.Parameters.Add(new OracleParameter("P_RemoteTarget", OracleDbType.Varchar2, "X", ParameterDirection.Input));
                        command.Parameters.Add(new OracleParameter("P_CURSOR_STUDY", OracleDbType.RefCursor, ParameterDirection.Output));
                        OracleDataAdapter da = new OracleDataAdapter(command);
                        try
                        {
                            da.Fill(dt);
                            MessageBox.Show(dt.Rows.Count.ToString());

                            // This reads bbb.txt from the application startup folder, while
                            // ExtractRequestFields writes it on D:.
                            string[] sl = System.IO.File.ReadAllLines(Application.StartupPath + @"\bbb.txt");
                            int iNone = 0;
                            int iYes = 0;
                            int iHasTwo = 0;
                            int iHasMore = 0;
                            for (int iLine = 0; iLine < sl.Length; iLine++)
                            {
                                // The fields are requestId, studyInstanceUID, modality, patientID
                                // and description, in the layout ExtractRequestFields writes. RemoveEmptyEntries
                                // drops empty fields, so a record with an empty field has fewer
                                // than five parts and is reported as an error.
                                string[] sData = sl[iLine].Split(new string[] { "___" }, StringSplitOptions.RemoveEmptyEntries);
                                if (sData.Length == 5)
                                {
                                    // The filter needs patient ID, modality and Study Instance UID
                                    // to all match. Single quotes are doubled so they stay literal
                                    // in the DataTable filter expression.
                                    DataRow[] dr1 = dt.Select(string.Format("PATIENTID='{0}' and MODALITYCODE='{1}' and STUDYINSTANCEUID='{2}'", sData[3].Replace("'", "''"), sData[2].Replace("'", "''"), sData[1].Replace("'", "''")));
                                    if (dr1.Length == 0)
                                    {
                                        iNone++;
                                        // Unmatched records are appended, so repeated runs add to
                                        // the same none.txt.
                                        System.IO.File.AppendAllText(Application.StartupPath + @"\none.txt", sl[iLine] + "\r\n");
                                    }
                                    else if (dr1.Length == 1)
                                    {
                                        iYes++;
                                        // A unique match appends
                                        // "requestId|^@^|PACSKEYCODE___patientID". For example, R1
                                        // matched to key 77 for patient P1 gives "R1|^@^|77___P1".
                                        System.IO.File.AppendAllText(Application.StartupPath + @"\waitlist2.txt", sData[0] + "|^@^|" + dr1[0]["PACSKEYCODE"].ToString() + "___" + sData[3] + "\r\n");
                                    }
                                    else if (dr1.Length == 2)
                                    {
                                        // Two or more matches are only counted. No output is
                                        // written for them.
                                        iHasTwo++;
                                    }
                                    else
                                    {
                                        iHasMore++;
                                    }
                                }
                                else
                                {
                                    // A description that itself contains "___" also changes the
                                    // part count and lands here.
                                    MessageBox.Show("error : " + sData.Length);
                                }
                            }
                            // Summary order is: none, unique, two matches, more than two.
                            MessageBox.Show(string.Format("{0} - {1} - {2} - {3}", iNone, iYes, iHasTwo, iHasMore));
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.ToString());
                        }
                        finally
                        {
                            da.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.ToString());
                    }
                    finally
                    {
                        command.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            finally
            {
                conn.Dispose();
            }
        }
        private void btnCheckAgent_Click(object sender, EventArgs e)
        {
            AliveAgent();
        }

        /// <summary>
        /// Designer-style disposal: the components container is disposed only on an explicit
        /// Dispose, never from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
