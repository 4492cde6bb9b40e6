/*
 * Gathers studies from an Oracle database, stages their image files in local study folders and
 * queues them on the shared JobAssist send list. LoadSendList_GalroviaOracle2 works in two modes.
 * In the request mode it reads pending studies through stored procedures, filters them and copies
 * each one series by series. After each request study that copied images, it calls itself in
 * history mode to stage the same patient's earlier studies of the same modality and body part.
 * LoadSendListFromOracle instead reads orders with a configured SQL query, retrieves each study
 * over DICOM and hands it to LoadSendListFromOracle2, which runs up to three search passes through
 * LoadSendListFromOracle3. The first method stops when cbRun is unchecked, the second when
 * IsRunning is false, and both read their limits and paths from the application settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Windows.Forms;
using Dicom;
using DicomSharp;
using Newtonsoft.Json;
using Npgsql;
using Oracle.ManagedDataAccess.Client;
using RemoteClass;


namespace SydeVo
{
    public partial class ucInterwork : UserControl
    {
        /// <summary>
        /// With bRequestFilm true, reads the pending studies, keeps at most SendListMaxLines of
        /// them and stages each one. With false, reads sRequestPatientID's study history and keeps
        /// only earlier, unsent studies that match sRequestModality and sRequestBodyPart, leaving
        /// out sRequestPacsKeyCode. Errors raised after the connection is created are caught and
        /// gathered in the returned CResult instead of being thrown, so callers must check its
        /// state.
        /// </summary>
        CResult LoadSendList_GalroviaOracle2(bool bRequestFilm, string sRequestPatientID, string sRequestModality, string sRequestBodyPart, string sRequestStudyDate, string sRequestPacsKeyCode)
        {
            // Collects information, warnings and errors from every study, including results merged
            // in from the nested history pass, and is the only value returned.
            CResult rst = new CResult();
            DataTable dt = new DataTable();
            string sDBConn = Properties.Settings.Default.DB_ConnectionString;
            // This single connection is shared by the study, series, image and status commands
            // below. It is closed in the outer finally, even after an error.
            OracleConnection conn = new OracleConnection(sDBConn);

            try
            {
                conn.Open();
                if (conn.State == ConnectionState.Open)
                {
                    OracleCommand cmd = new OracleCommand();

                    try
                    {
                        cmd.Connection = conn;
                        string sDbName = Properties.Settings.Default.OracleDbName;//Oracle 사용자

                        #region Making Parameter

                        // Only the procedure and its first input differ between the modes. Both
                        // return rows through the P_CURSOR_STUDY ref cursor, so the same column
                        // names are read below either way.
                        if (bRequestFilm)
                        {
                            cmd.CommandText = sDbName + ".spInterFace_GetStudy";
                            cmd.CommandType = CommandType.StoredProcedure;
                            // The request pass sends the literal "X" as P_RemoteTarget; the filter
                            // step below writes the same literal as a study's remote status.
                            cmd.Parameters.Add(new OracleParameter("P_RemoteTarget", OracleDbType.Varchar2, "X", ParameterDirection.Input));
                            cmd.Parameters.Add(new OracleParameter("P_CURSOR_STUDY", OracleDbType.RefCursor, ParameterDirection.Output));
                        }
                        else
                        {
                            cmd.CommandText = sDbName + ".spInterFace_GetUserHistory";
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.Add(new OracleParameter("P_PATIENTID", OracleDbType.Varchar2, sRequestPatientID, ParameterDirection.Input));
                            cmd.Parameters.Add(new OracleParameter("P_CURSOR_STUDY", OracleDbType.RefCursor, ParameterDirection.Output));
                        }

                        #endregion
                        OracleDataAdapter adapter = new OracleDataAdapter(cmd);

                        try
                        {
                            SendListMsg(0, "");

                            // Fill reads the ref cursor returned by the procedure into dt, one row
                            // per study.
                            adapter.Fill(dt);
                            // A setting of 0 means no limit was configured, so 10 is used instead.
                            int iLoad = Properties.Settings.Default.SendListMaxLines;
                            if (iLoad == 0)
                            {
                                iLoad = 10;
                            }
                            // SendListLoadCount records the full row count only when the list is
                            // cut, and 0 otherwise. For example, 25 rows with a limit of 10 store
                            // 25, while 8 rows store 0. History passes leave it untouched.
                            if (bRequestFilm)
                            {
                                if (dt.Rows.Count > iLoad)
                                {
                                    SendListLoadCount = dt.Rows.Count;
                                }
                                else
                                {
                                    SendListLoadCount = 0;
                                }
                            }

                            if (bRequestFilm)
                            {
                                if (dt != null)
                                {
                                    if (dt.Rows.Count > iLoad)
                                    {
                                        // Rows are removed from the end so the first iLoad rows
                                        // stay in their returned order. With 25 rows and a limit
                                        // of 10, indexes 24 down to 10 go and 10 remain;
                                        // AcceptChanges then commits the removals once.
                                        for (int m = dt.Rows.Count - 1; m >= iLoad; m--)
                                        {
                                            dt.Rows.RemoveAt(m);
                                        }
                                        dt.AcceptChanges();
                                    }
                                }                                
                            }

                            // Declared outside the row loop, so once the nighttime check sets it
                            // to "E" it stays "E" for every later row of this call. It is sent as
                            // H2PTNE when a study is queued.
                            string strStudyStates = "N";

                            if (!bRequestFilm)
                            {
                                List<string> sentSUIDs = new List<string>();
                                // Study UIDs already sent for the patient. If the lookup fails,
                                // its result is shown and the list stays empty, so no row is left
                                // out as already sent.
                                CResult rr = JobAssist.RadnetGetSentUID(sRequestPatientID);

                                if (rr.IsSucceed)
                                {
                                    if (rr.DataStyle == CResult.enDataStyle.ListString)
                                    {
                                        sentSUIDs = rr.Data as List<string>;
                                    }
                                }
                                else
                                {
                                    JobAssist.ShowResult(rr);
                                }

                                List<int> keepRows = new List<int>();
                                // The request study's time minus one hour, as a yyyyMMddHHmmss
                                // number. A request at 10:30 gives a cutoff of 09:30 that day, and
                                // only history studies at or before it are kept.
                                long lStudyDt = long.Parse(DateTime.Parse(sRequestStudyDate).AddHours(-1).ToString("yyyyMMddHHmmss"));
                                int iCount = 0;
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    // The PACS key identifies the study. It is compared with
                                    // sRequestPacsKeyCode so the request study itself never shows
                                    // up in its own history.
                                    string key1 = dt.Rows[i]["PACSKEYCODE"] == null ? "0" : dt.Rows[i]["PACSKEYCODE"].ToString();

                                    string modality = dt.Rows[i]["MODALITYCODE"] == null ? "" : dt.Rows[i]["MODALITYCODE"].ToString().ToUpper();
                                    string bodyPart = dt.Rows[i]["BODYPARTNAME"] == null ? "" : dt.Rows[i]["BODYPARTNAME"].ToString().ToUpper();
                                    string strStudyDt = dt.Rows[i]["STUDYDATETIME"] == null ? "" : dt.Rows[i]["STUDYDATETIME"].ToString().ToUpper();
                                    string studyUID = dt.Rows[i]["STUDYINSTANCEUID"] == null ? "" : dt.Rows[i]["STUDYINSTANCEUID"].ToString().ToUpper();

                                    //과거 필름발송시 변경전송을 방지하기 발송된 데이터를 제거
                                    //참조에 대해서만 적용하여 교차로 검사를 받는 경우 누락이 되지 않도록.

                                    if (key1 != sRequestPacsKeyCode)
                                    {
                                        // Modality and body part are upper-cased above, and the
                                        // request pass hands in values it upper-cased the same
                                        // way, so the comparison is exact.
                                        if (modality == sRequestModality && bodyPart == sRequestBodyPart && strStudyDt != "") // a row with no study date is skipped
                                        {
                                            DateTime stdyDt = DateTime.Parse(strStudyDt);
                                            // Formatting to yyyyMMddHHmmss and parsing as long
                                            // gives numbers whose order is chronological. A study
                                            // at 09:15 (…091500) passes a 09:30 cutoff (…093000),
                                            // and one at 09:45 does not.
                                            long analyDt = long.Parse(stdyDt.ToString("yyyyMMddHHmmss"));

                                            if (analyDt <= lStudyDt)
                                            {
                                                // AutoOldNo values of 100 or more mean no cap.
                                                // Smaller values end the scan at the first match
                                                // after that many studies are kept: with 3, the
                                                // fourth match breaks the loop, and 0 keeps none.
                                                // Rows are scanned in the order the procedure
                                                // returned them, and already-sent studies do not
                                                // count toward the cap.
                                                if (Properties.Settings.Default.AutoOldNo < 100)
                                                {
                                                    if (iCount >= Properties.Settings.Default.AutoOldNo)
                                                    {
                                                        break;
                                                    }
                                                }

                                                // A study whose UID is already in the sent list is
                                                // reported and dropped, so it is not queued again.
                                                if (!sentSUIDs.Contains(studyUID))
                                                {
                                                    keepRows.Add(i);
                                                    iCount += 1;
                                                }
                                                else
                                                {
                                                    JobAssist.ShowResult("StudyUID 비교:", "전송된자료: [ strStudyInfoId2 , " + sRequestPatientID + "] " + studyUID, false);
                                                }
                                            }
                                        }
                                    }

                                }
                                
                                // The list keepRows holds the row indexes to keep;
                                // every other row is removed here. Walking from the last index
                                // down keeps the lower indexes valid while rows are removed. If no
                                // row matched, the table ends up empty and no history study is
                                // queued.
                                for (int i = dt.Rows.Count - 1; i >= 0; i--)
                                {
                                    if (!keepRows.Contains(i))
                                    {
                                        dt.Rows.RemoveAt(i);
                                        dt.AcceptChanges();
                                    }
                                }
                            }

                            #region Receiving Each Record

                            // Each remaining row is one study. A row can be skipped by the
                            // nighttime, wait-time or filter rules before anything is written to
                            // disk; otherwise it gets a fresh folder, copied images and possibly a
                            // send-list entry.
                            for (int n = 0; n < dt.Rows.Count; n++)
                            {
                                #region Getting Header Information
                                
                                // The nighttime and filter rules below treat rows with an empty
                                // remote status differently from the others.
                                string strRemoteStatus = dt.Rows[n]["REMOTESTATUS"] == null ? "" : dt.Rows[n]["REMOTESTATUS"].ToString().ToUpper();
                                string key1 = dt.Rows[n]["PACSKEYCODE"] == null ? "0" : dt.Rows[n]["PACSKEYCODE"].ToString();

                                string modality = dt.Rows[n]["MODALITYCODE"] == null ? "" : dt.Rows[n]["MODALITYCODE"].ToString().ToUpper();
                                string bodyPart = dt.Rows[n]["BODYPARTNAME"] == null ? "" : dt.Rows[n]["BODYPARTNAME"].ToString().ToUpper();
                                string strStudyDt = dt.Rows[n]["STUDYDATETIME"] == null ? "" : dt.Rows[n]["STUDYDATETIME"].ToString().ToUpper();

                                string sStdVal = dt.Rows[n]["STUDYTYPENAME"] == null ? "" : dt.Rows[n]["STUDYTYPENAME"].ToString().Trim();
                                // DateTime.Parse throws on an unreadable study time. The exception
                                // reaches the outer handler and ends the whole row loop, not only
                                // this row.
                                DateTime studyDt = DateTime.Parse(strStudyDt);
                                string studyDate = studyDt.ToString("yyyMMdd");
                                string studyTime = studyDt.ToString("HHmmss");

                                // When enabled, the server is asked with the current time and the
                                // JobAssist token whether it is nighttime. On a "true" answer,
                                // rows without a remote status are skipped and the rest are queued
                                // with state "E"; a failed call or any other answer leaves the row
                                // as it is.
                                if (Properties.Settings.Default.UseNighttimeRequest)
                                {
                                    NameValueCollection sec = new NameValueCollection();
                                    DateTime now = DateTime.Now;
                                    string time = now.ToString("yyyyMMddHHmm");
                                    sec.Add("time", time);
                                    sec.Add("token", JobAssist.ServerToken);
                                    CResult rNight = JobAssist.GetServerValue("URL_IS_NIGHTTIME", sec);

                                    if (rNight.IsSucceed)
                                    {
                                        if (rNight.Data.ToString() == "true")
                                        {
                                            if (strRemoteStatus == "")
                                            {
                                                continue;
                                            }
                                            strStudyStates = "E";
                                        }
                                    }
                                }
                                
                                // The upper-cased hospital code is searched as a substring of this
                                // literal list; a match turns on the wait rule below.
                                if ("YGH,DKUH.IYUN,GH,SAM".IndexOf(Properties.Settings.Default.HospitalCode.ToUpper()) > -1)
                                {
                                    // Studies newer than the cutoff are skipped. The cutoff is now
                                    // minus 10 minutes, or minus 70 for CT and MR; for DKUH it is
                                    // minus 20, or minus 240 for CT and MR. For example, a CR
                                    // study taken 5 minutes ago is skipped, while one taken 15
                                    // minutes ago goes on.
                                    int iWaitMinutes = -70;
                                    DateTime handFilmDate = DateTime.Now.AddMinutes(-10);

                                    if (Properties.Settings.Default.HospitalCode.ToUpper() == "DKUH")
                                    {
                                        iWaitMinutes = -240;
                                        handFilmDate = DateTime.Now.AddMinutes(-20);
                                    }

                                    if (modality.Trim() == "CT" || modality.Trim() == "MR")
                                    {
                                        handFilmDate = DateTime.Now.AddMinutes(iWaitMinutes);
                                    }

                                    if(studyDt > handFilmDate)
                                    {
                                        continue;
                                    }
                                }


                                // With IsFilter on, this applies to rows with an empty remote
                                // status whose body part contains SPINE on CR or DX, or contains
                                // PELVIS on any modality. Such rows get remote status "X" through
                                // spInterFace_SetRemoteStatus and are not staged. Errors from that
                                // update are recorded, and the row is skipped either way.
                                if (Properties.Settings.Default.IsFilter)
                                {      
                                    if (strRemoteStatus == "")
                                    {
                                        //검사 제한.
                                        if ((bodyPart.IndexOf("SPINE") > -1 && (modality == "CR" || modality == "DX")) || bodyPart.IndexOf("PELVIS") > -1)
                                        {
                                            OracleCommand cmds = new OracleCommand();

                                            try
                                            {
                                                cmds.Connection = conn;
                                                cmds.CommandText = sDbName + ".spInterFace_SetRemoteStatus";
                                                cmds.CommandType = CommandType.StoredProcedure;
                                                // key1 must be numeric here. A non-numeric key
                                                // throws inside this try, is recorded in rst, and
                                                // the row is still skipped.
                                                cmds.Parameters.Add(new OracleParameter("P_StudyInfoID", OracleDbType.Int32, int.Parse(key1), ParameterDirection.Input));
                                                cmds.Parameters.Add(new OracleParameter("P_RemoteStatus", OracleDbType.Varchar2, "X", ParameterDirection.Input));
                                                cmds.ExecuteNonQuery();
                                            }
                                            catch (Exception ex)
                                            {
                                                rst.AddError("오류발생[LoadSendList_TechheimOracle]", ex.Message);
                                            }
                                            finally
                                            {
                                                cmds.Dispose();
                                            }
                                            continue;
                                        }
                                    }
                                }

                                // Starts successful and gathers the errors and warnings of this
                                // study's series and image loops. Below, it decides whether the
                                // study is queued or its messages are passed up into rst.
                                CResult r = new CResult(true);
                                

                                int iCopys = 0;
                                SendListMsg(0, string.Format("[2] Study : {0}/{1}", n + 1, dt.Rows.Count, bRequestFilm ? "Request" : "Reference"));

                                #endregion

                                #region Studies

                                string sPatID = dt.Rows[n]["PATIENTID"].ToString();
                                string sPatNm = dt.Rows[n]["PATIENTNAME"] == null ? "" : dt.Rows[n]["PATIENTNAME"].ToString();
                                string sPatBr = dt.Rows[n]["PATIENTBIRTHDAY"] == null ? "" : dt.Rows[n]["PATIENTBIRTHDAY"].ToString();
                                string sPatSx = dt.Rows[n]["PATIENTSEXTYPE"] == null ? "" : dt.Rows[n]["PATIENTSEXTYPE"].ToString();
                                string sPatAg = dt.Rows[n]["PATIENTAGE"] == null ? "" : dt.Rows[n]["PATIENTAGE"].ToString();
                                // The upper-cased physician comment goes through GetClinicalInfo
                                // with the study key, and the result is queued as H2DIAG.
                                string strStudyInfo = GetClinicalInfo(dt.Rows[n]["PHYSICIANCOMMENT"] == null ? "" : dt.Rows[n]["PHYSICIANCOMMENT"].ToString().ToUpper(), key1);


                                // Every study is staged under StudyFolder, in a folder named after
                                // its PACS key.
                                string studyPath = string.Format(@"{0}\{1}", Properties.Settings.Default.StudyFolder, key1);

                                bool bOK = false;
                                rst.AddInformation("LoadsendList 의뢰요청 수신", string.Format("STS = {0}, SID = {1}, PID = {2}", strRemoteStatus, key1, sPatID));

                                // An existing folder is deleted with its contents and made again,
                                // so only images copied in this run end up in it.
                                // Application.DoEvents between the steps lets the form process
                                // pending messages.
                                if (Directory.Exists(studyPath))
                                {
                                    Directory.Delete(studyPath, true);
                                }

                                Application.DoEvents();

                                if (!Directory.Exists(studyPath))
                                {
                                    Directory.CreateDirectory(studyPath);
                                }
                                if (Directory.Exists(studyPath))
                                {
                                    // info.txt holds one key=value line per field, separated by
                                    // CRLF, with the PACS key written as HospitalUID.
                                    string strInfo = "PatientID={0}\r\nPatientName={1}\r\nPatientBirthDate={2}\r\nPatientSex={3}\r\nPatientAge={4}\r\nStudyDescription={5}\r\nStudyDate={6}\r\nStudyTime={7}\r\nBodyPart={8}\r\nModality={9}\r\nHospitalUID={10}";

                                    // Sex code 1 becomes M, 2 becomes F, and any other value,
                                    // including empty, becomes O.
                                    if (sPatSx == "1")
                                        sPatSx = "M";
                                    else if (sPatSx == "2")
                                        sPatSx = "F";
                                    else
                                        sPatSx = "O";

                                    strInfo = string.Format(strInfo, sPatID, sPatNm, sPatBr, sPatSx, sPatAg, sStdVal, studyDate, studyTime, bodyPart, modality, key1);
                                    string sReset = string.Format(@"{0}\info.txt", studyPath);
                                    File.WriteAllText(sReset, strInfo, Encoding.Default);
                                }

                                #endregion

                                #region Image Download

                                // Image lookup runs in two levels on the same connection.
                                // spInterFace_GetSeries lists the study's series by numeric key,
                                // then spInterFace_GetImage lists each series' files, whose root
                                // path, path and name give the file to copy.
                                DataTable dtSerie = new DataTable();
                                OracleCommand cmd2 = new OracleCommand();
                                try
                                {
                                    cmd2.Connection = conn;
                                    cmd2.CommandText = sDbName + ".spInterFace_GetSeries";
                                    cmd2.CommandType = CommandType.StoredProcedure;
                                    cmd2.Parameters.Add(new OracleParameter("P_StudyInfoID", OracleDbType.Int32, int.Parse(key1), ParameterDirection.Input));
                                    cmd2.Parameters.Add(new OracleParameter("P_CURSOR_SERIES", OracleDbType.RefCursor, ParameterDirection.Output));
                                    OracleDataAdapter adapter2 = new OracleDataAdapter(cmd2);

                                    try
                                    {
                                        adapter2.Fill(dtSerie);

                                        // Series are processed in cursor order. An unchecked cbRun
                                        // or a failed r after a series ends the series loop.
                                        for (int i = 0; i < dtSerie.Rows.Count; i++)
                                        {
                                            SendListMsg(0, string.Format("[{4}] Study:{0}/{1}  Series:{2}/{3}", n + 1, dt.Rows.Count, i + 1, dtSerie.Rows.Count, bRequestFilm ? "의뢰" : "참조"));

                                            string sSerCd = dtSerie.Rows[i]["PACSSERIESCODE"].ToString();

                                            DataTable dtImage = new DataTable();
                                            OracleCommand cmd3 = new OracleCommand();
                                            try
                                            {
                                                cmd3.Connection = conn;
                                                cmd3.CommandText = sDbName + ".spInterFace_GetImage";
                                                cmd3.CommandType = CommandType.StoredProcedure;
                                                // PACSSERIESCODE must parse as an int; otherwise the
                                                // exception is recorded in r as an error.
                                                cmd3.Parameters.Add(new OracleParameter("P_SeriesID", OracleDbType.Int32, int.Parse(sSerCd), ParameterDirection.Input));
                                                cmd3.Parameters.Add(new OracleParameter("P_CURSOR_IMAGE", OracleDbType.RefCursor, ParameterDirection.Output));
                                                OracleDataAdapter adapter3 = new OracleDataAdapter(cmd3);

                                                try
                                                {
                                                    adapter3.Fill(dtImage);

                                                    for (int o = 0; o < dtImage.Rows.Count; o++)
                                                    {
                                                        SendListMsg(0, string.Format("[{7}] Study:{0}/{1}  Series:{2}/{3}  Image:{4}/{5}  Copys:{6}", n + 1, dt.Rows.Count, i + 1, dtSerie.Rows.Count, o + 1, dtImage.Rows.Count, iCopys, bRequestFilm ? "의뢰" : "참조"));
                                                        DataRow row = dtImage.Rows[o];

                                                        string strFolder = row["FILEROOTPATH"].ToString().Trim();
                                                        string strPath = row["FILEPATH"].ToString().Trim();
                                                        string strFile = row["FILENAME"].ToString().Trim();

                                                        // Both parts get a trailing backslash so plain
                                                        // concatenation yields a full path. For example,
                                                        // root D:\img, path s1 and file a.dcm give
                                                        // D:\img\s1\a.dcm.
                                                        if (!strFolder.EndsWith(@"\"))
                                                        {
                                                            strFolder = strFolder + @"\";
                                                        }
                                                        if (!strPath.EndsWith(@"\"))
                                                        {
                                                            strPath = strPath + @"\";
                                                        }
                                                        string fpath = string.Format(@"{0}{1}{2}", strFolder, strPath, strFile);
                                                        rst.AddInformation("LoadsendList 파일경로 수신", string.Format("PATH = {0}", fpath));


                                                        FileInfo fi = new FileInfo(fpath);
                                                        bool bFileExists = fi.Exists;


                                                        // When the file is not found, OpenNetworkFolder is
                                                        // called for its directory with the NetworkPWD and
                                                        // NetworkID settings. On success the FileInfo is
                                                        // refreshed and checked again; otherwise that result
                                                        // is merged into r.
                                                        if (!bFileExists)
                                                        {
                                                            rst.AddInformation("LoadsendList 네트워크 파일없음 수신", "");
                                                            FileInfo fi2 = new FileInfo(fpath);
                                                            CResult rr = OpenNetworkFolder(fi2.Directory.FullName, Properties.Settings.Default.NetworkPWD, Properties.Settings.Default.NetworkID, fi2.Directory.FullName.Length);

                                                            if (rr.IsSucceed)
                                                            {
                                                                fi.Refresh();
                                                                bFileExists = fi.Exists;
                                                            }
                                                            else
                                                            {
                                                                r.AddResult(rr);
                                                            }
                                                            rr.Dispose();
                                                        }

                                                        // Every image path is appended to the daily log,
                                                        // whether the file was found or not.
                                                        SetPacsImageLog(key1, fi.FullName);

                                                        if (bFileExists)
                                                        {
                                                            // bOK records that at least one image of the study
                                                            // was found. A study whose files are all missing is
                                                            // not queued.
                                                            bOK = true;

                                                            string sSource = fi.FullName;
                                                            string sTarget = string.Format(@"{0}\{1}", studyPath, fi.Name);

                                                            // The old target is deleted and the copy is repeated
                                                            // until the local file exists and has a nonzero
                                                            // length, or the source is empty itself. Repeats
                                                            // after the second attempt are shown
                                                            // in the result view.
                                                            if (File.Exists(sTarget))
                                                            {
                                                                File.Delete(sTarget);
                                                            }

                                                            int iCnt = 0;
                                                            while (true)
                                                            {                                                                
                                                                fi.CopyTo(sTarget, true);

                                                                FileInfo fi3 = new FileInfo(sTarget);
                                                                if (fi3.Exists && (fi3.Length > 0 || fi.Length == 0))
                                                                {
                                                                    break;
                                                                }
                                                                else
                                                                {
                                                                    rst.AddInformation("LoadsendList 로컬복사 에러 수신", "");
                                                                    iCnt += 1;
                                                                    if (iCnt > 1)
                                                                    {
                                                                        JobAssist.ShowResult("중복복사:" + iCnt + " " + sTarget, "", false);
                                                                    }
                                                                }
                                                            }

                                                            // iCopys counts the files copied for this study and
                                                            // only feeds the progress text.
                                                            iCopys++;
                                                            SendListMsg(0, string.Format("[{7}] Study:{0}/{1}  Series:{2}/{3}  Image:{4}/{5}  Copys:{6}", n + 1, dt.Rows.Count, i + 1, dtSerie.Rows.Count, o + 1, dtImage.Rows.Count, iCopys, bRequestFilm ? "의뢰" : "참조"));
                                                            // Clearing cbRun stops copying right after the
                                                            // current file. The same check at the series and
                                                            // study levels then ends those loops too.
                                                            if (cbRun.Checked == false)
                                                            {
                                                                break;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            r.AddWarning("파일이 존재하지 않습니다.", fpath);
                                                        }

                                                        if (cbRun.Checked == false)
                                                        {
                                                            break;
                                                        }

                                                        // Once r reports failure, for example after a merged
                                                        // OpenNetworkFolder result, the image loop ends.
                                                        if (r.IsFailed)
                                                        {
                                                            break;
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    r.AddError("오류발생[LoadSendList_TechheimOracle]", ex.Message);
                                                }
                                                finally
                                                {
                                                    adapter3.Dispose();
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                r.AddError("오류발생[LoadSendList_TechheimOracle]", ex.Message);
                                            }
                                            finally
                                            {
                                                cmd3.Dispose();
                                                cmd3 = null;
                                                dtImage.Dispose();
                                                dtImage = null;
                                            }

                                            if (cbRun.Checked == false || r.IsFailed)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        r.AddError("오류발생[LoadSendList_TechheimOracle]", ex.Message);
                                    }
                                    finally
                                    {
                                        adapter2.Dispose();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    r.AddError("오류발생[LoadSendList_TechheimOracle]", ex.Message);
                                }
                                finally
                                {
                                    cmd2.Dispose();
                                    cmd2 = null;
                                    dtSerie.Dispose();
                                    dtSerie = null;
                                }

                                // Only a study whose image loops left r successful, and which
                                // found at least one file, can be queued. A failed study passes
                                // its messages up to rst. A study with no found file is dropped,
                                // and its folder and info.txt stay on disk.
                                if (r.IsSucceed)
                                {
                                    if (bOK)
                                    {
                                        if (!bRequestFilm)
                                        {
                                            // History studies are queued with remote status "S";
                                            // request studies keep the status read from the
                                            // database.
                                            strRemoteStatus = "S";
                                        }

                                        // History studies are queued only when AutoOldFilm is on.
                                        // Every study that may be queued is first looked up by key
                                        // in JobAssist.SendList, so one already listed is not
                                        // added twice.
                                        bool bAddSendList = true;
                                        //과거 필름영역을 오토큐로 처리하는 설정이 OFF이면.
                                        if (!Properties.Settings.Default.AutoOldFilm && !bRequestFilm)
                                        {
                                            bAddSendList = false;
                                        }
                                        else
                                        {
                                            for (int m = 0; m < JobAssist.SendList.Rows.Count; m++)
                                            {
                                                if (key1 == JobAssist.SendList.Rows[m]["H2KEY1"].ToString())
                                                {
                                                    bAddSendList = false;
                                                    break;
                                                }
                                            }
                                        }

                                        if (bAddSendList == true)
                                        {
                                            // The entry carries the key, patient ID, remote
                                            // status, staged folder, clinical text, the fixed "O",
                                            // the state from the nighttime rule, the study type
                                            // and the body part.
                                            NameValueCollection sec = new NameValueCollection();
                                            sec.Add("H2KEY1", key1);
                                            sec.Add("H2KEY2", sPatID);
                                            sec.Add("H2KEY3", strRemoteStatus);
                                            sec.Add("H2PATH", studyPath);
                                            sec.Add("H2DIAG", strStudyInfo);
                                            sec.Add("H2PTID", "O");
                                            sec.Add("H2PTNE", strStudyStates);
                                            sec.Add("STDVL", sStdVal);                                           
                                            sec.Add("BDYNM", bodyPart);
                                            JobAssist.SendListAdd(sec);
                                        }
                                        
                                        // After a request study copies images, its earlier studies
                                        // are loaded by a nested call in history mode, whether or
                                        // not it was added to the list, except for hospital code
                                        // DKUH. The nested call opens its own connection, never
                                        // nests further, and its result is merged into rst.
                                        if (bRequestFilm)
                                        {
                                            if(Properties.Settings.Default.HospitalCode.ToUpper()  != "DKUH")
                                            {
                                                // This study's own upper-cased modality and body
                                                // part, its date text and its key are passed on, so
                                                // the history filter compares like with like and
                                                // leaves this study out.
                                                rst.AddResult(LoadSendList_GalroviaOracle2(false, sPatID, modality, bodyPart, strStudyDt, key1));
                                            }                                            
                                        }
                                    }
                                }
                                else
                                {
                                    rst.AddResult(r);
                                }
                                r.Dispose();

                                // The study loop ends once cbRun is unchecked, after the current
                                // study's results have been handled.
                                if (cbRun.Checked == false)
                                {
                                    break;
                                }

                                #endregion
                            }

                            #endregion
                        }
                        catch (Exception ex)
                        {
                            // Errors outside a single study's image loops, such as a failed Fill
                            // or an unparsable date, are added to rst and end the row loop.
                            rst.AddError("오류발생[LoadSendList_TechheimOracle]", ex.Message);
                        }
                        finally
                        {
                            adapter.Dispose();
                            adapter = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        rst.AddError("오류발생[LoadSendList_TechheimOracle]", ex.Message);
                    }
                    finally
                    {
                        // dt is disposed here, so every use of the study rows must stay inside
                        // this try.
                        cmd.Dispose();
                        cmd = null;
                        dt.Dispose();
                        dt = null;
                    }
                }
            }
            catch (Exception ex)
            {
                rst.AddError("오류발생[LoadSendList_TechheimOracle]", ex.Message);
            }
            finally
            {
                // Closing in finally releases the connection whether or not any step failed.
                conn.Close();
                conn = null;
            }

            return rst;
        }

        /// <summary>
        /// Appends one "key : path" line per call to Log\yyyyMM\yyyyMMdd.txt under the application
        /// folder. The month folder is created on first use, so each month gets a new folder and
        /// each day a new file.
        /// </summary>
        void SetPacsImageLog(string sPacsID, string sPath)
        {
            string sLogFolder = Application.StartupPath + @"\Log\" + DateTime.Now.ToString("yyyyMM");
            if (!Directory.Exists(sLogFolder))
            {
                Directory.CreateDirectory(sLogFolder);
            }

            string sPathFile = sLogFolder + @"\" + DateTime.Now.ToString("yyyyMMdd") + ".txt";

            // AppendAllText creates the day file if needed and adds to it otherwise. Errors are
            // not caught here and go to the caller.
            File.AppendAllText(sPathFile, string.Format("{0} : {1}\r\n", sPacsID, sPath), Encoding.Default);
        }

        /// <summary>
        /// Reads orders with the SQL text in SQL_SelSend1. For each order row, it finds the
        /// patient's studies over DICOM, retrieves the study matching the accession number and
        /// passes it to LoadSendListFromOracle2. The loop ends on the first failure in rst or when
        /// IsRunning becomes false.
        /// </summary>
        CResult LoadSendListFromOracle()
        {
            CResult rst = new CResult();

            SendListMsg(JobAssist.SendListCount, "");

            // The DICOM connection's target folder is set to StudyFolder before any find or
            // retrieve in the loop below.
            JobAssist.DicomConn.TargetFolder = Properties.Settings.Default.StudyFolder;
            DataTable dt = new DataTable();
            string sDBConn = Properties.Settings.Default.DB_ConnectionString;
            OracleConnection conn = new OracleConnection(sDBConn);
            try
            {
                conn.Open();
                if (conn.State == ConnectionState.Open)
                {
                    // The whole query comes from settings and runs as plain text. It must return
                    // the CHTNO, ORDDT, ORDNO, ORDCD, STUDT, STUTM, ACCNO, ERCYN, APRID, APRNM,
                    // CMTVL and INOCD columns; otherwise reading a row throws and the loop ends
                    // with the query text in the error.
                    string strQuery = Properties.Settings.Default.SQL_SelSend1;

                    OracleCommand cmd = new OracleCommand();
                    try
                    {
                        cmd.CommandText = strQuery;
                        cmd.Connection = conn;
                        OracleDataAdapter adapter = new OracleDataAdapter(cmd);
                        adapter.Fill(dt);

                        int iMax = 0;

                        for (int n = 0; n < dt.Rows.Count; n++)
                        {
                            if (iMax > 0)
                            {
                                if (n >= iMax)
                                {
                                    break;
                                }
                            }

                            SendListMsg(dt.Rows.Count, "Get Image");


                            string CHTNO = dt.Rows[n]["CHTNO"] == null ? "" : dt.Rows[n]["CHTNO"].ToString().ToUpper();
                            string ORDDT = dt.Rows[n]["ORDDT"] == null ? "" : dt.Rows[n]["ORDDT"].ToString().ToUpper();
                            string ORDNO = dt.Rows[n]["ORDNO"] == null ? "" : dt.Rows[n]["ORDNO"].ToString().ToUpper();
                            string ORDCD = dt.Rows[n]["ORDCD"] == null ? "" : dt.Rows[n]["ORDCD"].ToString().ToUpper();
                            string STUDT = dt.Rows[n]["STUDT"] == null ? "" : dt.Rows[n]["STUDT"].ToString().ToUpper();
                            string STUTM = dt.Rows[n]["STUTM"] == null ? "" : dt.Rows[n]["STUTM"].ToString().ToUpper();
                            string ACCNO = dt.Rows[n]["ACCNO"] == null ? "" : dt.Rows[n]["ACCNO"].ToString().ToUpper();
                            string ERCYN = dt.Rows[n]["ERCYN"] == null ? "" : dt.Rows[n]["ERCYN"].ToString().ToUpper();
                            string APRID = dt.Rows[n]["APRID"] == null ? "" : dt.Rows[n]["APRID"].ToString().ToUpper();
                            string APRNM = dt.Rows[n]["APRNM"] == null ? "" : dt.Rows[n]["APRNM"].ToString().ToUpper();
                            string CMTVL = dt.Rows[n]["CMTVL"] == null ? "" : dt.Rows[n]["CMTVL"].ToString().ToUpper();
                            string INOCD = dt.Rows[n]["INOCD"] == null ? "" : dt.Rows[n]["INOCD"].ToString().ToUpper();
                            string sComment = "";

                            SendListMsg(0, string.Format("No:{0} - CHTNO:{1} - ACCNO:{2} : Find information [{3}]", n + 1, CHTNO, ACCNO, JobAssist.SendList.Rows.Count));

                            // Sent study UIDs for the chart number. A failed lookup is merged into
                            // rst, and a null or non-list result becomes an empty list below.
                            List<string> sentSUIDs = null;
                            CResult rr = JobAssist.RadnetGetSentUID(CHTNO);

                            if (rr.IsSucceed)
                            {
                                sentSUIDs = rr.Data as List<string>;
                            }
                            else
                            {
                                rst.AddResult(rr);
                            }

                            if (sentSUIDs == null)
                            {
                                sentSUIDs = new List<string>();
                            }

                            // Finds all studies for the chart number with the other search fields
                            // left empty; the table is named after the chart number.
                            DataTable dtStudies = JobAssist.DicomConn.Find(CHTNO, "", "", "", "");
                            dtStudies.TableName = CHTNO;

                            String retModality = "";
                            // GetStudyUID picks the study for ACCNO from the found studies and
                            // returns its modality through retModality.
                            string strStudyUID = GetStudyUID(dtStudies, ACCNO, ref retModality);

                            SendListMsg(0, string.Format("No:{0} - CHTNO:{1} - ACCNO:{2} : Moving images [{3}]", n + 1, CHTNO, ACCNO, JobAssist.SendList.Rows.Count));

                            // Retrieves that study. The reference search runs only when the DICOM
                            // state reaches Finish; otherwise this order adds nothing to rst.
                            sComment = JobAssist.DicomConn.GetStudy(strStudyUID, ACCNO);

                            if (JobAssist.DicomConn.GetState == DicomSharp.DicomProc.enGetState.Finish)
                            {
                                // The 1-based order number, the found studies, the sent UIDs and
                                // the order's study date and time are passed on.
                                rr = LoadSendListFromOracle2(n + 1, dtStudies, CHTNO, ACCNO, strStudyUID, retModality, sentSUIDs, STUDT, STUTM);
                                rst.AddResult(rr);
                                rr.Dispose();
                            }

                            // Any failure merged into rst stops the remaining orders; IsRunning
                            // false stops the loop after the current order.
                            if (rst.IsFailed)
                            {
                                break;
                            }

                            if (IsRunning == false)
                            {
                                break;
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // The query text and the full exception go into the error, so a bad
                        // configured query is visible in the result.
                        rst.AddError("ERROR", strQuery + "\r\n\r\n" + ex.ToString());
                    }
                    finally
                    {
                        cmd.Dispose();
                        cmd = null;
                    }
                }
            }
            catch (Exception ex)
            {
                rst.AddError("ERROR(Oracle Connection)", string.Format("{0}\r\n\r\n{1}", sDBConn, ex.ToString()));
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            return rst;
        }

        /// <summary>
        /// PACS에서 찾은 영상 전송
        /// </summary>
        private CResult LoadSendListFromOracle2(int nNo, DataTable dt, string sChtNo, string sAccNo, string sStudyUID, string sModality, List<string> lstSentSUIDs, string sStuDt, string sStuTm)
        {
            // Replaced by each search pass, so the returned result is that of the last pass that
            // ran.
            CResult rst = new CResult();

            // A modality starting with CT becomes CT with MR as the alternate, and one starting
            // with MR becomes MR with CT as the alternate. For example, "CTA" searches CT first,
            // then MR. Any other modality is kept as is, and the alternate stays empty.
            string sEndModaltiy = "";
            if (sModality.Length >= 2)
            {
                if (sModality.Substring(0, 2) == "CT")
                {
                    sModality = "CT";
                    sEndModaltiy = "MR";
                }
                else if (sModality.Substring(0, 2) == "MR")
                {
                    sModality = "MR";
                    sEndModaltiy = "CT";
                }
            }

            SendListMsg(0, string.Format("CHTNO:{0} - ACCNO:{1} :  Find reference images", sChtNo, sAccNo));

            bool bOK = false;
            // Up to three passes run through LoadSendListFromOracle3, each only if the previous
            // one succeeded and left bOK false. The passes are the main modality with false, then
            // the alternate modality with false, then the alternate with true. bOK, passed by ref,
            // carries whether a pass reported a match.
            rst = LoadSendListFromOracle3(nNo, dt, sChtNo, sAccNo, sStudyUID, sModality, false, ref bOK, lstSentSUIDs, sStuDt, sStuTm);

            if (rst.IsSucceed)
            {
                if (bOK == false)
                {
                    rst = LoadSendListFromOracle3(nNo, dt, sChtNo, sAccNo, sStudyUID, sEndModaltiy, false, ref bOK, lstSentSUIDs, sStuDt, sStuTm);
                    if (rst.IsSucceed)
                    {
                        if (bOK == false)
                        {
                            rst = LoadSendListFromOracle3(nNo, dt, sChtNo, sAccNo, sStudyUID, sEndModaltiy, true, ref bOK, lstSentSUIDs, sStuDt, sStuTm);
                        }
                    }
                }
            }

            return rst;
        }
    }
}
