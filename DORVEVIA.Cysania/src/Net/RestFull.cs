using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;


namespace DORVEVIA.Cysania.Net
{
    /// <summary>
    /// Wraps the data and file service URLs. Each request method returns a CResult; network and
    /// HTTP failures are recorded in it rather than thrown, but JSON parsing and field lookups run
    /// outside that handling and can throw to the caller.
    /// </summary>
    public class RestFull
    {
        /// <summary>
        /// REST 데이터 접속 URL
        /// </summary>
        private string DataUrl { get; set; }
        /// <summary>
        /// REST 파일 접속 URL
        /// </summary>
        private string FileUrl { get; set; }
        /// <summary>
        /// REST API Key
        /// </summary>
        private string AppKey { get; set; }

        /// <summary>
        /// Both URLs are used as prefixes; GetUrl and GetFileUrl put a '/' between them and the
        /// path.
        /// </summary>
        public RestFull(string sDataUrl, string sFileUrl)
        {
            DataUrl = sDataUrl;
            FileUrl = sFileUrl;
            AppKey = "YOUR_API_KEY";
        }

        /// <summary>
        /// 다운로드 파일 포맷 유형
        /// </summary>
        public enum enDownloadFileFormat
        {
            /// <summary> 썸네일 파일 </summary>
            Icon = 0,
            /// <summary> 프리뷰 파일</summary>
            Preview = 1,
            /// <summary> 확대 화질 파일</summary>
            Lossy = 2,
            /// <summary>원본 화질 파일</summary>
            Lossless = 3,
            /// <summary> 업로드 원본 파일</summary>
            Original = 4
        };

        /// <summary>
        /// HTTP 메소드 유형
        /// </summary>
        public enum enMethod
        {
            Get = 0,
            Post = 1
        };

        /// <summary>
        /// 로컬 파일 경로 (CYSANIA 보관 경로 규칙)
        /// </summary>
        /// <param name="eFormat">저장 파일 포맷</param>
        /// <param name="sUserImagePath">저장 기본 폴더</param>
        /// <param name="sCaseId">의뢰 ID</param>
        /// <param name="sContentId">파일 ID</param>
        /// <returns>파일 저장 경로</returns>
        public string GetLocalFilePath(enDownloadFileFormat eFormat, string sUserImagePath, string sCaseId, string sContentId)
        {
            // sUserImagePath must be non-empty, or indexing its last character throws. Only one
            // trailing backslash is removed, e.g. "C:\img\" becomes "C:\img".
            if (sUserImagePath[sUserImagePath.Length-1] == '\\')
                sUserImagePath = sUserImagePath.Remove(sUserImagePath.Length - 1, 1);

            string sFilePath = $"{sUserImagePath}\\{sCaseId}\\{sContentId}";

            // Examples with base "C:\img", case "C1", content "X": Original gives
            // C:\img\C1\DICOM\X.dcm, Lossy gives C:\img\C1\IMAGE\X.jpg, and Lossless falls to the
            // default, C:\img\C1\X with no extension.
            switch (eFormat)
            {
                case enDownloadFileFormat.Original:
                    sFilePath = $"{sUserImagePath}\\{sCaseId}\\DICOM\\{sContentId}.dcm";
                    break;
                // Icon and Preview map to the same file name, so both formats share one local
                // file.
                case enDownloadFileFormat.Icon:
                case enDownloadFileFormat.Preview:
                    sFilePath = $"{sUserImagePath}\\{sCaseId}\\{sContentId}.jpg";
                    break;
                case enDownloadFileFormat.Lossy:
                    sFilePath = $"{sUserImagePath}\\{sCaseId}\\IMAGE\\{sContentId}.jpg";
                    break;
                default:
                    sFilePath = $"{sUserImagePath}\\{sCaseId}\\{sContentId}";
                    break;
            }
            return sFilePath;
        }

        /// <summary>
        /// 파일 접근 URL
        /// </summary>
        /// <param name="eFormat">파일 포맷 유형</param>
        /// <param name="sContentId">파일 ID</param>
        /// <param name="sToken">사용자 토큰</param>
        /// <returns>파일 다운로드 URL</returns>
        public string GetFileUrl(enDownloadFileFormat eFormat, string sContentId, string sToken)
        {
            string sUrl = "";
            // The order must match the numeric values of enDownloadFileFormat, because the enum is
            // cast to an index. A value outside 0 to 4 throws IndexOutOfRangeException.
            string[] sFormat = new string[] {"icon", "preview", "lossy", "lossless", "original" };

            // Example: Lossy with content "X" gives
            // {FileUrl}/content/lossy/X?apiKey={AppKey}&perKey={sToken}.
            sUrl = $"{FileUrl}/content/{sFormat[(int)eFormat]}/{sContentId}?apiKey={AppKey}&perKey={sToken}";

            return sUrl;
        }

        /// <summary>
        /// JSON 문자열 변환
        /// </summary>
        /// <param name="nvc">파라메타 값</param>
        /// <returns>JSON 문자열</returns>
        private string GetJson(NameValueCollection nvc)
        {
            // Builds one object per pair, separated by a comma and CRLF, with no enclosing array.
            // For a=1, b=2 it returns { "a" : "1" },\r\n{ "b" : "2" }; an empty collection returns
            // "".
            string sArg = "";
            for (int i = 0; i < nvc.Count; i++)
            {
                if (sArg != "")
                    sArg += ",\r\n";
                sArg += $"{{ \"{nvc.GetKey(i)}\" : \"{nvc.Get(i)}\" }}";
            }

            return sArg;
        }

        /// <summary>
        /// Method 열거형 문자열 변경
        /// </summary>
        /// <param name="method">메소드 열거형</param>
        /// <returns>메소드 문자열</returns>
        private string GetMethodString(enMethod method)
        {
            // Any value other than Post maps to "get".
            string sMethod = "get";
            if (method.Equals(enMethod.Post))
                sMethod = "post";

            return sMethod;
        }

        /// <summary>
        /// URL 문자열 변경
        /// </summary>
        /// <param name="sAddUrl">추가 URL 문자열</param>
        /// <returns>URL 문자열</returns>
        private string GetUrl(bool bData, string sAddUrl)
        {
            // bData true selects DataUrl, otherwise FileUrl; "x/y" becomes {DataUrl}/x/y.
            string sUrl = FileUrl;
            if (bData)
            {
                sUrl = DataUrl;
            }

            return $"{sUrl}/{sAddUrl}";
        }

        /// <summary>
        /// (HTTP:Post) JSON 전송
        /// </summary>
        /// <param name="sUrl">URL 문자열</param>
        /// <param name="sJsonArg">JSON 문자열</param>
        /// <returns>전달 결과</returns>
        private CResult GetWebPostJson(string sUrl, string sJsonArg)
        {
            CResult oResult = new CResult();
            WebResponse webResponse = null;

            try
            {
                // Create the request Info
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(sUrl);

                // Get Method & Content Type Settings
                webRequest.Method = "post";
                webRequest.ContentType = "application/json";
                webRequest.KeepAlive = true;

                // Write Json Argument 
                TextWriter writer = new StreamWriter(webRequest.GetRequestStream());
                writer.Write(sJsonArg);
                // The request stream is closed before GetResponse so the whole body has been
                // written when the response is requested.
                writer.Close();

                // Get Response Result
                webResponse = webRequest.GetResponse();
                HttpWebResponse httpResponse = (HttpWebResponse)webResponse;

                // Read Response Result
                TextReader reader = new StreamReader(httpResponse.GetResponseStream());
                string sResponse = reader.ReadToEnd();
                reader.Dispose();

                // resource Free
                httpResponse.Close();
                webResponse.Close();

                // Data holds the raw response text; the public callers parse it into JSON.
                oResult.Data = sResponse;

            }catch(Exception ex)
            {
                // GetResponse throws WebException for non-success status codes, so those end up
                // here as errors as well.
                // An error status brings its response in the WebException; it, or a response whose
                // read failed, is closed here so its connection is freed.
                if (webResponse == null && ex is WebException) webResponse = ((WebException)ex).Response;
                if (webResponse != null) webResponse.Close();
                oResult.AddError(ex.Message, ex.ToString());
            }

            return oResult;
        }

        /// <summary>
        /// (HTTP:Get) JSON 전송
        /// </summary>
        /// <param name="sUrl">URl 문자열</param>
        /// <param name="sArg">기본 URl 문자열</param>
        /// <returns>전달 결과</returns>
        private CResult GetWebGet(string sUrl, string sArg)
        {
            CResult oResult = new CResult();
            WebResponse webResponse = null;

            try
            {
                //조회 시 Get으로 접근 _ 파라미터 스트링으로..
                if (sArg != "")
                    sUrl = sUrl + "?" + sArg;

                // Create the request Info
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(sUrl);

                // Get Method & Content Type Settings Set
                webRequest.Method = "get";
                webRequest.ContentType = "application/json";
                webRequest.KeepAlive = true;

                // Get Response Result
                webResponse = webRequest.GetResponse();
                HttpWebResponse httpResponse = (HttpWebResponse)webResponse;

                // Read Response Result
                TextReader reader = new StreamReader(httpResponse.GetResponseStream());
                string sResponse = reader.ReadToEnd();
                reader.Dispose();

                // resource Free
                httpResponse.Close();
                webResponse.Close();

                oResult.Data = sResponse;
            }
            catch (Exception ex)
            {
                // An error status brings its response in the WebException; it, or a response whose
                // read failed, is closed here so its connection is freed.
                if (webResponse == null && ex is WebException) webResponse = ((WebException)ex).Response;
                if (webResponse != null) webResponse.Close();
                oResult.AddError(ex.Message, ex.ToString());
            }

            return oResult;
        }

        /// <summary>
        /// 의뢰 ID 목록
        /// </summary>
        /// <param name="oArg">Exchange Dicom V2 Search Parameter</param>
        /// <returns></returns>
        public CResult GetCaseIdList(ExchangeDicomV2SearchParameter oArg)
        {
            // Relies on GetExamList having replaced Data with a parsed JObject.
            CResult oResult = GetExamList(oArg);
            if (oResult.IsSucceed)
            {
                JObject jRoot = (JObject)oResult.Data;

                JObject jCount = jRoot["countByStatus"] as JObject;
                // Every count and page field must be present and numeric. A missing key or bad
                // number throws here, and the exception goes to the caller.
                int nWait = int.Parse(jCount["wait"].ToString());
                int nHold = int.Parse(jCount["hold"].ToString());
                int nOpen = int.Parse(jCount["open"].ToString());
                int nApprove= int.Parse(jCount["approved"].ToString());

                JObject jPage = jRoot["pageEntry"] as JObject;
                int nCount= int.Parse(jPage["count"].ToString());
                int nPage= int.Parse(jPage["page"].ToString());
                int nSize= int.Parse(jPage["size"].ToString());
                int nDisplayCount = int.Parse(jPage["displayCount"].ToString());

                JArray jRefList = jPage["refList"] as JArray;

                // An empty refList yields style None with null data, not an empty list, so callers
                // must check the style.
                if (jRefList.Count > 0)
                {
                    List<string> lstCaseID = new List<string>();

                    for(int i=0; i<jRefList.Count;i++)
                    {
                        JObject jData = jRefList[i] as JObject;
                        string sCaseID = jData["caseId"].ToString();
                        lstCaseID.Add(sCaseID);
                    }

                    jRoot = null;
                    jRefList = null;

                    oResult.SetData(CResult.enDataStyle.StringList, lstCaseID);
                }
                else
                {
                    oResult.SetData(CResult.enDataStyle.None, null);
                }
            }
            return oResult;
        }

        /// <summary>
        /// 의뢰 정보
        /// </summary>
        /// <param name="oArg">Exchange Dicom V2 Search Parameter</param>
        /// <returns></returns>
        public CResult GetExamList(ExchangeDicomV2SearchParameter oArg)
        {
            CResult cResult = new CResult();

            string sUrl = GetUrl(true, "exchange/dicom/v2/search");
            string sJson = oArg.GetJsonString();
            // On success Data is replaced by the parsed JObject; a body that is not valid JSON
            // throws from Parse.
            cResult = GetWebPostJson(sUrl, sJson);
            if (cResult.IsSucceed)
            {
                JObject jRoot = JObject.Parse(cResult.Data.ToString());
                cResult.SetData(CResult.enDataStyle.JsonCollection, jRoot);
            }
            return cResult;
        }
        /// <summary>
     /// 특정 의뢰의 content ID 반납
     /// </summary>
     /// <param name="sToken"></param>
     /// <param name="sCaseId"></param>
     /// <returns></returns>
        public CResult GetContentIdList(string sToken, string sCaseId)
        {
            CResult oResult = GetContentList(sToken, sCaseId);
            if (oResult.IsSucceed)
            {
                JObject jRoot = oResult.Data as JObject;
                JArray jExam = jRoot["exam"] as JArray;
                // Only the first exam entry is read. An empty "exam" array throws.
                JObject jExam_array = jExam[0] as JObject;

                StudyContentsClass oDCM = new StudyContentsClass();
                oDCM.StudyUID = jExam_array["studyInstanceUID"].ToString();
                oDCM.Modality = jExam_array["modality"].ToString();
                oDCM.BodyPart = jExam_array["bodyPartExamined"].ToString();
                oDCM.StudyDesc = jExam_array["studyDescription"].ToString();
                oDCM.StudyDate = jExam_array["studyDate"].ToString();
                oDCM.StudyTime = jExam_array["studyTime"].ToString();
                oDCM.PatientId = jExam_array["patientID"].ToString();
                oDCM.PatientName = jExam_array["patientName"].ToString();
                oDCM.PatientBirthDay = jExam_array["patientBirthDate"].ToString();
                oDCM.PatientSex = jExam_array["patientSex"].ToString();
                oDCM.HospitalName = jExam_array["institutionName"].ToString();

                // "contentId" must be present as an array of IDs; its order is kept in
                // ContentList.
                JArray jContentID = (JArray)jRoot["contentId"];
                List<string> lstContentIds = new List<string>();
                for (int i = 0; i < jContentID.Count; i++)
                {
                    string sContentId = jContentID[i].ToString();
                    lstContentIds.Add(sContentId);
                }
                oDCM.ContentList = lstContentIds;

                oResult.Data = null;
                jRoot = null;
                jExam_array = null;
                jExam = null;
                jContentID = null;

                oResult.SetData(CResult.enDataStyle.StudyContents, oDCM);
            }
            return oResult;
        }

        /// <summary>
        /// 의뢰 DCM 파일 통합 리스트
        /// </summary>
        /// <param name="sToken"></param>
        /// <param name="sRequestId">의뢰 ID</param>
        /// <returns></returns>
        public CResult GetContentList(string sToken, string sRequestId)
        {
            CResult oResult = new CResult();

            // The case ID goes into the path and the token into the query string.
            string sUrl = GetUrl(true, "exchange/dicom/v1/request/" + sRequestId);
            string sCmd = $"token={sToken}";
            oResult = GetWebGet(sUrl, sCmd);
            if (oResult.IsSucceed)
            {
                JObject jRoot = JObject.Parse(oResult.Data.ToString());
                oResult.SetData(CResult.enDataStyle.JsonObjectCollection, jRoot);
            }

            return oResult;
        }


        /// <summary>
        /// 의뢰 정보
        /// </summary>
        /// <param name="sToken"></param>
        /// <param name="sCaseId"></param>
        /// <returns></returns>
        public CResult GetRelatedCase(string sToken, string sCaseId)
        {
            CResult oResult = new CResult();

            string sUrl = GetUrl(true, $"exchange/dicom/v1/request/{sCaseId}/relatedcase");
            string sCmd = $"token={sToken}";
            oResult = GetWebGet(sUrl, sCmd);
            if (oResult.IsSucceed)
            {
                JObject jRoot = JObject.Parse(oResult.Data.ToString());
                oResult.SetData(CResult.enDataStyle.JsonObjectCollection, jRoot);
            }

            return oResult;
        }

        /// <summary>
        /// 특정 의뢰 ID에 대한 관련 의뢰 ID
        /// </summary>
        /// <param name="sToken"></param>
        /// <param name="sCaseId"></param>
        /// <returns></returns>
        public CResult GetRelatedCaseList(string sToken, string sCaseId)
        {
            CResult oResult = GetRelatedCase(sToken, sCaseId);
            if (oResult.IsSucceed)
            {
                JObject jRoot = oResult.Data as JObject;

                // Unlike GetCaseIdList, an empty relatedCaseList gives an empty StringList rather
                // than style None.
                JArray jRelatedCase = jRoot["relatedCaseList"] as JArray;
                List<string> lstCaseIds = new List<string>();
                for (int i = 0; i < jRelatedCase.Count; i++)
                {
                    JObject jCase = jRelatedCase[i] as JObject;
                    string sRelatedCaseId = jCase["caseId"].ToString();
                    lstCaseIds.Add(sRelatedCaseId);
                    jCase = null;
                }

                jRelatedCase = null;
                jRoot = null;

                oResult.SetData(CResult.enDataStyle.StringList, lstCaseIds);
            }
            return oResult;
        }
    }

}
