/*
 * When the cbLoadSendList box is checked, fills JobAssist.SendList with the rows waiting to be
 * sent for whichever target JobAssist.GetTarget() reports. Most targets run the "SQL_SelSend1"
 * query and either take the table whole or walk its rows. The first group of targets also prepares
 * each study's files in a per-key folder under JobAssist.GetTempFolder() and adds one
 * NameValueCollection per study through JobAssist.SendListAdd. Within that group, one target
 * extracts a CT archive or converts one image per study and then finishes the row inside
 * background tasks that share m_bComplete, m_sProgress and fsw_dicom with the rest of the control.
 * Other targets hand off to separate LoadSendList_* helpers. Problems build up in one CResult,
 * which is shown through JobAssist.ShowResult only if it ends as failed and is then disposed.
 */
using DORVEVIA.Cysania;
using Newtonsoft.Json;
using Npgsql;
using Oracle.ManagedDataAccess.Client;
using RemoteClass;
using CResult = RemoteClass.CResult;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;
using Sybase.Data.AseClient;

namespace SydeVo
{
    public partial class ucInterwork : UserControl
    {
        /// <summary>
        /// Reports its progress through SendListMsg and its errors through JobAssist.ShowResult
        /// instead of returning a value. Called with the box unchecked, it does nothing except
        /// dispose an empty result.
        /// </summary>
        private void LoadSendList()
        {
            // ret starts as an empty CResult so every path has an object to test and dispose at
            // the end. This covers an unchecked box and the cases that add nothing.
            CResult ret = new CResult();
            // When the box is unchecked, control goes straight to the IsFailed test at the end,
            // and SendList keeps whatever it held before.
            if (cbLoadSendList.Checked)
            {
                // Each case below chooses where the rows come from and how far they are prepared.
                // Some cases take the query table whole, some walk it row by row, some delegate,
                // and some do nothing.
                switch (JobAssist.GetTarget())
                {
                    case JobAssist.enTarget.PacsPlus: // PACSPlus
                    case JobAssist.enTarget.SView: // PACSPlus_SView 핸드류
                    case JobAssist.enTarget.Vatech: // PACSPlus_바텍 핸드류
                    case JobAssist.enTarget.PacsPlusV5141: // PACSPlus_소프트웨어 본사 핸드류 V5141
                        // The list is emptied first so that SendListAdd below only appends rows
                        // from this run. If the query fails, the list stays empty.
                        JobAssist.SendList.Clear();
                        // ret is replaced by the query's own result. From here on, every error for
                        // this group of targets is added to that object, so the final check sees
                        // them all.
                        ret = JobAssist.LoadAccDB("SQL_SelSend1");
                        if (ret.IsSucceed)
                        {
                            // A successful load that does not carry a table falls to the else
                            // branch near the end of this case. That branch reports a count of 0
                            // and adds the "no data" information message.
                            if (ret.DataStyle == CResult.enDataStyle.Table)
                            {
                                DataTable dt = ret.Data as DataTable;
                                // Runs right after the Clear and before any row is added, so it
                                // shows SendListCount for the emptied list with an empty progress
                                // text.
                                SendListMsg(JobAssist.SendListCount, "");
                                // Rows are handled in order, one at a time. An error in one row is
                                // recorded in ret and the loop goes on to the next row, apart from
                                // the exceptions that nothing catches.
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    // Each row is read by column name through the DataRow indexer.
                                    // A column missing from the query result throws
                                    // ArgumentException, and nothing in this method catches it.
                                    DataRow dr = dt.Rows[i];
                                    string sPTNM = "";
                                    string sPASX = "";
                                    string sPAAG = "";
                                    string sBIR = "";
                                    string sPAMD = "";
                                    string sPABP = "";
                                    string sSUID = "";
                                    string sSDT = "";
                                    string sSTM = "";
                                    string sSCC = "";
                                    // sKey1 is used three ways: it names the study's temp
                                    // subfolder, it is the parameter for "SQL_SelPacsList3", and
                                    // it is the key for "SQL_UpdSendPath".
                                    string sKey1 = dr["H2KEY1"].ToString().Trim();
                                    string sKey2 = dr["H2KEY2"].ToString().Trim();
                                    string sKey3 = dr["H2KEY3"].ToString().Trim();
                                    string sPath = dr["H2PATH"].ToString().Trim();
                                    string sDiag = "";
                                    // Only this one target reads the extra H2SCC to H2STM columns,
                                    // so only that target's query has to return them. Every other
                                    // target leaves them empty and reads just H2DIAG.
                                    if (JobAssist.GetTarget() == JobAssist.enTarget.PacsPlusV5141)
                                    {
                                        sSCC = dr["H2SCC"].ToString().Trim();
                                        sPTNM = dr["H2PTNM"].ToString().Trim();
                                        sPASX = dr["H2PASX"].ToString().Trim();
                                        sPAAG = dr["H2PAAG"].ToString().Trim();
                                        sBIR = dr["H2BIR"].ToString().Trim();
                                        sPAMD = dr["H2PAMD"].ToString().Trim();
                                        sPABP = dr["H2PABP"].ToString().Trim();
                                        sSUID = dr["H2SUID"].ToString().Trim();
                                        sSDT = dr["H2SDT"].ToString().Trim();
                                        sSTM = dr["H2STM"].ToString().Trim();
                                        sDiag = dr["H2DIAG"].ToString().Trim();
                                    }
                                    else
                                    {
                                        sDiag = dr["H2DIAG"].ToString().Trim();
                                    }
                                    string sResult = dr["H2RSLT"].ToString().Trim();
                                    string sPTIO = dr["H2PTIO"].ToString().Trim();
                                    string sPTNE = dr["H2PTNE"].ToString().Trim();

                                    // The study's work folder is the temp folder plus the key. For
                                    // example, a temp folder "C:\Temp" and key "A1" give
                                    // "C:\Temp\A1".
                                    string sFolder = string.Format("{0}\\{1}", JobAssist.GetTempFolder(), sKey1);
                                    if (Directory.Exists(sFolder))
                                    {
                                        try
                                        {
                                            // Any leftover folder from an earlier run is deleted
                                            // with its contents. If it still exists afterwards,
                                            // the delete is tried twice more with a 100 ms pause
                                            // each time (j = 1 and 2).
                                            Directory.Delete(sFolder, true);
                                            for (int j = 1; Directory.Exists(sFolder) && j < 3; j++)
                                            {
                                                Thread.Sleep(100);
                                                Directory.Delete(sFolder, true);
                                            }
                                            // When the folder still exists after three tries, an
                                            // error is added but the row goes on, and files are
                                            // copied into the old folder.
                                            if (Directory.Exists(sFolder)) ret.AddError("Folder Error", "Failed folder to Delete");
                                        }
                                        catch (Exception ex)
                                        {
                                            // An exception from the delete is only shown. It is
                                            // not added to ret, so it does not make the final
                                            // result fail.
                                            JobAssist.ShowResult(ex.Message, "[오류]LoadSendList");
                                        }
                                    }
                                    // The folder is created with the same pattern: one attempt,
                                    // then up to two retries 100 ms apart. A failure is recorded
                                    // as a "Folder Error".
                                    if (!Directory.Exists(sFolder))
                                    {
                                        Directory.CreateDirectory(sFolder);
                                        for (int j = 1; !Directory.Exists(sFolder) && j < 3; j++)
                                        {
                                            Thread.Sleep(100);
                                            Directory.CreateDirectory(sFolder);
                                        }
                                        // On success, the creation time is shown as an
                                        // informational result with the long date and long time.
                                        if (!Directory.Exists(sFolder)) ret.AddError("Folder Error", "Failed folder to Create");
                                        else JobAssist.ShowResult("Folder create", DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString(), false);
                                    }

                                    // 바텍 핸드류는 파일설계가 다르기 때문에 분리
                                    if (JobAssist.GetTarget() != JobAssist.enTarget.Vatech)
                                    {
                                        // For every target in the group except the one tested just
                                        // above, the key is looked up with "SQL_SelPacsList3". The
                                        // resulting rows give the FULLPATH and FILENAME of each
                                        // image in the study.
                                        CResult retPacs = JobAssist.GetData("SQL_SelPacsList3", sKey1);
                                        if (retPacs.IsSucceed)
                                        {
                                            if (retPacs.DataStyle == CResult.enDataStyle.Table)
                                            {
                                                DataTable DT = retPacs.Data as DataTable;
                                                // An empty lookup table adds a warning and skips the
                                                // row. A lookup that succeeds without a table does
                                                // nothing for this row at all.
                                                if (DT.Rows.Count > 0)
                                                {
                                                    for (int j = 0; j < DT.Rows.Count; j++)
                                                    {
                                                        // For one target, FULLPATH is relative and is
                                                        // prefixed with the StudyFolder setting. For
                                                        // example, "D:\Study" plus "\2\img.dcm" gives
                                                        // "D:\Study\2\img.dcm". Other targets use FULLPATH
                                                        // as it is.
                                                        string sOriginFile = (JobAssist.GetTarget() == JobAssist.enTarget.SView ? Properties.Settings.Default.StudyFolder : "") + DT.Rows[j]["FULLPATH"].ToString();
                                                        string sFILENAME = DT.Rows[j]["FILENAME"].ToString();
                                                        // Each copy keeps only its FILENAME and lands
                                                        // directly in the study folder, so any folder
                                                        // structure under FULLPATH is flattened.
                                                        string sToFile = string.Format("{0}\\{1}", sFolder, sFILENAME);
                                                        if (File.Exists(sOriginFile))
                                                        {
                                                            try
                                                            {
                                                                // File.Copy without overwrite throws if the target
                                                                // exists. If two lookup rows share a FILENAME, the
                                                                // second copy fails and ends the study's loop
                                                                // through the catch below.
                                                                File.Copy(sOriginFile, sToFile);
                                                                // The progress text counts studies and images from
                                                                // 1. For example, the second image of the third of
                                                                // 10 studies reads "Study:3/10 Image:2/N".
                                                                SendListMsg(0, string.Format("Study:{0}/{1} Image:{2}/{3}", i + 1, dt.Rows.Count, j + 1, DT.Rows.Count));

                                                                // The path is saved once per copied image, with that
                                                                // image's full path. retPacs is reused for this save
                                                                // result, so its state now reflects the save rather
                                                                // than the lookup.
                                                                retPacs = JobAssist.SaveAccDB("SQL_UpdSendPath", sKey1, sToFile);
                                                                if (retPacs.IsFailed)
                                                                {
                                                                    ret.AddResult(retPacs);
                                                                }
                                                            }
                                                            catch (Exception ex)
                                                            {
                                                                // A copy exception marks retPacs as failed and stops
                                                                // the remaining images. The IsSucceed test below
                                                                // then merges the error into ret instead of adding
                                                                // the row.
                                                                retPacs.AddError("[오류]FileCopy :" + ex.Message, "");
                                                                break;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // A missing source file stops the study's copying
                                                            // with a warning. The row is added only if CResult
                                                            // still counts a result holding a warning as
                                                            // succeeded.
                                                            retPacs.AddWarning("파일이 존재하지 않습니다.", "File:" + sOriginFile);
                                                            break;
                                                        }
                                                    }
                                                    // The study joins the send list only when every copy
                                                    // and every path save went through. H2PATH becomes
                                                    // the temp folder, not the H2PATH read from the
                                                    // query.
                                                    if (retPacs.IsSucceed)
                                                    {
                                                        NameValueCollection values = new NameValueCollection();
                                                        values.Add("H2KEY1", sKey1);
                                                        values.Add("H2KEY2", sKey2);
                                                        values.Add("H2KEY3", sKey3);
                                                        values.Add("H2PATH", sFolder);
                                                        values.Add("H2DIAG", sDiag);
                                                        values.Add("H2RSLT", sResult);
                                                        values.Add("H2PTIO", sPTIO);
                                                        values.Add("H2PTNE", sPTNE);
                                                        // The ten extra fields are added only for the target
                                                        // that read them above. Other targets' entries carry
                                                        // just the eight common keys.
                                                        if (JobAssist.GetTarget() == JobAssist.enTarget.PacsPlusV5141)
                                                        {
                                                            values.Add("H2PTNM", sPTNM);
                                                            values.Add("H2PASX", sPASX);
                                                            values.Add("H2BIR", sBIR);
                                                            values.Add("H2PAAG", sPAAG);
                                                            values.Add("H2PAMD", sPAMD);
                                                            values.Add("H2PABP", sPABP);
                                                            values.Add("H2SUID", sSUID);
                                                            values.Add("H2SDT", sSDT);
                                                            values.Add("H2STM", sSTM);
                                                            values.Add("H2SCC", sSCC);
                                                        }
                                                        JobAssist.SendListAdd(values);
                                                    }
                                                    else
                                                    {
                                                        ret.AddResult(retPacs);
                                                    }
                                                }
                                                else
                                                {
                                                    ret.AddWarning("DICOM 파일이 없습니다.", string.Format("KEY:{0}", sKey1));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A failed lookup is merged into ret and the loop
                                            // moves on to the next row. The folder created above
                                            // is left in place, empty.
                                            ret.AddResult(retPacs);
                                        }
                                    }
                                    else
                                    {
                                        #region 바텍 핸드류 파일복사 구간
                                        // This target reads its patient fields from its own
                                        // columns. Those columns must exist in the "SQL_SelSend1"
                                        // result for this target only.
                                        string sSTUDYDATE = dr["STUDY_DATE"].ToString().Trim();
                                        string sPTNM2 = dr["PATIENT_NAME"].ToString().Trim();
                                        string sPABD = dr["BIRTH_DATE"].ToString().Trim();
                                        string sPAS = dr["SEX"].ToString().Trim();
                                        string sPAA = dr["AGE"].ToString().Trim();

                                        // The key's first character picks the study type, and its
                                        // characters at index 2 to 7 name the subfolder. For
                                        // example, key "P_123456_0000_9876" gives type "P" and
                                        // sDayTime "123456". A key shorter than 8 characters
                                        // throws here.
                                        var sStudyType = sKey1.Substring(0, 1);
                                        var sDayTime = sKey1.Substring(2, 6);

                                        // With sDayTime "123456", the files are searched for in
                                        // the folder named by the Vatech_FilePath setting plus
                                        // "\Sub123456".
                                        string vatech_root = Properties.Settings.Default.Vatech_FilePath + "\\Sub" + sDayTime;
                                        // The pattern drops the key's last four characters. For
                                        // example, "P_123456_0000_9876" becomes "P_123456_0000_*",
                                        // and GetFiles then matches "P_123456_0000_*.*". A missing
                                        // folder makes GetFiles throw, and nothing here catches
                                        // it.
                                        var searchFirstPattern = sKey1.Substring(0, sKey1.Length - 4) + "*";
                                        string[] esserFiles = Directory.GetFiles(vatech_root, searchFirstPattern + ".*");
                                        // "K" takes the CT path. Every other first character,
                                        // whatever its case, takes the X-Ray path.
                                        switch (sStudyType)
                                        {
                                            case "K": // CT
                                                #region "CT"
                                                // When no file matches, the row adds nothing to the
                                                // list and records no message.
                                                if (esserFiles.Count() > 0)
                                                {
                                                    // Each path is split on '.' and kept only when its
                                                    // second part is "CT", compared case-insensitively
                                                    // through ToUpper.
                                                    var zipFiles = esserFiles.Where(x =>
                                                    {
                                                        string[] tmp = x.Split('.');
                                                        if (tmp.Count() > 1)
                                                        {
                                                            if (tmp[1].ToUpper().CompareTo("CT").Equals(0))
                                                                return tmp[1].ToUpper().CompareTo("CT").Equals(0);
                                                            else
                                                                return false;
                                                        }
                                                        else
                                                        {
                                                            return false;
                                                        }
                                                    }).ToArray();

                                                    // More than one CT archive for a study, or none, is
                                                    // treated as a data error.
                                                    if (zipFiles.Count() != 1)
                                                    {
                                                        ret.AddError("DBError", "chart=" + sKey2 + ",filename(studydate)=" + sKey1);
                                                    }
                                                    else
                                                    {
                                                        // The archive is opened here and disposed only in
                                                        // the continuation below, after extraction has
                                                        // finished.
                                                        ZipArchive za_CT = ZipFile.OpenRead(zipFiles[0]);
                                                        try
                                                        {
                                                            // A BackgroundWorker running Bgw_worker_DoWork is
                                                            // given the entry count and the target folder.
                                                            // m_bComplete is cleared before it starts, because
                                                            // the tasks below set it back to true on every exit
                                                            // path they handle.
                                                            BackgroundWorker bw_worker = new BackgroundWorker();
                                                            bw_worker.DoWork += Bgw_worker_DoWork;
                                                            m_bComplete = false;
                                                            bw_worker.RunWorkerAsync(new KeyValuePair<int, string>(za_CT.Entries.Count, sFolder));
                                                            List<Object> ls = new List<object>();
                                                            // The continuation reads these values back by
                                                            // position, so the order is a contract. 0 is the
                                                            // archive, 1 to 5 are the study date, name, birth
                                                            // date, sex and age, 6 is ret, 7 to 9 are the keys,
                                                            // 10 is the folder, 11 is the diagnosis, and 12 to
                                                            // 14 are the result, PTIO and PTNE.
                                                            ls.AddRange(new object[] { za_CT, sSTUDYDATE, sPTNM2, sPABD, sPAS, sPAA, ret, sKey1, sKey2, sKey3, sFolder, sDiag, sResult, sPTIO, sPTNE });
                                                            // Extraction runs on the thread pool and
                                                            // LoadSendList does not wait for it. The outer row
                                                            // loop goes on, and this study's entry is added
                                                            // later from the continuation.
                                                            Task task = Task.Factory.StartNew(o =>
                                                            {
                                                                try
                                                                {
                                                                    // ExtractToDirectory throws if a destination file
                                                                    // already exists. The freshly emptied folder
                                                                    // normally prevents that.
                                                                    za_CT.ExtractToDirectory(sFolder);
                                                                }
                                                                catch (Exception ex)
                                                                {
                                                                    // An extraction error sets m_bComplete and is added
                                                                    // to the captured ret. The continuation still runs
                                                                    // afterwards.
                                                                    m_bComplete = true;
                                                                    if (ret == null) ret = new CResult();
                                                                    ret.AddError("Extract Error", ex.Message);
                                                                }
                                                            }, ls);
                                                            // ContinueWith with no options runs whether the
                                                            // extraction task succeeded or failed. Because of
                                                            // that, info.txt is written and the row may be added
                                                            // even after an extraction error.
                                                            task.ContinueWith(t =>
                                                            {
                                                                List<Object> ls_receive = (t.AsyncState) as List<Object>;
                                                                CResult ret_receive = ls_receive[6] as CResult;
                                                                if (ret_receive.Messages == null) ret_receive = new CResult();
                                                                try
                                                                {
                                                                    ZipArchive za = ls_receive[0] as ZipArchive;
                                                                    // The archive is disposed only here, once extraction
                                                                    // is over, because the extraction task was still
                                                                    // reading from it.
                                                                    if (za != null) za.Dispose();
                                                                    // The template has eight placeholders. BodyPart and
                                                                    // Modality are fixed text, and it is written out as
                                                                    // info.txt in the study folder.
                                                                    string template = "PatientID={0}\r\nPatientName={1}\r\nPatientBirthDate={2}\r\nPatientSex={3}\r\nPatientAge={4}\r\nStudyDescription={5}\r\nStudyDate={6}\r\nStudyTime={7}\r\nBodyPart=HEAD\r\nModality=CT";

                                                                    // DateTime.Parse uses the current culture. An
                                                                    // unparsable study date or birth date throws, which
                                                                    // sends control to the catch below, so no row is
                                                                    // added.
                                                                    DateTime dtStudy = DateTime.Parse(ls_receive[1].ToString());
                                                                    var dt1 = dtStudy.ToString("yyyyMMdd");
                                                                    // "HH" gives a 24-hour clock, so an afternoon time
                                                                    // such as 14:05:00 is written as 140500.
                                                                    var dt2 = dtStudy.ToString("HHmmss");
                                                                    // The placeholders are filled in this order: {0} is
                                                                    // key 2, {1} the name, {2} the birth date as
                                                                    // yyyyMMdd (for example "1980-03-07" gives
                                                                    // "19800307"), {3} the sex, {4} the age, {5} the
                                                                    // diagnosis, {6} the study date and {7} the study
                                                                    // time. The sex becomes "M" or "F" when it equals
                                                                    // one of two fixed strings, and "O" for anything
                                                                    // else.
                                                                    template = string.Format(template, ls_receive[8].ToString(), ls_receive[2].ToString(), DateTime.Parse(ls_receive[3].ToString()).ToString("yyyyMMdd"), (ls_receive[4].ToString().CompareTo("남성").Equals(0)) ? "M" : (ls_receive[4].ToString().CompareTo("여성").Equals(0)) ? "F" : "O", ls_receive[5].ToString(), ls_receive[11].ToString(), dt1, dt2);
                                                                    string sFilePath = string.Format("{0}\\info.txt", sFolder);
                                                                    // Encoding.Default writes the text in the system's
                                                                    // default encoding, and WriteAllText replaces any
                                                                    // existing info.txt.
                                                                    File.WriteAllText(sFilePath, template, Encoding.Default);

                                                                    // Unlike the image branches, the path saved here is
                                                                    // the folder itself, not a single file. The save
                                                                    // result is merged into the carried CResult.
                                                                    ret_receive.AddResult(JobAssist.SaveAccDB("SQL_UpdSendPath", ls_receive[7].ToString(), sFolder));
                                                                    if (ret_receive.IsSucceed)
                                                                    {
                                                                        NameValueCollection values = new NameValueCollection();
                                                                        values.Add("H2KEY1", ls_receive[7].ToString());
                                                                        values.Add("H2KEY2", ls_receive[8].ToString());
                                                                        values.Add("H2KEY3", ls_receive[9].ToString());
                                                                        values.Add("H2PATH", ls_receive[10].ToString());
                                                                        values.Add("H2DIAG", ls_receive[11].ToString());
                                                                        values.Add("H2RSLT", ls_receive[12].ToString());
                                                                        values.Add("H2PTIO", ls_receive[13].ToString());
                                                                        values.Add("H2PTNE", ls_receive[14].ToString());
                                                                        // The entry is added from the continuation's
                                                                        // thread-pool thread, not the UI thread, and only
                                                                        // when the carried result is still successful.
                                                                        JobAssist.SendListAdd(values);
                                                                    }
                                                                    else
                                                                        this.Invoke(new Action(() => JobAssist.ShowResult(ret_receive)));
                                                                    // m_sProgress is cleared and m_bComplete set only
                                                                    // after the study is fully handled. The catch below
                                                                    // sets m_bComplete too, so every path through the
                                                                    // continuation ends with it true.
                                                                    m_sProgress = "";
                                                                    m_bComplete = true;
                                                                }
                                                                catch (Exception ex)
                                                                {
                                                                    m_bComplete = true;
                                                                    ret_receive.AddError("Sendlist Error", ex.Message);
                                                                    this.Invoke(new Action(() => JobAssist.ShowResult(ret_receive)));
                                                                }
                                                            });
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            // This catch only covers errors raised while the
                                                            // worker and tasks are being started. Errors inside
                                                            // the tasks are handled in their own catch blocks.
                                                            ret.AddError("ExtractError", "chart=" + sKey2 + ",filename(studydate)=" + sKey1 + ",message=" + ex.Message);
                                                        }
                                                    }
                                                }
                                                #endregion
                                                break;
                                            default: // X-Ray
                                                #region "X-Ray"
                                                // For X-Ray studies, the matched files are first
                                                // checked for the data-error rule described below.
                                                // After that, at most one image file is converted
                                                // and sent.
                                                if (esserFiles.Count() > 0)
                                                {
                                                    // This list holds the files whose
                                                    // third underscore-separated part does not start
                                                    // with "0000". Any such file marks the study as a
                                                    // data error. A name with fewer than two underscores
                                                    // throws here.
                                                    var datedFiles = esserFiles.Where(x => !x.Split('_')[2].Substring(0, 4).CompareTo("0000").Equals(0)).ToList();
                                                    // One file whose third part does not start with
                                                    // "0000" is enough to reject the whole study with a
                                                    // "DBError", and no file of that study is converted.
                                                    if (datedFiles.Count() > 0)
                                                    {
                                                        ret.AddError("DBError", "chart=" + sKey2 + ",filename(studydate)=" + sKey1);
                                                    }
                                                    else
                                                    {
                                                        // Files that are not images are skipped with
                                                        // continue. The first image found is converted and
                                                        // the loop then breaks, so each study sends a single
                                                        // image.
                                                        foreach (var filePath in esserFiles)
                                                        {
                                                            FileInfo fi = new FileInfo(filePath);
                                                            // Only the first 8 bytes are read. A shorter file
                                                            // leaves the rest of the buffer as zeros, and those
                                                            // zeros take part in the comparison.
                                                            FileStream tmpFs = fi.OpenRead();
                                                            byte[] FileDateHeader = new byte[8];
                                                            tmpFs.Read(FileDateHeader, 0, 8);
                                                            // The header is compared against six fixed byte
                                                            // prefixes of different lengths. Matching any one of
                                                            // them marks the file as an image.
                                                            byte[][] SysArray = new byte[6][];
                                                            SysArray[0] = new byte[] { 0xFF, 0xD8, 0xFF, 0xE0 };
                                                            SysArray[1] = new byte[] { 0x47, 0x49, 0x46 };
                                                            SysArray[2] = new byte[] { 0x49, 0x49, 0x2A };
                                                            SysArray[3] = new byte[] { 0x4D, 0x4D, 0x2A };
                                                            SysArray[4] = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
                                                            SysArray[5] = new byte[] { 0x42, 0x4D };

                                                            tmpFs.Close();
                                                            bool bImageFile = false;
                                                            foreach (byte[] sysChk in SysArray)
                                                            {
                                                                // Take(sysChk.Length) compares only as many leading
                                                                // bytes as the prefix has. A 2-byte prefix therefore
                                                                // checks just the first two bytes of the header.
                                                                if (sysChk.SequenceEqual(FileDateHeader.Take(sysChk.Length)))
                                                                {
                                                                    bImageFile = true;
                                                                    break;
                                                                }
                                                            }

                                                            if (bImageFile)
                                                            {
                                                                string sOriginFile = filePath;
                                                                string filename2 = fi.Name;
                                                                if (File.Exists(sOriginFile))
                                                                {
                                                                    try
                                                                    {
                                                                        // The file is loaded with Image.FromFile and saved
                                                                        // again as JPEG. The new name keeps the text before
                                                                        // the first dot, so "a.b.png" becomes "a.jpg".
                                                                        System.Drawing.Image im = Image.FromFile(sOriginFile);
                                                                        string[] tmp = filename2.Split('.');
                                                                        if (tmp.Count() > 0)
                                                                            filename2 = tmp[0] + ".jpg";
                                                                        else
                                                                            filename2 += ".jpg";
                                                                        string sToFile = string.Format("{0}\\{1}", sFolder, filename2);

                                                                        im.Save(sToFile, ImageFormat.Jpeg);
                                                                        im.Dispose();
                                                                        // The study-type letter picks the modality text
                                                                        // passed to CreateDicomFile. "P", "C", "s" and "i"
                                                                        // are matched case-sensitively, and any other letter
                                                                        // leaves "-".
                                                                        var modality = "-";
                                                                        switch (sStudyType)
                                                                        {
                                                                            case "P":
                                                                                modality = "PX";
                                                                                break;
                                                                            case "C":
                                                                                modality = "CEPH";
                                                                                break;
                                                                            case "s":
                                                                                modality = "DX";
                                                                                break;
                                                                            case "i":
                                                                                modality = "IO";
                                                                                break;
                                                                            default:
                                                                                break;
                                                                        }

                                                                        // The watcher is pointed at the study folder, with a
                                                                        // trailing backslash, before the wait task is
                                                                        // queued. The CreateDicomFile call below writes into
                                                                        // that same folder.
                                                                        fsw_dicom.Path = sFolder + @"\";
                                                                        List<Object> ls = new List<object>();
                                                                        // These positions are read back in the continuation:
                                                                        // 0 is the row index, 1 the row count, 2 the JPEG
                                                                        // path, 3 ret, 4 to 6 the keys, 7 the folder, 8 the
                                                                        // diagnosis, and 9 to 11 the result, PTIO and PTNE.
                                                                        ls.AddRange(new object[] { i, dt.Rows.Count, sToFile, ret, sKey1, sKey2, sKey3, sFolder, sDiag, sResult, sPTIO, sPTNE });
                                                                        m_bComplete = false;
                                                                        // The wait is queued before CreateDicomFile is
                                                                        // called, so that a file created in the folder can
                                                                        // end it.
                                                                        Task task = Task.Factory.StartNew(o =>
                                                                        {
                                                                            try
                                                                            {
                                                                                // WaitForChanged blocks the pool thread until a file
                                                                                // is created in the folder or until 60000 ms (60
                                                                                // seconds) have passed.
                                                                                var changedResult = fsw_dicom.WaitForChanged(WatcherChangeTypes.Created, 60000);
                                                                                if (changedResult.TimedOut)
                                                                                {
                                                                                    // A timeout is only shown on the UI thread through
                                                                                    // Invoke. The continuation still runs afterwards,
                                                                                    // saves the JPEG path and can add the row.
                                                                                    this.Invoke(new Action(() => JobAssist.ShowResult("Timeout occurred", "chart=" + sKey2 + ",filename(studydate)=" + sKey1, false)));
                                                                                    m_bComplete = true;
                                                                                }
                                                                            }
                                                                            catch (Exception ex)
                                                                            {
                                                                                m_bComplete = true;
                                                                                if (ret == null) ret = new CResult();
                                                                                ret.AddError("Detect File Error", ex.Message);
                                                                            }
                                                                        }, ls);
                                                                        task.ContinueWith(t =>
                                                                        {
                                                                            List<Object> ls_receive = (t.AsyncState) as List<Object>;
                                                                            CResult ret_receive = ls_receive[3] as CResult;
                                                                            if (ret_receive.Messages == null) ret_receive = new CResult();
                                                                            try
                                                                            {
                                                                                // The progress text uses the stored row index and
                                                                                // count. It always shows "Image:1/1", because only
                                                                                // one image per study reaches this point.
                                                                                this.Invoke(new Action(() => SendListMsg(0, string.Format("Study:{0}/{1} Image:{2}/{3}", (int)ls_receive[0] + 1, (int)ls_receive[1], 1, 1))));
                                                                                // The path saved here is the JPEG path, not the
                                                                                // folder. A failed save is merged into the carried
                                                                                // result, and that keeps the row off the list.
                                                                                CResult retSave = JobAssist.SaveAccDB("SQL_UpdSendPath", ls_receive[4].ToString(), ls_receive[2].ToString());
                                                                                if (retSave.IsFailed)
                                                                                {
                                                                                    ret_receive.AddResult(retSave);
                                                                                }
                                                                                if (ret_receive.IsSucceed)
                                                                                {
                                                                                    NameValueCollection values = new NameValueCollection();
                                                                                    values.Add("H2KEY1", ls_receive[4].ToString());
                                                                                    values.Add("H2KEY2", ls_receive[5].ToString());
                                                                                    values.Add("H2KEY3", ls_receive[6].ToString());
                                                                                    values.Add("H2PATH", ls_receive[7].ToString());
                                                                                    values.Add("H2DIAG", ls_receive[8].ToString());
                                                                                    values.Add("H2RSLT", ls_receive[9].ToString());
                                                                                    values.Add("H2PTIO", ls_receive[10].ToString());
                                                                                    values.Add("H2PTNE", ls_receive[11].ToString());
                                                                                    JobAssist.SendListAdd(values);
                                                                                }
                                                                                else
                                                                                    this.Invoke(new Action(() => JobAssist.ShowResult(ret_receive)));
                                                                                ret_receive.Dispose();
                                                                                ret_receive = null;
                                                                                m_bComplete = true;
                                                                            }
                                                                            catch (Exception ex)
                                                                            {
                                                                                m_bComplete = true;
                                                                                ret_receive.AddError("Sendlist Error", ex.Message);
                                                                                this.Invoke(new Action(() => JobAssist.ShowResult(ret_receive)));
                                                                            }
                                                                        });

                                                                        // Called on the calling thread after the wait is
                                                                        // queued. It receives the folder, the JPEG path,
                                                                        // "1", the study date, the diagnosis, the name, key
                                                                        // 2, the birth date, two flags from comparing the
                                                                        // sex with two fixed strings, and the modality text.
                                                                        ucCreateDcm.CreateDicomFile(sFolder, sToFile, "1", sSTUDYDATE, sDiag, sPTNM2, sKey2, sPABD, sPAS.CompareTo("남성").Equals(0), sPAS.CompareTo("여성").Equals(0), modality);
                                                                    }
                                                                    catch (Exception ex)
                                                                    {
                                                                        // A conversion or call failure adds an error and
                                                                        // stops the file loop for this study. Tasks that
                                                                        // were already queued keep running.
                                                                        ret.AddError("[오류]FileCopy :" + ex.Message, "");
                                                                        break;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    ret.AddWarning("파일이 존재하지 않습니다.", "File:" + sOriginFile);
                                                                    break;
                                                                }
                                                            }
                                                            else
                                                                continue;
                                                            // Reached only after the first image file has been
                                                            // handled, so the loop ends after one conversion.
                                                            break;
                                                        }
                                                    }
                                                }
                                                #endregion
                                                break;
                                        }
                                        #endregion
                                    }
                                }
                            }
                            else
                            {
                                // A successful load without a table shows a count of 0 and adds
                                // the "no data" information message.
                                SendListMsg(0, "");
                                ret.AddInformation("검색된 자료가 없습니다.", "Send");
                            }
                        }
                        else
                        {
                            // A failed load shows -1. Its errors are already in ret and are shown
                            // by the final check.
                            SendListMsg(-1, "");
                        }
                        break;
                    // This target needs no file work. The loaded table replaces SendList as it is,
                    // and its count is shown.
                    case JobAssist.enTarget.UBCare: // PACSPlus_유비케어 핸드류 V1A1
                        {
                            JobAssist.SendList.Clear();
                            ret = JobAssist.LoadAccDB("SQL_SelSend1");
                            if (ret.IsSucceed)
                            {
                                if (ret.DataStyle == CResult.enDataStyle.Table)
                                {
                                    JobAssist.SendList = ret.Data as DataTable;
                                    SendListMsg(JobAssist.SendListCount, "");
                                }
                                else
                                {
                                    SendListMsg(0, "");
                                    ret.AddInformation("검색된 자료가 없습니다.", "Send");
                                }
                            }
                            else
                            {
                                SendListMsg(-1, "");
                            }
                        }
                        break;
                    // For this target, each row's columns are copied into an entry with fixed
                    // keys, and some sites first append a diagnosis fetched per study.
                    case JobAssist.enTarget.GePacs:
                    {
                        JobAssist.SendList.Clear();
                        ret = JobAssist.LoadAccDB("SQL_SelSend1");
                        if (ret.IsSucceed)
                        {
                            if (ret.DataStyle == CResult.enDataStyle.Table)
                            {
                                DataTable dt = ret.Data as DataTable;

                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    DataRow dr = dt.Rows[i];
                                    string sKey1 = dr["H2KEY1"].ToString().Trim();                    //H2KEY1    // 단수,복수 처리
                                    string sACCNO = dr["ACCNO"].ToString().Trim();                        //ACCNO        
                                    string sSTDDT = dr["STDDT"].ToString().Trim();                        //STDDT      
                                    string sPATID = dr["PATID"].ToString().Trim();                        //PATID        // H2KEY2
                                    string sDiag = dr["H2DIAG"].ToString().Trim();                    //H2DIAG    
                                    string sKey3 = dr["H2KEY3"].ToString().Trim();                    //H2KEY3    
                                    string sPath = dr["H2PATH"].ToString().Trim();                    //H2PATH    
                                    string sPATNM = dr["PATNM"].ToString().Trim();                        //PATNM        
                                    string sSTDVL = dr["STDVL"].ToString().Trim();                        //STDVL        
                                    string sMODNM = dr["MODNM"].ToString().Trim();                        //MODNM        
                                    string sBDYNM = dr["BDYNM"].ToString().Trim();                        //BDYNM        
                                    string sSTDID = dr["STDID"].ToString().Trim();                        //STDID        
                                    string sResult = dr["H2RSLT"].ToString().Trim();                  //H2RSLT    
                                    string sStatusNm = dr["H2JUNM"].ToString().Trim();                    //H2JUNM    
                                    string sReportDtm = dr["H2RSDT"].ToString().Trim();                   //H2RSDT        
                                    string H2CDT = "";
                                    string H2CTM = "";
                                    // STDDT is split only when it has exactly 14 characters. Its
                                    // first 8 become H2CDT and its last 6 become H2CTM. Any other
                                    // length leaves both empty, and a 14-character value that is
                                    // not a valid yyyyMMddHHmmss throws from ParseExact.
                                    if (sSTDDT.Length.Equals(14))
                                    {
                                        DateTime dtStdDate = DateTime.ParseExact(sSTDDT, "yyyyMMddHHmmss", null);
                                        H2CDT = dtStdDate.ToString("yyyyMMdd");
                                        H2CTM = dtStdDate.ToString("HHmmss");
                                    }

                                    // Only the site code tested here fetches an extra diagnosis,
                                    // and only for rows where ACCNO, STDDT and PATID are all
                                    // present.
                                    if (Properties.Settings.Default.HospitalCode.Equals("WSCH"))
                                    {
                                        if (!sACCNO.Equals("") && !sSTDDT.Equals("") && !sPATID.Equals(""))
                                        {
                                            // ret is overwritten by this call, so its outcome
                                            // decides whether the loop goes on.
                                            ret = GetDiagnosisWSCH(sPATID, sACCNO, sSTDDT);
                                            if (ret.IsSucceed)
                                            {
                                                string sRESULT = "";
                                                if (ret.Data != null)
                                                {
                                                    sRESULT = ret.Data.ToString().Trim();

                                                    // A non-empty fetched result is appended to the
                                                    // diagnosis after a CRLF. Diagnosis "A" with result
                                                    // "B" becomes "A\r\nB", and an empty diagnosis
                                                    // becomes just "B". The row's H2DIAG is updated too.
                                                    if (sRESULT != "")
                                                    {
                                                        if (!sDiag.Equals(""))
                                                        {
                                                            sDiag += "\r\n";
                                                        }

                                                        sDiag += sRESULT;

                                                        dr["H2DIAG"] = sDiag;
                                                    }
                                                }


                                            }
                                            else
                                            {
                                                // A failed fetch ends the whole row loop. The rows
                                                // after it are not added, and the failure is shown
                                                // by the final check.
                                                break;  // 실패시 중단
                                            }
                                        }
                                    }

                                    // H2PTIO and H2PTNE are always "O" and "N" for this target,
                                    // whatever the row holds.
                                    NameValueCollection values = new NameValueCollection();
                                    values.Add("H2KEY1", sKey1);                                     // 단수,복수 처리
                                    values.Add("H2KEY2", sPATID);
                                    values.Add("H2KEY3", sKey3);
                                    values.Add("H2PATH", sPath);
                                    values.Add("H2DIAG", sDiag);
                                    values.Add("H2PTIO", "O");                                        // 기존 : 입원 - H2PTIO=%s, I=O
                                    values.Add("H2PTNE", "N");                                        // H2PTNE  (신환 N, 재진 E)

                                    values.Add("H2PID", sPATID);                                      // 수신 Patient ID
                                    values.Add("H2PNM", sPATNM);                                      // 수신 Patient 명
                                    values.Add("STDVL", sSTDVL);                                      // 수신 Accession Number
                                    values.Add("MODNM", sMODNM);                                      // 수신 검사 Modality - DX,CR,CT,US
                                    values.Add("BDYNM", sBDYNM);                                      // 수신 검사부위 - 한글
                                    values.Add("STDID", sSTDID);                                      // 수신 Study Instance UID
                                    values.Add("ACCNO", sACCNO);                                      // 수신 접수번호
                                    values.Add("H2CDT", H2CDT);                                       // 수신 검사일(촬영일, 수신 STUDY_DATE )
                                    values.Add("H2CTM", H2CTM);
                                    values.Add("H2RSLT", sResult);                                    // 수신 결과상태
                                    values.Add("H2JUNM", sStatusNm);                                  // 수신 상태
                                    values.Add("H2RSDT", sReportDtm);

                                    // ret now holds the SendListAdd result. The first failure
                                    // stops the loop, and earlier rows stay on the list.
                                    ret = JobAssist.SendListAdd(values);

                                    if (ret.IsFailed)
                                    {
                                        break;
                                    }
                                }

                                // AcceptChanges commits the H2DIAG edits on the loaded table, and
                                // it runs even after a break.
                                dt.AcceptChanges();

                                // The count is shown only when the last operation in the loop
                                // succeeded.
                                if (ret.IsSucceed)
                                {
                                    SendListMsg(JobAssist.SendListCount, "");
                                }
                            }
                            else
                            {
                                SendListMsg(0, "");
                                ret.AddInformation("검색된 자료가 없습니다.", "Send");
                            }
                        }
                        else
                        {
                            SendListMsg(-1, "");
                        }
                    }
                    break;
                    // This target does not clear SendList. It makes sure the StudyFolder setting
                    // exists, takes the first *.xml file returned by GetFiles, passes its bare
                    // name to XmlDocCall, and then lets RaySendList build the result. With no xml
                    // file, nothing happens.
                    case JobAssist.enTarget.Ray: // Ray 핸드류  V1
                        {
                            if (!Directory.Exists(Properties.Settings.Default.StudyFolder))
                            {
                                Directory.CreateDirectory(Properties.Settings.Default.StudyFolder);
                            }

                            string[] files = Directory.GetFiles(Properties.Settings.Default.StudyFolder, "*.xml");
                            if (files.Count() > 0)
                            {
                                string filename = Path.GetFileName(files[0]);
                                XmlDocCall(filename);
                                ret = RaySendList();
                            }
                        }
                        break;
                    // For this target, rows load from the local DB, rows whose folder is empty are
                    // removed, and some sites are sorted by file count.
                    case JobAssist.enTarget.AsanYD:
                        {
                            JobAssist.SendList.Clear();
                            ret = JobAssist.LoadLocalDB("SQL_SelSend1");
                            if (ret.IsSucceed)
                            {
                                if (ret.DataStyle == CResult.enDataStyle.Table)
                                {
                                    int iEmptyCount = 0;
                                    string sEmptyList = "";
                                    DataTable dtTemp = ret.Data as DataTable;
                                    // Rows are walked from last to first so that a Delete, which
                                    // can remove a row outright, does not shift the indexes still
                                    // to be visited.
                                    for (int i = dtTemp.Rows.Count - 1; i >= 0; i--)
                                    {
                                        DataRow dr = dtTemp.Rows[i];
                                        string sH2PATH = dr["H2PATH"].ToString();
                                        if (Directory.Exists(sH2PATH))
                                        {
                                            // GetFiles with "*" counts only the files directly in
                                            // the folder. A folder holding only subfolders counts
                                            // as empty.
                                            int iFileCount = Directory.GetFiles(sH2PATH, "*").Length;
                                            if (iFileCount.Equals(0))       // EMPTY 폴더인 경우
                                            {
                                                string sH2KEY1 = dr["H2KEY1"].ToString();
                                                sEmptyList += sH2KEY1 + "\r\n";
                                                iEmptyCount++;
                                                dr.Delete();
                                            }
                                            else if (Properties.Settings.Default.HospitalCode != "GR")     // GR이 아닌경우는 파일갯수를 가지고 정렬하는 함수 입니다.
                                            {
                                                // FILECOUNT is written only for sites other than GR,
                                                // the same sites that are sorted below, so the query
                                                // must return that column for them.
                                                dr["FILECOUNT"] = iFileCount;
                                            }
                                        }
                                        else
                                        {
                                            // A path that does not exist is reported with the
                                            // empty folders, but its row is not deleted and stays
                                            // in the list without a FILECOUNT.
                                            string sH2KEY1 = dr["H2KEY1"].ToString();
                                            sEmptyList += sH2KEY1 + "\r\n";
                                            iEmptyCount++;
                                            continue;
                                        }
                                    }
                                    if (iEmptyCount > 0)
                                    {
                                        // The keys are written to the log with CRLF between them.
                                        // The on-screen text removes the CRLFs, so the keys run
                                        // together there.
                                        CLogFile.SetEmptyFolder(sEmptyList);
                                        JobAssist.ShowResult("빈폴더가 존재합니다.", sEmptyList.Replace("\r\n", ""), false);
                                    }
                                    // Rows marked as deleted leave the table here. Sites other than
                                    // GR are sorted by file count, smallest first, and GR keeps the
                                    // query order.
                                    dtTemp.AcceptChanges();
                                    if (Properties.Settings.Default.HospitalCode != "GR")     // GR이 아닌경우는 파일갯수를 가지고 정렬하는 함수 입니다.
                                    {
                                        DataView dataView = dtTemp.DefaultView;
                                        // Sorting gives a new table ordered by file count. For
                                        // example, counts 5, 2 and 9 come out as 2, 5, 9.
                                        dataView.Sort = "FILECOUNT ASC";
                                        dtTemp = dataView.ToTable();
                                    }

                                    // SendList is replaced with the filtered table, which for
                                    // non-GR sites is also the sorted one, and the new count is
                                    // shown.
                                    JobAssist.SendList = dtTemp;
                                    SendListMsg(JobAssist.SendListCount, "");
                                }
                                else
                                {
                                    SendListMsg(0, "");
                                    ret.AddInformation("검색된 자료가 없습니다.", "Send");
                                }
                            }
                            else
                            {
                                SendListMsg(-1, "");
                            }
                        }
                        break;
                    // Same handling as the whole-table case above, but the rows are read with
                    // LoadLocalDB instead of LoadAccDB.
                    case JobAssist.enTarget.KCCH:
                        {
                            JobAssist.SendList.Clear();
                            ret = JobAssist.LoadLocalDB("SQL_SelSend1");
                            if (ret.IsSucceed)
                            {
                                if (ret.DataStyle == CResult.enDataStyle.Table)
                                {
                                    JobAssist.SendList = ret.Data as DataTable;
                                    SendListMsg(JobAssist.SendListCount, "");
                                }
                                else
                                {
                                    SendListMsg(0, "");
                                    ret.AddInformation("검색된 자료가 없습니다.", "Send");
                                }
                            }
                            else
                            {
                                SendListMsg(-1, "");
                            }
                        }
                        break;
                    // The helper builds its own result and does its own list handling. This case
                    // does not clear SendList first.
                    case JobAssist.enTarget.TechheimOracle:
                        ret = LoadSendList_TechheimOracle();
                        break;
                    // Nothing is loaded for this target. ret stays empty and SendList is left as
                    // it was.
                    case JobAssist.enTarget.NCC:
                        break;
                    case JobAssist.enTarget.FUJI:                                               // 후지필름 핸드류 V1
                        ret = LoadSendList_Fuji();
                        break;
                    // The table from LoadLocalDB replaces SendList as it is. A load without a
                    // table counts as "no data".
                    case JobAssist.enTarget.BRASADEX:
                        JobAssist.SendList.Clear();
                        ret = JobAssist.LoadLocalDB("SQL_SelSend1");
                        if (ret.IsSucceed)
                        {
                            if (ret.DataStyle == CResult.enDataStyle.Table)
                            {
                                JobAssist.SendList = ret.Data as DataTable;
                                SendListMsg(JobAssist.SendListCount, "");
                            }
                            else
                            {
                                SendListMsg(0, "");
                                ret.AddInformation("검색된 자료가 없습니다.", "Send");
                            }
                        }
                        else
                        {
                            SendListMsg(-1, "");
                        }
                        break;
                    // Same whole-table load as the case above.
                    case JobAssist.enTarget.HDXMSSQL:   // 바텍 XMPP 핸드류 V1
                        JobAssist.SendList.Clear();
                        ret = JobAssist.LoadLocalDB("SQL_SelSend1");
                        if (ret.IsSucceed)
                        {
                            if (ret.DataStyle == CResult.enDataStyle.Table)
                            {
                                JobAssist.SendList = ret.Data as DataTable;
                                SendListMsg(JobAssist.SendListCount, "");
                            }
                            else
                            {
                                SendListMsg(0, "");
                                ret.AddInformation("검색된 자료가 없습니다.", "Send");
                            }
                        }
                        else
                        {
                            SendListMsg(-1, "");
                        }
                        break;
                    // The list is cleared here, then filled by LoadSendListFromOracle, whose
                    // result becomes ret.
                    case JobAssist.enTarget.Dirams:
                        JobAssist.SendList.Clear();
                        ret = LoadSendListFromOracle();
                        break;
                    // Both of these cases clear the list first and leave the rest to their own
                    // helper.
                    case JobAssist.enTarget.TechheimMssql:  // 테크하임 MSSQL 후송송신 핸드류
                        JobAssist.SendList.Clear();
                        ret = LoadSendList_TechheimMssql();
                        break;
                    case JobAssist.enTarget.TechheimMssqlOld:
                        JobAssist.SendList.Clear();
                        ret = LoadSendList_TechheimMssqlOld();
                        break;
                    // These targets have no send list here. ret stays empty, so nothing is shown.
                    case JobAssist.enTarget.SynergyDental://시너지덴탈 핸드류
                        break;
                    case JobAssist.enTarget.SynergyMedical:
                        break;
                    // Delegates without clearing SendList. The helper's result replaces ret.
                    case JobAssist.enTarget.SCH:
                        ret = LoadSendList_DongEunIT();
                        break;
                    case JobAssist.enTarget.KAHP:
                        break;
                    default:
                        // An unknown target only gets a warning. It is shown by the final check
                        // only if CResult counts a warning as a failure.
                        ret.AddWarning("Target이 설정되지 않았습니다.", "Target속성에 업체 또는 병원코드를 등록하십시요");
                        break;
                }
            }
            // Only a failed result is shown. Information from "no data" is dropped unless IsFailed
            // counts it.
            if (ret.IsFailed)
            {
                JobAssist.ShowResult(ret);
            }
            // ret is disposed and cleared when the method ends, on every path, including the ones
            // where tasks started above still hold it.
            ret.Dispose();
            ret = null;
        }
    }
}
