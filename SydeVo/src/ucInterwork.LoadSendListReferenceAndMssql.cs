/*
 * Builds the outbound send list in `JobAssist.SendList`: each row queued there names a local
 * folder of study images plus keys, and is added through `JobAssist.SendListAdd`.
 * `LoadSendListFromOracle3` scans a table of DICOM-tagged study rows for earlier reference studies
 * of the same patient, confirms each against the configured database, retrieves up to three of
 * them through `JobAssist.DicomConn` and queues them. The SQL Server path starts at
 * `LoadSendList_TechheimMssql`, which resets the send list and runs `LoadSendList_GalroviaMssql2`
 * in request mode. For each request study, that pass walks study, series and image rows, copies
 * image files into a per-study folder with an info.txt, and queues the folder. It then calls
 * itself in reference mode to queue matching earlier studies. `IsRunning` and the `cbRun` checkbox
 * are polled between steps so a user can stop the work part way.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Collections.Specialized;

using Dicom;
using Dicom.IO;
using Dicom.Serialization;
using Dicom.Network;
using DicomSharp;
using DORVEVIA.Cysania;
using RemoteClass;
using CResult = RemoteClass.CResult;
using System.IO;
#region Loacl
using System.Data.Common;
#endregion
namespace SydeVo
{
    public partial class ucInterwork : UserControl
    {
        #region 접속기관별 전송할 항목 검색
        /// <summary>
        /// Queues reference studies for the study named by `sAccNo`/`sStudyUID`, choosing candidate
        /// rows from `dt` by modality. `bSimple` picks any non-MR/CT study, otherwise rows
        /// containing `sModality`. Each candidate is confirmed with an existence query before the
        /// newest ones are retrieved. `sStuDt` and `sStuTm` are the request study's date and time,
        /// and candidates later than that are skipped. `bMatch` is not read or written here.
        /// </summary>
        RemoteClass.CResult LoadSendListFromOracle3(int nNo, DataTable dt, string sChtNo, string sAccNo , string sStudyUID, string sModality, bool bSimple, ref bool bMatch
               , List<string> lstSentSUIDs, string sStuDt, string sStuTm)
        {
            CResult cResult = new CResult();
            // Progress text goes out before the stop check, so it appears even when the method
            // returns at once.
            SendListMsg(0, string.Format("CHTNO:{0} - ACCNO:{1} : Find reference images", sChtNo, sAccNo));
            // When stopped before starting, the freshly created result is returned and nothing is
            // scanned or queued.
            if (!IsRunning)
            {
                return cResult;
            }

            List<string> lstList = new List<string>();
            // Rows are visited last to first; the collected list is sorted later, so this order
            // only decides which rows were checked if a stop interrupts the scan.
            for (int i = dt.Rows.Count - 1; i >= 0; i--)
            {
                DataRow dr = dt.Rows[i];
                // The request study itself is excluded, matched on both accession number
                // (0008,0050) and study UID (0020,000D) so another study sharing one of them is
                // still considered.
                if (dr["0008,0050"].ToString().Equals(sAccNo) && dr["0020,000D"].ToString().Equals(sStudyUID))
                {
                    continue; //동일 검사는 패스
                }
                // Both values stay empty unless the row passes the mode test below, and the empty
                // pair is what marks the row as not chosen.
                string sTechAccNo = "";
                string sTechStudyUID = "";
                if (bSimple) //단순히 영상이 일단 있으면 전송
                {
                    // Substring tests on the modalities column, so a value such as "CT\SR" is also
                    // excluded, not just an exact "CT".
                    if (dr["0008,0061"].ToString().IndexOf("MR") == -1 && dr["0008,0061"].ToString().IndexOf("CT") == -1) //MR, CT 검사는 제외
                    {
                        sTechAccNo = dr["0008,0050"].ToString();
                        sTechStudyUID = dr["0020,000D"].ToString();
                    }

                }
                else //특정 모달리티가 있으면 전송
                {
                    // Also a substring test, so any row whose modalities list contains the
                    // requested code qualifies, including multi-modality studies.
                    if (dr["0008,0061"].ToString().IndexOf(sModality) > -1)
                    {
                        sTechAccNo = dr["0008,0050"].ToString();
                        sTechStudyUID = dr["0020,000D"].ToString();
                    }
                }
                if (!sTechAccNo.Equals("") && !sTechStudyUID.Equals(""))
                {
                    // Studies whose UID is already in `lstSentSUIDs` are not re-queried or
                    // re-sent.
                    if (!lstSentSUIDs.Contains(sTechStudyUID))
                    {
                        string techstudydate = dr["0008,0020"].ToString(); //검사일
                        string techstudytime = dr["0008,0030"].ToString(); //검사시간
                        string techpid = dr["0010,0020"].ToString(); //환자번호
                        string techorderinfo = dr["0008,0050"].ToString(); //검사번호
                        string techstudyuid = dr["0020,000D"].ToString(); //Studyuid
                        // The accession number is embedded in the configured SQL text, with single
                        // quotes doubled so a quote inside the value cannot end the SQL string
                        // literal.
                        string sc = string.Format(Properties.Settings.Default.SQL_SelSend2, techorderinfo.Replace("'", "''"));
                        // `cResult` is overwritten on every query, so the method returns the
                        // result of the last existence check (or the initial one if no row got
                        // this far).
                        cResult = JobAssist.GetDataExists(JobAssist.enDataBase.Oracle, Properties.Settings.Default.DB_ConnectionString, sc);
                        if (cResult.IsSucceed)
                        {
                            // On success `Data` holds a bool; only rows the database reports as
                            // existing are collected.
                            if ((bool)cResult.Data)
                            {
                                // Date comes first and time second so that sorting these strings
                                // orders them chronologically. For example, "20170301||0930..."
                                // sorts before "20170315||0800...".
                                string sList = string.Format("{0}||{1}||{2}||{3}||{4}", techstudydate, techstudytime, techpid, techorderinfo, techstudyuid);
                                lstList.Add(sList);
                            }
                        }
                    }
                }
                // Checked once per row so a stop request ends the scan without finishing the
                // remaining rows.
                if (!IsRunning)
                {
                    break;
                }
            }
            // If the scan was stopped, nothing is retrieved or queued even if candidates were
            // collected.
            if (IsRunning)
            {
                JobAssist.ShowResult("Reference studies : " + lstList.Count, "LoadSendListFromOracle3", false);
                if (lstList.Count > 0)
                {
                    // Budget of retrieval attempts; only candidates that pass the time test below
                    // use it up.
                    int nCount = 3; //내림차순으로 정렬해서 최근 3개건만 한다.
                    // Ascending sort; walking from the end then gives newest first, as long as
                    // dates and times have fixed width.
                    lstList.Sort();
                    // Date and time are concatenated into one number for comparison, e.g.
                    // "20170329" + "101500" gives 20170329101500. Non-numeric input throws here.
                    long lStuTime = long.Parse(sStuDt + sStuTm);
                    for (int i = lstList.Count - 1; i >= 0; i--) //내림차순 정렬이니까 최근것 부터
                    {
                        // Splits the record back into the five fields joined above, in the same
                        // order.
                        string[] arr = lstList[i].Split(new string[] { "||" }, StringSplitOptions.None);
                        string techstudydate = arr[0];
                        string techstudytime = arr[1];
                        string techpid = arr[2];
                        string techorderinfo = arr[3];
                        string techstudyuid = arr[4];

                        long lTechOrderTime = long.Parse(techstudydate + techstudytime);
                        // A candidate newer than the request study is skipped without consuming
                        // one of the three attempts.
                        if (lStuTime < lTechOrderTime) //검사시간보다 높은것이 오면 Skip
                        {
                            continue;
                        }
                        // Arguments {4}/{5} show the position in the sorted list and its size, so
                        // the count runs downward as newer items are handled first.
                        SendListMsg(0, string.Format("No:{0} - Ref:{4}/{5} - CHTNO:{1} - ACCNO:{2} : Moving reference images [{3}]", nNo, techpid, techorderinfo, JobAssist.SendList.Rows.Count, i + 1, lstList.Count));
                        // Retrieves the study into a local folder; success is read afterwards from
                        // `GetState`, not from the returned path.
                        string sOutFolder = JobAssist.DicomConn.GetStudy(techstudyuid, techorderinfo); //참조 이미지를 받는다
                        // On a failed retrieval nothing is queued, but the attempt still counts
                        // toward the limit of three.
                        if (JobAssist.DicomConn.GetState == DicomSharp.DicomProc.enGetState.Succeed)
                        {
                            NameValueCollection sendData = new NameValueCollection();
                            // `H2KEY1` carries the patient ID here, while the SQL Server path puts
                            // its PACS key in `H2KEY1`.
                            sendData.Add("H2KEY1", techpid);
                            sendData.Add("H2KEY5", techorderinfo);
                            sendData.Add("H2KEY6", techstudydate);
                            sendData.Add("H2KEY7", techstudytime);
                            sendData.Add("H2KEY9", "S"); //제품만 참조
                            sendData.Add("H2PATH", sOutFolder);
                            sendData.Add("H2PTIO", "O"); //Outbound
                            sendData.Add("H2PTNE", "N"); //참조영상은 응급표시 안함                            
                            JobAssist.SendListAdd(sendData);
                        }
                        if (!IsRunning)
                            break;
                        // Pre-decrement: with `nCount` at 3, the third attempt brings it to 0 and
                        // ends the loop, so at most three retrievals run.
                        if (--nCount < 1)  //최근 3건만 작업함
                            break;

                    }
                }
            }
            // The result reflects the last existence query only; retrieval outcomes are not merged
            // into it.
            return cResult;
        }
        /// <summary>
        /// Returns the study UID of the first row whose trimmed accession number equals `sAccNo`,
        /// and sets `sModality` from that row's modalities column. With no match, both come back
        /// empty because they are reset before the search. Row values are trimmed but `sAccNo` is
        /// compared as passed.
        /// </summary>
        private string GetStudyUID(DataTable dt, string sAccNo, ref string sModality)
        {
            string sStudyUID = "";
            sModality = "";
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i]["0008,0050"].ToString().Trim().Equals(sAccNo))
                {
                    sStudyUID = dt.Rows[i]["0020,000D"].ToString().Trim();
                    sModality = dt.Rows[i]["0008,0061"].ToString().Trim();
                    break;
                }
            }
            return sStudyUID;
        }
        #region MSSQL ↓
        /// <summary>
        /// Class Entry Point
        /// </summary>
        /// <returns></returns>
        private CResult LoadSendList_TechheimMssql()
        {
            // The send list is rebuilt from the comma-separated column names in settings before
            // loading. Queued rows and the duplicate check in the request pass both read this
            // table, so it must exist first.
            string[] arrHeader = Properties.Settings.Default.Test_SendListField.Split(',');
            JobAssist.SendList = JobAssist.SendListInit(arrHeader);

            // Request mode ignores the filter arguments, so they are passed empty.
            return LoadSendList_GalroviaMssql2(true, "", "", "", "", "");
        }
        /// <summary>
        /// DB에서 영상바이너리, 파일
        /// <param name="bRequestFilm">의뢰서 확인 여부(false 이면 참조)</param>
        /// </summary>
        /// <returns></returns>
        private CResult LoadSendList_GalroviaMssql2(bool bRequestFilm, string sRequestPatientID, string sRequestModality, string sRequestBodyPart
            , string sRequestStudyDate, string sRequestPacsKeyCode)
        {
            // In request mode, lists the pending request studies. In reference mode, lists the
            // given patient's history and keeps only earlier studies with the same modality and
            // body part that are not the request study and were not sent before. For every kept
            // study, it copies image files to a folder and queues it. The request pass calls this
            // method again in reference mode for each study it queues, so reference studies are
            // added right after their request study. Problems are merged into the returned result
            // rather than thrown.
            CResult cResult = new CResult();
            DataTable dtStudy = new DataTable();
            string connectionString = Properties.Settings.Default.DB_ConnectionString;
            // One connection serves the study, series and image commands of this call; the nested
            // reference call opens its own.
            SqlConnection conn = new SqlConnection(connectionString);
            try
            {
                conn.Open();
                if (conn.State == ConnectionState.Open)
                {
                    SqlCommand cmd = new SqlCommand();
                    try
                    {
                        cmd.Connection = conn;
                        // The setting is used as a prefix on every stored procedure name below.
                        string DBF = Properties.Settings.Default.OracleDbName;
                        if (bRequestFilm) //의뢰영상(Main Task)
                        {
                            cmd.CommandText = DBF + ".spInterFace_GetStudy";
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.Add(new SqlParameter("@RemoteTarget", SqlDbType.VarChar, 50));
                            // The procedure receives the fixed target code "X" as its only
                            // parameter.
                            cmd.Parameters["@RemoteTarget"].Value = "X";//Request
                        }
                        else //참조영상
                        {
                            cmd.CommandText = DBF + ".spInterFace_GetUserHistory";
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.Add(new SqlParameter("@P_PATIENTID", SqlDbType.VarChar, 50));
                            // Reference mode lists the history of the patient taken from the
                            // request study.
                            cmd.Parameters["@P_PATIENTID"].Value = sRequestPatientID;
                        }
                        SqlDataAdapter da = new SqlDataAdapter(cmd);
                        try
                        {
                            SendListMsg(0, "");
                            // All study rows are loaded before any filtering or copying starts.
                            da.Fill(dtStudy);
                            //-----참조영상가져올때는 EnvMod(Modality : CT가 의뢰영상과 같은지 확인하고 Body Part(CHEST)가 같은지 확인)
                            if (!bRequestFilm)
                            {
                                //2017.3.29 이미 전송된건은 다시 보내지 지 않는다.
                                List<string> lstSentSUIDs = new List<string>();
                                // UIDs already sent for this patient. If the lookup fails the
                                // error is shown and the list stays empty, so no study is excluded
                                // on that ground.
                                CResult cDT = JobAssist.RadnetGetSentUID(sRequestPatientID);
                                if (cDT.IsSucceed)
                                {
                                    if (cDT.DataStyle == CResult.enDataStyle.StringList)
                                    {
                                        lstSentSUIDs = cDT.Data as List<string>;

                                    }
                                }
                                else
                                {
                                    JobAssist.ShowResult(cDT);
                                }
                                // Indexes of rows to keep; every other row is removed after the
                                // scan.
                                List<int> indiceRows = new List<int>();
                                // Cut-off is one hour before the request study. For example, a
                                // request at 2017-10-24 10:30:00 gives 20171024093000, and only
                                // studies at or before that time pass.
                                long lStudyDate = long.Parse(DateTime.Parse(sRequestStudyDate).AddHours(-1) //----------------------------Study Data에서 -1시간 이전만 보낸다.( 201710.24 )
                                                        .ToString("yyyyMMddHHmmss"));
                                for (int i = 0; i < dtStudy.Rows.Count; i++)
                                {
                                    string sPacsKeyCode = dtStudy.Rows[i]["PACSKEYCODE"] == null ? "0" : dtStudy.Rows[i]["PACSKEYCODE"].ToString();
                                    string sModalityCode = dtStudy.Rows[i]["MODALITYCODE"] == null ? "" : dtStudy.Rows[i]["MODALITYCODE"].ToString().ToUpper();
                                    string sBodyPartName = dtStudy.Rows[i]["BODYPARTNAME"] == null ? "" : dtStudy.Rows[i]["BODYPARTNAME"].ToString().ToUpper();
                                    string sStudyDateTime = dtStudy.Rows[i]["STUDYDATETIME"] == null ? "" : dtStudy.Rows[i]["STUDYDATETIME"].ToString().ToUpper();
                                    string sStudyInstanceUID = dtStudy.Rows[i]["STUDYINSTANCEUID"] == null ? "" : dtStudy.Rows[i]["STUDYINSTANCEUID"].ToString().ToUpper();
                                    // Excludes the request study itself by PACS key.
                                    if (sPacsKeyCode != sRequestPacsKeyCode) //Same Study(Request) O-------
                                    {
                                        // Both sides are uppercase, since the request pass
                                        // uppercases modality and body part before passing them
                                        // in.
                                        if (sModalityCode == sRequestModality && sBodyPartName == sRequestBodyPart)
                                        {
                                            DateTime dtStudyDataTime = DateTime.Parse(sStudyDateTime);
                                            long lStudyTime = long.Parse(dtStudyDataTime.ToString("yyyyMMddHHmmss"));
                                            if (lStudyTime <= lStudyDate) //----------------------------in
                                            {
                                                // The uppercased UID is looked up in the sent list;
                                                // a match is reported and the study left out.
                                                if (!lstSentSUIDs.Contains(sStudyInstanceUID))
                                                {
                                                    indiceRows.Add(i);
                                                }
                                                else
                                                {
                                                    JobAssist.ShowResult("StudyUID 비교:", "전송된자료: [ strStudyInfoId2 , " + sRequestPatientID + "] " + sStudyInstanceUID, false);
                                                }
                                            }
                                        }
                                    }
                                }
                                // Removal runs from the last row back so the stored indexes of
                                // rows not yet visited stay valid; removing forward would shift
                                // them.
                                for (int i = dtStudy.Rows.Count - 1; i >= 0; i--)
                                {
                                    if (!indiceRows.Contains(i))
                                    {
                                        dtStudy.Rows.RemoveAt(i);
                                        dtStudy.AcceptChanges();
                                    }
                                }
                            }
                            // Shared by both modes: each remaining study is copied and queued in
                            // table order.
                            for (int i = 0; i < dtStudy.Rows.Count; i++) //같은 Request(Study의 Imange)
                            {
                                string sUrgentType = dtStudy.Rows[i]["URGENTTYPE"] == null ? "1" : dtStudy.Rows[i]["URGENTTYPE"].ToString().ToUpper();
                                string sPacsKeyCode = dtStudy.Rows[i]["PACSKEYCODE"] == null ? "0" : dtStudy.Rows[i]["PACSKEYCODE"].ToString();
                                string sModalityCode = dtStudy.Rows[i]["MODALITYCODE"] == null ? "" : dtStudy.Rows[i]["MODALITYCODE"].ToString().ToUpper();
                                string sBodyPartName = dtStudy.Rows[i]["BODYPARTNAME"] == null ? "" : dtStudy.Rows[i]["BODYPARTNAME"].ToString().ToUpper();
                                string sPatientID = dtStudy.Rows[i]["PATIENTID"].ToString();
                                string sPatientName = dtStudy.Rows[i]["PATIENTNAME"] == null ? "" : dtStudy.Rows[i]["PATIENTNAME"].ToString();
                                string sPatientBirthDay = dtStudy.Rows[i]["PATIENTBIRTHDAY"] == null ? "" : dtStudy.Rows[i]["PATIENTBIRTHDAY"].ToString();
                                string sPatientSex = dtStudy.Rows[i]["PATIENTSEXTYPE"] == null ? "" : dtStudy.Rows[i]["PATIENTSEXTYPE"].ToString();
                                string sPatientAge = dtStudy.Rows[i]["PATIENTAGE"] == null ? "" : dtStudy.Rows[i]["PATIENTAGE"].ToString();
                                string sStudyDateTime = dtStudy.Rows[i]["STUDYDATETIME"] == null ? "" : dtStudy.Rows[i]["STUDYDATETIME"].ToString().ToUpper();
                                string sStudyDescription = dtStudy.Rows[i]["STUDYTYPENAME"] == null ? "" : dtStudy.Rows[i]["STUDYTYPENAME"].ToString().Trim();
                                // Parsed with the current culture; a value that does not parse
                                // throws to the outer catch, which ends the loop over all
                                // remaining studies.
                                DateTime dtStudyDataTime = DateTime.Parse(sStudyDateTime);
                                string sStudyDate = dtStudyDataTime.ToString("yyyyMMdd");
                                string sStudyTime = dtStudyDataTime.ToString("HHmmss");
                                //임상정보..
                                string sClinicalInfo = GetClinicalInfo(dtStudy.Rows[i]["PHYSICIANCOMMENT"] == null ? "" : dtStudy.Rows[i]["PHYSICIANCOMMENT"].ToString().ToUpper(), sPacsKeyCode);
                                // Collects problems for this one study; the study is queued only
                                // if this stays successful.
                                CResult cResult2 = new CResult(true);
                                // Number of files copied for this study, shown in progress
                                // messages.
                                int nCopys = 0;
                                SendListMsg(0, string.Format("[2] Study : {0}/{1}", i + 1, dtStudy.Rows.Count, bRequestFilm ? "의뢰" : "참조"));

                                cResult.AddInformation("LoadSendList_GalroviaMssql2_SendInfo", "PAID : " + sPatientID + " SID : " + sPacsKeyCode);

                                //폴더 생성
                                string folder = string.Format("{0}\\{1}", Properties.Settings.Default.StudyFolder, sPacsKeyCode);
                                // Set once at least one image file is copied; a study with no
                                // copied file is not queued.
                                bool bCreateOK = false;
                                // The folder is emptied by deleting it recursively, so files left
                                // from an earlier run are not sent with this study.
                                if (Directory.Exists(folder))
                                {
                                    Directory.Delete(folder, true);
                                }
                                // Lets the window process pending messages during this
                                // long-running work.
                                Application.DoEvents();

                                if (!Directory.Exists(folder))
                                {
                                    Directory.CreateDirectory(folder);
                                }

                                //폴더에 info.txt 생성
                                if (Directory.Exists(folder))
                                {
                                    // Eleven placeholders filled below, one key=value per line;
                                    // HospitalUID receives the PACS key.
                                    string sTxt = "PatientID={0}\r\nPatientName={1}\r\nPatientBirthDate={2}\r\nPatientSex={3}\r\nPatientAge={4}\r\nStudyDescription={5}\r\nStudyDate={6}\r\nStudyTime={7}\r\nBodyPart={8}\r\nModality={9}\r\nHospitalUID={10}";
                                    // Database codes "1" and "2" become M and F; any other value,
                                    // including empty, becomes O.
                                    if (sPatientSex == "1")
                                    {
                                        sPatientSex = "M";//Male
                                    }
                                    else if (sPatientSex == "2")
                                    {
                                        sPatientSex = "F";//Female
                                    }
                                    else
                                    {
                                        sPatientSex = "O";//Other
                                    }
                                    sTxt = string.Format(sTxt, sPatientID, sPatientName, sPatientBirthDay, sPatientSex, sPatientAge, sStudyDescription, sStudyDate, sStudyTime, sBodyPartName, sModalityCode, sPacsKeyCode);
                                    // The file is written with the system default ANSI code page,
                                    // which the comment above names as EUC-KR.
                                    string infoFile = string.Format(@"{0}\info.txt", folder);
                                    //Encoding : EUC-KR
                                    File.WriteAllText(infoFile, sTxt, Encoding.Default);
                                }

                                // Series of this study are read over the same open connection.
                                DataTable dtSyries = new DataTable();
                                SqlCommand cmd3 = new SqlCommand();
                                try
                                {
                                    cmd3.Connection = conn;
                                    cmd3.CommandText = DBF + ".spInterFace_GetSeries";
                                    cmd3.CommandType = CommandType.StoredProcedure;
                                    cmd3.Parameters.Add(new SqlParameter("@StudyInfoID", SqlDbType.Int));
                                    // A non-numeric PACS key throws here; it is caught below and
                                    // recorded in `cResult2`, so the study is not queued.
                                    cmd3.Parameters["@StudyInfoID"].Value = int.Parse(sPacsKeyCode);
                                    SqlDataAdapter da3 = new SqlDataAdapter(cmd3);
                                    try
                                    {
                                        da3.Fill(dtSyries);                                        
                                        // Each series lists its images; a failure or a stop ends
                                        // this loop early.
                                        for (int j = 0; j < dtSyries.Rows.Count; j++) //Series
                                        {
                                            SendListMsg(0, string.Format("[{4}] Study:{0}/{1}  Series:{2}/{3}", i + 1, dtStudy.Rows.Count, j + 1, dtSyries.Rows.Count, bRequestFilm ? "의뢰" : "참조"));
                                            string sPacsSeriesCode = dtSyries.Rows[j]["PACSSERIESCODE"].ToString();//Series Id                                       
                                            DataTable dtImages = new DataTable();
                                            SqlCommand cmd5 = new SqlCommand();
                                            try
                                            {
                                                cmd5.Connection = conn;
                                                cmd5.CommandText = DBF + ".spInterFace_GetImage";
                                                cmd5.CommandType = CommandType.StoredProcedure;
                                                cmd5.Parameters.Add(new SqlParameter("@P_SeriesID", SqlDbType.Int));
                                                cmd5.Parameters["@P_SeriesID"].Value = int.Parse(sPacsSeriesCode);
                                                SqlDataAdapter da5 = new SqlDataAdapter(cmd5);
                                                try
                                                {
                                                    // Image rows give a root path, a relative directory
                                                    // and a file name.
                                                    da5.Fill(dtImages);
                                                    
                                                    for (int k = 0; k < dtImages.Rows.Count; k++)
                                                    {
                                                        SendListMsg(0, string.Format("[{7}] Study:{0}/{1}  Series:{2}/{3}  Image:{4}/{5}  Copys:{6}", i + 1, dtStudy.Rows.Count, j + 1, dtSyries.Rows.Count, k + 1, dtImages.Rows.Count, nCopys, bRequestFilm ? "의뢰" : "참조"));
                                                        DataRow dr6 = dtImages.Rows[k];
                                                        string sImageRoot = dr6["FILEROOTPATH"].ToString().Trim();
                                                        string sImageDir = dr6["FILEPATH"].ToString().Trim();
                                                        string sImageName = dr6["FILENAME"].ToString().Trim();
                                                        // Trailing backslashes are added when missing so the
                                                        // parts join correctly. For example, root "D:\Img",
                                                        // dir "S1" and name "1.dcm" give "D:\Img\S1\1.dcm".
                                                        if (!sImageRoot.EndsWith("\\"))
                                                        {
                                                            sImageRoot += "\\";
                                                        }
                                                        if (!sImageDir.EndsWith("\\"))
                                                        {
                                                            sImageDir += "\\";
                                                        }
                                                        string SourceFile = string.Format("{0}{1}{2}", sImageRoot, sImageDir, sImageName);
                                                        cResult.AddInformation("이미지경로 : ", SourceFile);
                                                        
                                                        var networkPath = new FileInfo(SourceFile);
                                                        bool bFileExist = networkPath.Exists;
                                                        // When the file is not visible, the network folder
                                                        // is opened with the configured ID and password and
                                                        // the check is repeated.
                                                        if (!bFileExist)
                                                        {
                                                            CResult cResult3 = OpenNetworkFolder(networkPath.Directory.FullName, Properties.Settings.Default.NetworkPWD, Properties.Settings.Default.NetworkID, networkPath.Directory.FullName.Length);
                                                            if (cResult3.IsSucceed)
                                                            {
                                                                // `FileInfo` caches its state, so `Refresh` is
                                                                // needed before `Exists` can see the newly reachable
                                                                // file.
                                                                networkPath.Refresh();
                                                                bFileExist = networkPath.Exists;
                                                            }
                                                            else
                                                            {
                                                                // A failed connection is recorded in `cResult2`,
                                                                // which stops the image and series loops and keeps
                                                                // the study from being queued.
                                                                cResult2.AddResult(cResult3);
                                                            }
                                                            cResult3.Dispose();
                                                        }
                                                        if (bFileExist)
                                                        {
                                                            bCreateOK = true;

                                                            //Folder 한번씩 만들어 주어야 함.
                                                            if (!Directory.Exists(folder))
                                                            {
                                                                Directory.CreateDirectory(folder);
                                                            }
                                                            string destFile = string.Format("{0}\\{1}", folder, networkPath.Name);
                                                            // Any earlier copy of the same file name is removed
                                                            // first and noted in the result.
                                                            if (File.Exists(destFile))
                                                            {
                                                                File.Delete(destFile);
                                                                cResult.AddInformation("폴더생성 : ", destFile+"/ SID : /" + networkPath.Name);
                                                            }

                                                            int iCount = 0;
                                                            // The copy is repeated until the destination exists
                                                            // with a non-zero length, or the source is empty
                                                            // itself. A warning is shown from
                                                            // the second retry onward.
                                                            while (true)
                                                            {
                                                                networkPath.CopyTo(destFile, true);

                                                                FileInfo copypath = new FileInfo(destFile);

                                                                if (copypath.Exists && (copypath.Length > 0 || networkPath.Length == 0))
                                                                {
                                                                    break;
                                                                }
                                                                iCount++;
                                                                if (iCount > 1)
                                                                {
                                                                    JobAssist.ShowResult("중복복사:" + iCount + " " + destFile, "", false);
                                                                }
                                                            }
                                                            // Counted after the copy loop accepts the
                                                            // destination file.
                                                            nCopys++;
                                                            SendListMsg(0, string.Format("[{7}] Study:{0}/{1}  Series:{2}/{3}  Image:{4}/{5}  Copys:{6}", i + 1, dtStudy.Rows.Count, j + 1, dtSyries.Rows.Count, k + 1, dtImages.Rows.Count, nCopys, bRequestFilm ? "의뢰" : "참조"));
                                                            // Unchecking `cbRun` stops the image loop, but this
                                                            // study can still be queued with the files copied so
                                                            // far.
                                                            if (!cbRun.Checked)
                                                                break;
                                                        }
                                                        else
                                                        {
                                                            // A missing file adds a warning and the loop
                                                            // continues with the next image.
                                                            cResult2.AddWarning("파일이 존재하지 않습니다.", SourceFile);
                                                        }
                                                        // A stop request or a recorded failure ends the
                                                        // image loop.
                                                        if (!cbRun.Checked || cResult2.IsFailed)
                                                        {
                                                            break;
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    // Errors while reading images go into `cResult2`, so
                                                    // the study is not queued.
                                                    cResult2.AddError("오류발생[LoadSendList_GalroviaMssql..]", ex.Message);
                                                }
                                                finally
                                                {
                                                    da5.Dispose();
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                cResult2.AddError("오류발생[LoadSendList_GalroviaMssql]", ex.Message);
                                            }
                                            finally
                                            {
                                                // Command and image table are released after each
                                                // series.
                                                cmd5.Dispose();
                                                cmd5 = null;
                                                dtImages.Dispose();
                                                dtImages = null;
                                            }
                                            // The same stop and failure test ends the series loop.
                                            if (!cbRun.Checked || cResult2.IsFailed)
                                            {
                                                break;
                                            }

                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        cResult2.AddError("오류발생[LoadSendList_GalroviaMssql]", ex.Message);
                                    }
                                    finally
                                    {
                                        da3.Dispose();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    cResult2.AddError("오류발생[LoadSendList_GalroviaMssql]", ex.Message);
                                }
                                finally
                                {
                                    // Series command and table are released after each study.
                                    cmd3.Dispose();
                                    cmd3 = null;
                                    dtSyries.Dispose();
                                    dtSyries = null;
                                }
                                // Queued only when no failure was recorded and at least one file
                                // was copied.
                                if (cResult2.IsSucceed) //정보 추가-------------------------------------------------------------------------------------------------
                                {
                                    if (bCreateOK)
                                    {
                                        if (!bRequestFilm)
                                        {
                                            // Reference studies are always sent with type "S",
                                            // whatever urgency the database gives them.
                                            sUrgentType = "S"; //의뢰서 참조 자료는 영상의학과에서 응급환자 인지를 못하학 Normal로 보낸다. RIS의 의뢰서가 응급으로 올경우 Emergency로 전송(201703.21)
                                        }
                                        bool bAdd = true;
                                        // A study whose PACS key already appears in the `H2KEY1`
                                        // column is not queued twice, e.g. when it was reached as
                                        // both a request and a reference.
                                        for (int j = 0; j < JobAssist.SendList.Rows.Count; j++)
                                        {
                                            if (sPacsKeyCode == JobAssist.SendList.Rows[j]["H2KEY1"].ToString())
                                            {
                                                bAdd = false;
                                                break;
                                            }
                                        }
                                        if (bAdd)
                                        {
                                            // Codes 1 and 2 become N and E; any other value,
                                            // including "S" from the line above, is sent
                                            // unchanged.
                                            if (sUrgentType == "1")
                                                sUrgentType = "N"; //Normal
                                            else if (sUrgentType == "2")
                                                sUrgentType = "E"; //Emergency
                                            NameValueCollection sendData = new NameValueCollection();
                                            sendData.Add("H2KEY1", sPacsKeyCode);
                                            sendData.Add("H2KEY2", sPatientID);
                                            sendData.Add("H2KEY3", sUrgentType);
                                            sendData.Add("H2PATH", folder);
                                            // Carries the clinical text built from the physician
                                            // comment.
                                            sendData.Add("H2DIAG", sClinicalInfo); //Add Clinical Info Data
                                            sendData.Add("H2PTIO", "O"); //Outbound
                                            sendData.Add("H2PTNE", sUrgentType);
                                            JobAssist.SendListAdd(sendData);
                                        }
                                        if (bRequestFilm) //의뢰영상인 경우 returnPACS 참조영상 가져감
                                        {
                                            // Only the request pass recurses, so nesting is one
                                            // level deep; the reference pass queues rows itself
                                            // and merges its result into this one.
                                            cResult.AddResult(LoadSendList_GalroviaMssql2(false, sPatientID, sModalityCode, sBodyPartName, sStudyDateTime, sPacsKeyCode));
                                        }
                                    }
                                }
                                else
                                {
                                    // The study's problems are merged so the caller sees why it
                                    // was not queued.
                                    cResult.AddResult(cResult2);
                                }
                                cResult2.Dispose();
                                // Unchecking `cbRun` ends the loop over studies after the current
                                // one.
                                if (!cbRun.Checked)
                                {
                                    break;
                                }
                            }//for Study
                        }
                        catch (Exception ex)
                        {
                            // Exceptions outside the per-series handlers land here and end the
                            // processing of all remaining studies.
                            cResult.AddError("오류발생[LoadSendList_GalroviaMssql]", ex.Message);
                        }
                        finally
                        {
                            da.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        cResult.AddError("오류발생[LoadSendList_GalroviaMssql]", ex.Message);
                    }
                    finally
                    {
                        cmd.Dispose();
                        cmd = null;
                        dtStudy.Dispose();
                        dtStudy = null;
                    }

                }
            }
            catch (Exception ex)
            {
                cResult.AddError("오류발생[LoadSendList_GalroviaMssql]", ex.Message);
            }
            finally
            {
                // The connection is closed whatever happened above.
                conn.Close();
                conn = null;
            }
            return cResult;
        }
        #endregion
        #region Old
        /// <summary>
        /// Performs the same send-list initialization as `LoadSendList_TechheimMssql`, then
        /// delegates to `LoadSendList_GalroviaMssqlOld2` with the same request-mode arguments.
        /// </summary>
        private CResult LoadSendList_TechheimMssqlOld()
        {
            string[] arrHeader = Properties.Settings.Default.Test_SendListField.Split(',');
            JobAssist.SendList = JobAssist.SendListInit(arrHeader);

            return LoadSendList_GalroviaMssqlOld2(true, "", "", "", "", "");

        }
        #endregion
        #endregion
    }
}
