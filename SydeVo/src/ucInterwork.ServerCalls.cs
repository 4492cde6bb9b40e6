/*
 * Handles three kinds of server work for the control: uploading a case folder's image files,
 * resending stored results as approved opinions, and connecting to or disconnecting from a local
 * remoting host. SetFileAttachment collects the images and passes one shared CResult to
 * SendFileToServer for each file, so every upload error ends up in a single result that is shown
 * once at the end. SendOldResult reads stored rows, looks up each row's case id with one server
 * call, then posts the opinion with a second call. RunClient keeps the remote proxy in the
 * m_RClass field, and the key returned by a connect call must be passed back to disconnect.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using RemoteClass;
using Newtonsoft.Json.Linq;
using System.Collections.Specialized;
using System.Net.Http;

namespace SydeVo
{
    public partial class ucInterwork : UserControl
    {
        #region 기능

        /// <summary>
        /// Only top-level .jpg files and then .png files are collected. A missing folder is handled
        /// like an empty one and records an information entry instead of uploading anything. The
        /// result is shown only when IsFailed is true.
        /// </summary>
        private void SetFileAttachment(string sToken, string sCaseId, string sFolderPath)
        {
            CResult cr = new CResult();
            List<string> lstFiles = new List<string>();

            if (Directory.Exists(sFolderPath) == true)
            {
                lstFiles.AddRange(Directory.GetFiles(sFolderPath, "*.jpg", SearchOption.TopDirectoryOnly));
                lstFiles.AddRange(Directory.GetFiles(sFolderPath, "*.png", SearchOption.TopDirectoryOnly));

            }

            // For example, a folder with two jpg files and one png file produces three separate
            // POST requests, with the jpg files sent first.
            if (lstFiles.Count > 0)
            {
                string curl = Properties.Settings.Default.ServerURL;

                for(int i = 0;i < lstFiles.Count; i++)
                {
                    SendFileToServer(curl, lstFiles[i], sCaseId, sToken, cr);
                }
            }
            else
            {
                cr.AddInformation("첨부파일이 존재하지 않습니다.", string.Format("{0} : {1}", sCaseId, sFolderPath));
            }

            if (cr.IsFailed == true)
            {
                JobAssist.ShowResult(cr);
            }

            cr.Dispose();
            cr = null;
        }

        /// <summary>
        /// Posts one file as multipart form data under the field name "files". A send error or an
        /// error status is added to the caller's result, and the loop in SetFileAttachment keeps
        /// going after a failed file.
        /// </summary>
        private void SendFileToServer(string sBaseUrl, string fileFullPath, string sCaseId, string sToken, CResult cr)
        {
            // With case id 42, the address becomes
            // "{ServerURL}/attachment/42/requestor?encoded=false".
            string sServerURL = string.Format("{0}/attachment/{1}/requestor?encoded=false", sBaseUrl, sCaseId);

            FileInfo fi = new FileInfo(fileFullPath);
            
            string fileName = fi.Name;
            // The whole file is read into memory before the try block, so a read error here is not
            // added to cr and passes up to SetFileAttachment.
            byte[] bytes = File.ReadAllBytes(fi.FullName);

            Uri uri = new Uri(sServerURL);
            HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, uri);

            // Turning off Expect: 100-continue sends the body at once instead of waiting for the
            // server to approve the headers.
            message.Headers.ExpectContinue = false;
            message.Headers.Add("token", sToken);

            // The fixed boundary string separates the parts of the multipart body.
            MultipartFormDataContent form = new MultipartFormDataContent("----MyGreatBoundary");

            ByteArrayContent baContent = new ByteArrayContent(bytes);
            baContent.Headers.Add("Content-Type", "application/octet-stream");

            form.Add(baContent, "files", fileName);
            message.Content = form;

            HttpClient httpClient = new HttpClient();

            try
            {
                // Reading .Result blocks the calling thread until the whole response has been
                // read. Send failures are wrapped in an AggregateException, which GetBaseException
                // unwraps below so cr gets the inner message.
                var task = httpClient.SendAsync(message, HttpCompletionOption.ResponseContentRead, CancellationToken.None);

                var result = task.Result;
                var statusCode = result.StatusCode;
                // A non-success status is recorded as, for example, "404 : NotFound", and the
                // method then goes on to read the body.
                if (!result.IsSuccessStatusCode) cr.AddError("Attachment : " + fileName, string.Format("{0} : {1}", (int)statusCode, statusCode));

                var content = result.Content;

                if (content != null)
                {
                    var readTask = content.ReadAsStringAsync();
                    string sBody = readTask.Result;
                }

                result.Dispose();
            }
            catch (Exception ex)
            {
                cr.AddError("Attachment : " + fileName, ex.GetBaseException().Message);
            }
            finally
            {
                // Runs on both success and failure, so the request with its form content and the
                // client are always released.
                message.Dispose();
                httpClient.Dispose();
            }
        }


        private void SendOldResult()
        {
            // Selects only rows with GUBN 'E', oldest study first. The aliases rename the columns
            // to the names read below.
            string sql = " Select UID,  EXAM_ID As H2KEY1, PATH As H2PATH, GUBN As H2KEY3, DIAG As H2DIAG, IO As H2PTIO, EMGY As H2PTNE, JUNM As H2JUNM, RSLT As H2RSLT, RSDT As H2RSDT, ACCESSION_NUMBER As ACCNO, STUDY_DTTM As STDDT, PATIENT_ID As PATID, STUDY_INSTANCE_UID As STDID, PATIENT_NAME As PATNM, MODALITY_CODE As MODNM, PROCEDURE_DESC As STDVL, BODY_PART As BDYNM From temp Where GUBN='E' Order By STUDY_DTTM Asc ";

            CResult cr = JobAssist.LoadAccDB2(sql);

            if (cr.IsSucceed == true)
            {
                DataTable dt = cr.Data as DataTable;
                // Shows the number of loaded rows before any row is processed.
                MessageBox.Show("Loaded : " + dt.Rows.Count);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];

                    string sKey = dr["UID"].ToString();
                    string sResult = dr["H2RSLT"].ToString();
                    string sDoctor = dr["H2JUNM"].ToString();

                    //Result가 있다면

                    if (sResult.Length > 2)
                    {
                        // Only rows whose result text is longer than two characters get here, so a
                        // value such as "OK" is skipped. The row's UID is sent as reqid, and the
                        // JSON reply's "id" field is used as the case id.
                        NameValueCollection _header = new NameValueCollection() { { "token", JobAssist.ServerToken }, { "reqid", sKey } };
                        cr = JobAssist.GetServerValue("URL_REQUEST", _header);

                        if (cr.IsSucceed == true)
                        {
                            JObject j = cr.Data as JObject;

                            string sCaseId = j["id"].ToString();

                            // Merging the single-property objects builds the body {token,
                            // isApproved: true, isExternalOpinion: true, opinion: {caseId,
                            // conclusion, approver}}.
                            JObject jObj = new JObject();
                            JObject jHeaderSub1 = new JObject() { { "token", JobAssist.ServerToken } };
                            JObject jHeaderSub2 = new JObject() { { "isApproved", true } };
                            JObject jHeaderSub3 = new JObject() { { "isExternalOpinion", true } };

                            jObj.Merge(jHeaderSub1);
                            jObj.Merge(jHeaderSub2);
                            jObj.Merge(jHeaderSub3);

                            JObject jOpinion = new JObject();
                            JObject jOpinionSub1 = new JObject() { { "caseId", sCaseId } };
                            JObject jOpinionSub2 = new JObject() { { "conclusion", sResult} };
                            JObject jOpinionSub3 = new JObject() { { "approver", sDoctor } };

                            jOpinion.Merge(jOpinionSub1);
                            jOpinion.Merge(jOpinionSub2);
                            jOpinion.Merge(jOpinionSub3);

                            jObj.Add("opinion", jOpinion);

                            // cr is replaced for each row, so each row's outcome is checked and
                            // shown on its own below, and a failed row does not stop the loop.
                            cr = JobAssist.GetServerValue("URL_Opinion", jObj);
                        }
                        else
                        {
                            cr.AddWarning("이전 판독정보가 없습니다.", sKey);
                        }

                        if (cr.IsFailed == true)
                        {
                            JobAssist.ShowResult(cr);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// With conn true, this gets a proxy to the host on localhost at the configured HostPort,
        /// registers as a linked client, and returns the key through clientKey. With conn false, it
        /// unregisters that key and clears m_RClass. Errors are shown in a message rather than
        /// thrown.
        /// </summary>
        private bool RunClient(bool conn, ref string clientKey)
        {
            bool bResult = false;

            try
            {
                if (conn == true)
                {
                    string remoteName = string.Format("tcp://localhost:{0}/Agent", Properties.Settings.Default.HostPort);

                    // Activator.GetObject only creates the proxy. A host that cannot be reached
                    // surfaces on the ClientAdd call, and that exception is caught below.
                    m_RClass = Activator.GetObject(typeof(CRMClass), remoteName) as CRMClass;
                    clientKey = m_RClass.ClientAdd(CRMClient.enState.Linked, "SendClient");

                    JobAssist.ShowResult("접속완료", "Host 접속", "", false);
                }
                else
                {
                    // A disconnect without a live proxy skips unregistering but still shows the
                    // closing message.
                    if (m_RClass != null)
                    {
                        m_RClass.ClientRemote(clientKey);
                        m_RClass = null;
                    }

                    JobAssist.ShowResult("접속종료", "Host 접속", "", false);
                }
            }
            catch (Exception e)
            {
                JobAssist.ShowResult(e.Message, "Host 접속", "", false);
            }
            return bResult;
        }

        #endregion



    }
}
