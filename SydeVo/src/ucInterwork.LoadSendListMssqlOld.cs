/*
 * Loads studies from a SQL Server stored procedure, exports each study's files into a per-study
 * folder and queues the study on a shared send list; it also builds clinical-info text for a
 * study. In request mode the loader fetches studies and, for each one it queues, calls itself in
 * history mode to find earlier studies of the same patient with the same modality and body part,
 * which are queued as reference studies. Export runs an external step that is expected to drop
 * files into C:\Remote; the loop copies them into the study folder and then empties C:\Remote, so
 * rows must be handled one at a time. JobAssist.SendList is shared state used to skip keys already
 * queued, and cbRun lets the user stop the loop between rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Runtime.Remoting;
using System.Windows.Forms;
using RemoteClass;
using SydeVo.Properties;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NpgsqlTypes;
using System.Net.Http;
using System.Data.SqlClient;
using Npgsql;
using System.Linq;
using Sybase.Data.AseClient;
using Oracle.ManagedDataAccess.Client;
using DicomSharp;
using System.Net.Http.Headers;

namespace SydeVo
{
    public partial class ucInterwork : UserControl
    {
        private CResult LoadSendList_GalroviaMssqlOld2(bool bRequestFilm, string sRequestPatientID, string sRequestModality, string sRequestBodyPart, string sRequestStudyDate, string sRequestPacsKeyCode)
        {
            CResult oResult = new CResult();
            DataTable oTable = new DataTable();

            // The procedure name is prefixed with the schema from the OracleDbName setting, even
            // though the query runs on this SQL Server connection.
            string strCon = Settings.Default.DB_ConnectionString;

            SqlConnection oConn = new SqlConnection(strCon);
            try
            {
                oConn.Open();
                // If the connection does not report Open, nothing is queried and an empty result
                // with no errors is returned.
                if (oConn.State == ConnectionState.Open)
                {
                    SqlCommand oCmd = new SqlCommand();
                    try
                    {
                        oCmd.Connection = oConn;

                        string strDbName = Settings.Default.OracleDbName;
                        if (bRequestFilm)
                        {
                            oCmd.CommandText = $"{strDbName}.spInterFace_GetStudy";
                            oCmd.CommandType = CommandType.StoredProcedure;
                            oCmd.Parameters.Add(new SqlParameter("@RemoteTarget", SqlDbType.VarChar, 50));
                            oCmd.Parameters["@RemoteTarget"].Value = "X";
                        }
                        else
                        {
                            oCmd.CommandText = $"{strDbName}.spInterFace_GetUserHistory";
                            oCmd.CommandType = CommandType.StoredProcedure;
                            oCmd.Parameters.Add(new SqlParameter("@PATIENTID", SqlDbType.VarChar, 50));
                            oCmd.Parameters["@PATIENTID"].Value = sRequestPatientID;
                        }

                        var oAdapter = new SqlDataAdapter(oCmd);
                        try
                        {
                            SendListMsg(0, "");
                            oAdapter.Fill(oTable);

                            //타검사 알림
                            if (bRequestFilm == false)
                            {
                                List<string> strStudyInfoId2 = new List<string>();

                                // A failed lookup is only shown to the user; the filter still runs
                                // with the empty list, so no row is excluded for having been sent
                                // already.
                                CResult oRetConform = JobAssist.RadnetGetSentUID(sRequestPatientID);
                                if (oRetConform.IsSucceed)
                                {
                                    if (oRetConform.DataStyle == CResult.enDataStyle.List_string)
                                    {
                                        strStudyInfoId2 = oRetConform.Data as List<string>;
                                    }
                                }
                                else
                                {
                                    JobAssist.ShowResult(oRetConform);
                                }

                                List<int> oShowList = new List<int>();

                                // The cutoff is the requested study time minus one hour, written
                                // as a yyyyMMddHHmmss number. The fields are fixed width and run
                                // from most to least significant, so numeric order matches time
                                // order. For example, a study at 10:30 gives a cutoff of 09:30 the
                                // same day: a history row at 09:30 is kept, and one at 09:45 is
                                // dropped.
                                long pacsTime = long.Parse(DateTime.Parse(sRequestStudyDate).AddHours(-1).ToString("yyyyMMddHHmmss"));
                                for (int i = 0; i < oTable.Rows.Count; i++)
                                {
                                    // The DataRow indexer returns DBNull rather than null for a
                                    // database NULL, and DBNull.ToString() is empty, so NULL cells
                                    // become empty strings here.
                                    string strPACSKEYCODE = oTable.Rows[i]["PACSKEYCODE"] == null ? "0" : oTable.Rows[i]["PACSKEYCODE"].ToString();
                                    string strModalityCode = oTable.Rows[i]["MODALITYCODE"] == null ? "" : oTable.Rows[i]["MODALITYCODE"].ToString().ToUpper();
                                    string strBodyPartName = oTable.Rows[i]["BODYPARTNAME"] == null ? "" : oTable.Rows[i]["BODYPARTNAME"].ToString().ToUpper();
                                    string strStudyDatetime = oTable.Rows[i]["STUDYDATETIME"] == null ? "" : oTable.Rows[i]["STUDYDATETIME"].ToString().ToUpper();
                                    string strStudyInstanceUid = oTable.Rows[i]["STUDYINSTANCEUID"] == null ? "" : oTable.Rows[i]["STUDYINSTANCEUID"].ToString().ToUpper();
                                    // Skips the study that triggered this history lookup.
                                    if (strPACSKEYCODE != sRequestPacsKeyCode)
                                    {
                                        // Row values are uppercased, but the request values are
                                        // compared as passed. The recursive call passes values
                                        // that are already uppercased, so the two sides line up.
                                        if (strModalityCode == sRequestModality && strBodyPartName == sRequestBodyPart && strStudyDatetime != "") //같은 모달, 같은 부위 (a row with no study date is skipped)
                                        {
                                            DateTime testdate = DateTime.Parse(strStudyDatetime);
                                            long dbTime = long.Parse(testdate.ToString("yyyyMMddHHmmss"));
                                            if (dbTime <= pacsTime)
                                            {
                                                // Studies whose UID is in the already-sent list are
                                                // logged and left out of the kept rows.
                                                if (strStudyInfoId2.Contains(strStudyInstanceUid) == false)
                                                {
                                                    oShowList.Add(i);
                                                }
                                                else
                                                {
                                                    JobAssist.ShowResult("StudyUID 비교:", $"전송된자료: [ strStudyInfoId2 , {sRequestPatientID}] {strStudyInstanceUid}", false);
                                                }

                                            }
                                        }
                                    }
                                }

                                // Rows are removed from the end backward, so a removal never
                                // shifts the indices that are still to be checked against
                                // oShowList.
                                for (int n = (oTable.Rows.Count - 1); n >= 0; n--)
                                {
                                    if (oShowList.Contains(n) == false)
                                    {
                                        oTable.Rows.RemoveAt(n);
                                        oTable.AcceptChanges();
                                    }
                                }
                            }

                            for (int i = 0; i < oTable.Rows.Count; i++)
                            {
                                // The break happens only once i reaches 51, so at most 51 rows
                                // (indices 0 through 50) are processed.
                                if (i > 50) break;

                                string strKey1 = oTable.Rows[i]["PACSKEYCODE"] == null ? "0" : oTable.Rows[i]["PACSKEYCODE"].ToString();
                                string strModalityCode = oTable.Rows[i]["MODALITYCODE"] == null ? "" : oTable.Rows[i]["MODALITYCODE"].ToString().ToUpper();
                                string strBodyPartName = oTable.Rows[i]["BODYPARTNAME"] == null ? "" : oTable.Rows[i]["BODYPARTNAME"].ToString().ToUpper();
                                string strStudyDatetime = oTable.Rows[i]["STUDYDATETIME"] == null ? "" : oTable.Rows[i]["STUDYDATETIME"].ToString().ToUpper();
                                SendListMsg(0, $"[2] Study : {i + 1}/{oTable.Rows.Count}, {(bRequestFilm ? "의뢰" : "참조")}");

                                // PATIENTID and PHYSICIANCOMMENT have no fallback. strKey3 joins
                                // the study key and the physician comment on two lines and is
                                // queued as H2DIAG.
                                string strKey2 = oTable.Rows[i]["PATIENTID"].ToString();
                                string strKey3 = $"{strKey1}\r\n{oTable.Rows[i]["PHYSICIANCOMMENT"].ToString()}";
                                string strPath = $"{Settings.Default.StudyFolder}\\{strKey1}";
                                string strH2PNM = oTable.Rows[i]["PATIENTNAME"] == null ? "" : oTable.Rows[i]["PATIENTNAME"].ToString().Trim();
                                string strH2BDT = oTable.Rows[i]["BODYPARTNAME"] == null ? "" : oTable.Rows[i]["BODYPARTNAME"].ToString().Trim();
                                string strH2SEX = oTable.Rows[i]["PATIENTSEXTYPE"] == null ? "" : oTable.Rows[i]["PATIENTSEXTYPE"].ToString().Trim();
                                string strH2AGE = oTable.Rows[i]["PATIENTAGE"] == null ? "" : oTable.Rows[i]["PATIENTAGE"].ToString().Trim();
                                string strSTDVL = oTable.Rows[i]["STUDYTYPENAME"] == null ? "" : oTable.Rows[i]["STUDYTYPENAME"].ToString().Trim();
                                string strUrgentType = oTable.Rows[i]["URGENTTYPE"] == null ? "" : oTable.Rows[i]["URGENTTYPE"].ToString().Trim();
                                string strH2CDT = "";
                                string strH2CTM = "";

                                // In request mode, STUDYDATETIME is not checked for empty. A parse
                                // failure jumps to the catch around the adapter, which stops
                                // processing of all remaining rows.
                                DateTime dd = DateTime.Parse(strStudyDatetime);
                                strH2CDT = dd.ToString("yyyyMMdd");
                                strH2CTM = dd.ToString("HHmmss");

                                // The sex code maps "1" to M and "2" to F. Empty stays empty, and
                                // any other value becomes O.
                                if (strH2SEX == "") strH2SEX = "";
                                else if (strH2SEX == "1") strH2SEX = "M";
                                else if (strH2SEX == "2") strH2SEX = "F";
                                else strH2SEX = "O";

                                // An existing study folder is deleted first, so the folder ends up
                                // holding only the files from this export.
                                if (Directory.Exists(strPath))
                                {
                                    Directory.Delete(strPath, true);
                                }

                                // An export failure is recorded, but the finally block still runs,
                                // so any files already in C:\Remote are collected for this study.
                                try
                                {
                                    RunXrayExportApp(strKey1);
                                }
                                catch (Exception ex)
                                {
                                    oResult.AddError("오류발생1[LoadSendList_TechheimMssqlOld]", ex.Message);
                                }
                                finally
                                {
                                    if (!Directory.Exists(strPath))
                                    {
                                        Directory.CreateDirectory(strPath);
                                    }

                                    // nCount counts copied files. Zero files means the study is
                                    // not queued and no history lookup is made for it.
                                    var nCount = 0;
                                    DirectoryInfo di = new DirectoryInfo("C:\\Remote");

                                    foreach (var fi in di.GetFiles())
                                    {
                                        string strSourceFilePath = string.Format("{0}\\{1}", @"C:\Remote", fi.Name);
                                        string strTargetFilePath = string.Format("{0}\\{1}", strPath, fi.Name);
                                        File.Copy(strSourceFilePath, strTargetFilePath, true);
                                        nCount += 1;
                                    }

                                    // C:\Remote is listed again and emptied, so the next row's
                                    // export starts from an empty folder and does not pick up this
                                    // study's files.
                                    foreach (var fics in di.GetFiles())
                                    {
                                        string tempFile = string.Format("{0}\\{1}", @"C:\Remote", fics.Name);
                                        File.Delete(tempFile);
                                    }

                                    if (nCount > 0)
                                    {
                                        // The flag defaults to "N". It becomes "S" for hospital
                                        // code GH with urgent type "2", and for every study found
                                        // in history mode.
                                        string tmpConform = "N";

                                        if (Settings.Default.HospitalCode.ToUpper().Equals("GH") && strUrgentType.Equals("2")) // 긴급전원 판독의뢰
                                        {
                                            tmpConform = "S";
                                        }
                                        if (bRequestFilm == false)
                                        {
                                            tmpConform = "S";
                                        }

                                        // The check uses H2KEY1 in the shared send list. A key
                                        // that is already queued is neither added again nor used
                                        // for a history lookup, although its folder has already
                                        // been rewritten above.
                                        bool bCanAdd = true;
                                        for (int x = 0; x < JobAssist.SendList.Rows.Count; x++)
                                        {
                                            if (strKey1 == JobAssist.SendList.Rows[x]["H2KEY1"].ToString())
                                            {
                                                bCanAdd = false;
                                                break;
                                            }
                                        }

                                        if (bCanAdd == true)
                                        {
                                            // These named fields form the send-list entry. H2PID
                                            // repeats H2KEY2, and H2PTIO and H2PTNE are fixed
                                            // values.
                                            NameValueCollection oReturn = new NameValueCollection();
                                            oReturn.Add("H2KEY1", strKey1);
                                            oReturn.Add("H2KEY2", strKey2);
                                            oReturn.Add("H2KEY3", tmpConform);  //한개로합침, 
                                            oReturn.Add("H2PATH", strPath);
                                            oReturn.Add("H2DIAG", strKey3);
                                            oReturn.Add("H2PTIO", "O");
                                            oReturn.Add("H2PTNE", "N");
                                            oReturn.Add("H2PID", strKey2);
                                            oReturn.Add("H2PNM", strH2PNM);
                                            oReturn.Add("H2BDT", strH2BDT);
                                            oReturn.Add("H2SEX", strH2SEX);
                                            oReturn.Add("H2AGE", strH2AGE);
                                            oReturn.Add("STDVL", strSTDVL);
                                            oReturn.Add("H2CDT", strH2CDT);
                                            oReturn.Add("H2CTM", strH2CTM);
                                            oReturn.Add("BDYNM", strBodyPartName);

                                            JobAssist.SendListAdd(oReturn);

                                            bool bAddToSendlist = true;

                                            // For hospital code GH, request studies are queued
                                            // without looking up earlier studies.
                                            if (Settings.Default.HospitalCode.ToUpper().Equals("GH"))
                                            {
                                                bAddToSendlist = false;
                                            }

                                            if (bAddToSendlist == true)
                                            {
                                                if (bRequestFilm)
                                                {
                                                    // Looks up history for this row's patient, modality,
                                                    // body part, date and key, and merges the nested
                                                    // result into this one. The nested call runs with
                                                    // bRequestFilm false, so it never reaches this
                                                    // branch, and recursion stops at one level.
                                                    oResult.AddResult(LoadSendList_GalroviaMssqlOld2(false, strKey2, strModalityCode, strBodyPartName, strStudyDatetime, strKey1));
                                                }
                                            }
                                        }
                                    }
                                }

                                // cbRun is checked after each row, so unchecking it stops the loop
                                // once the current row is finished.
                                if (cbRun.Checked == false)
                                {
                                    break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            oResult.AddError("오류발생2[LoadSendList_TechheimMssqlOld]", ex.Message);
                        }
                        finally
                        {
                            // The adapter is disposed here, and the command and table in the outer
                            // finally, whether the fill and loop succeeded or not.
                            oAdapter.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        oResult.AddError("오류발생3[LoadSendList_TechheimMssqlOld]", ex.Message);
                    }
                    finally
                    {
                        oCmd.Dispose();
                        oCmd = null;

                        oTable.Dispose();
                        oTable = null;
                    }
                }
            }
            catch (Exception ex)
            {
                oResult.AddError("오류발생4[LoadSendList_TechheimMssqlOld]", ex.Message);
            }
            finally
            {
                // The connection is closed on every path, including when Open itself threw.
                oConn.Close();
                oConn = null;
            }

            return oResult;
        }

        /// <summary>
        /// For hospital code "YGH", it reads the ocscomment and radiologycomment columns of the
        /// StudyInformation row whose OID is sPacsID. Any comment equal to sCC, ignoring case and
        /// surrounding spaces, is dropped. The output lines are the PACS ID, [OCS], [MEMO] and
        /// [CC], each present only if non-empty. For example, with sPacsID "123", sCC "pain",
        /// ocscomment "PAIN " and radiologycomment "check", the result is "123", "[MEMO]check" and
        /// "[CC]pain" joined by CRLF. Other hospital codes return the PACS ID and sCC on two lines.
        /// </summary>
        private string GetClinicalInfo(string sCC, string sPacsID)
        {
            switch (Settings.Default.HospitalCode.ToUpper())
            {
                case "YGH":

                    string strConn = "User Id=db;Password=<DB_PASSWORD>;Data Source=(DESCRIPTION=(ADDRESS = (PROTOCOL = TCP)(HOST = 192.168.9.3)(PORT = 1521))(CONNECT_DATA =(SERVER = DEDICATED)(SERVICE_NAME = spectra)));";
                    OracleConnection oConn = new OracleConnection(strConn);
                    try
                    {

                        DataTable oTable = new DataTable();
                        oConn.Open();
                        if (oConn.State == ConnectionState.Open)
                        {
                            string strSql = "SELECT ocscomment, radiologycomment, studycode FROM StudyInformation Where OID=:OID";
                            OracleCommand oCmd = new OracleCommand(strSql, oConn);
                            // A null PACS ID is sent as DBNull. In SQL, OID = NULL is never true,
                            // so no row matches and sCC is returned unchanged.
                            oCmd.Parameters.Add(new OracleParameter("OID", (object)sPacsID ?? DBNull.Value));
                            var oAdapter = new OracleDataAdapter(oCmd);
                            try
                            {

                                oAdapter.Fill(oTable);
                                // With no matching row, sCC is returned as passed, without the
                                // PACS ID prefix that other hospital codes get.
                                if (oTable.Rows.Count > 0)
                                {
                                    string strOcsComment = oTable.Rows[0]["ocscomment"] == null ? "" : oTable.Rows[0]["ocscomment"].ToString();
                                    string strRadiologyComment = oTable.Rows[0]["radiologycomment"] == null ? "" : oTable.Rows[0]["radiologycomment"].ToString();

                                    if (strOcsComment.ToUpper().Trim().Equals(sCC.ToUpper().Trim()))
                                    {
                                        strOcsComment = "";
                                    }

                                    if (strRadiologyComment.ToUpper().Trim().Equals(sCC.ToUpper().Trim()))
                                    {
                                        strRadiologyComment = "";
                                    }

                                    string tmpRet = sPacsID;
                                    if (strOcsComment.Equals("") == false)
                                    {
                                        // A CRLF is added only when text already precedes it, so
                                        // an empty PACS ID does not leave a leading blank line.
                                        tmpRet += tmpRet.Equals("") ? "" : "\r\n";
                                        tmpRet += $"[OCS]{strOcsComment}";
                                    }
                                    if (strRadiologyComment.Equals("") == false)
                                    {
                                        tmpRet += tmpRet.Equals("") ? "" : "\r\n";
                                        tmpRet += $"[MEMO]{strRadiologyComment}";
                                    }
                                    if (sCC.Equals("") == false)
                                    {
                                        tmpRet += tmpRet.Equals("") ? "" : "\r\n";
                                        tmpRet += $"[CC]{sCC}";
                                    }

                                    sCC = tmpRet;
                                }

                                oTable.Dispose();
                            }
                            catch (Exception ex)
                            {
                                // Query errors are shown to the user, not thrown, and the caller
                                // gets sCC unchanged.
                                JobAssist.ShowResult(ex.ToString(), "ec", false);
                            }
                            finally
                            {
                                oAdapter.Dispose();
                                oCmd.Dispose();
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        JobAssist.ShowResult(ex.ToString(), "ec2", false);
                    }
                    finally
                    {
                        oConn.Clone();
                        oConn.Dispose();
                    }

                    break;

                default:

                    sCC = $"{sPacsID}\r\n{sCC}";

                    break;
            }

            return sCC;
        }
    }
}
