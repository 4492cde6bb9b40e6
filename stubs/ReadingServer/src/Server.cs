// Stands in for the reading server behind SydeVo's ServerURL (the URL_* paths of SydeVo's resources) and
// for the exchange service behind DORVEVIA.Cysania.Net.RestFull. Keeps users, tokens, requests (their
// studies, contents, opinions, attachments, cancellation) in memory and computes every answer from them.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace ReadingServer
{
    public class Server
    {
        class User { public string Id, Password, Name, LicenseNo; public bool Requestor; }
        class Opinion { public string Finding, Conclusion, Recommendation, Approver, LicenseNo; public bool Approved; public long Time; }
        class Request
        {
            public string Id, Owner, ClinicalInfo, InOut, Emergency, Key2, CancelReason;
            public long Created, CancelTime;
            public bool Opened;
            public List<JObject> Exams = new List<JObject>();
            public List<string> Contents = new List<string>();
            public List<Opinion> Opinions = new List<Opinion>();
            public List<KeyValuePair<string, byte[]>> Attachments = new List<KeyValuePair<string, byte[]>>();
        }

        readonly Dictionary<string, User> users = new Dictionary<string, User>();
        readonly Dictionary<string, User> tokens = new Dictionary<string, User>();
        readonly List<Request> requests = new List<Request>();
        readonly Dictionary<string, byte[]> contents = new Dictionary<string, byte[]>();
        readonly HttpListener listener = new HttpListener();
        int lastRequest, lastContent;

        public Server(int port, string usersFile)
        {
            foreach (string line in File.ReadAllLines(usersFile))
            {
                string[] f = line.Split(',').Select(x => x.Trim()).ToArray();
                if (f[0] == "" || f[0].StartsWith("#")) continue;
                users[f[0]] = new User { Id = f[0], Password = f[1], Name = f.Length > 2 ? f[2] : f[0],
                    Requestor = f.Length < 4 || f[3] != "radiologist", LicenseNo = f.Length > 4 ? f[4] : "" };
            }
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        }

        public void Start()
        {
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public void Run()
        {
            listener.Start();
            Loop();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext c;
                try { c = listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(c); }
                catch (Exception ex) { Reply(c, 500, Error("PE500", ex.Message)); }
            }
        }

        static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }

        static JObject Error(string code, string message) { return new JObject { { "code", code }, { "message", message } }; }

        static JObject Ok(JToken data) { return new JObject { { "code", "PS100" }, { "message", "success" }, { "data", data } }; }

        static void Reply(HttpListenerContext c, int status, JToken json)
        {
            Reply(c, status, Encoding.UTF8.GetBytes(json.ToString()), "application/json; charset=utf-8");
        }

        static void Reply(HttpListenerContext c, int status, byte[] data, string type)
        {
            c.Response.StatusCode = status;
            c.Response.ContentType = type;
            c.Response.ContentLength64 = data.Length;
            c.Response.OutputStream.Write(data, 0, data.Length);
            c.Response.OutputStream.Close();
            Console.WriteLine("{0} {1} -> {2}", c.Request.HttpMethod, c.Request.Url.AbsolutePath, status);
        }

        void Handle(HttpListenerContext c)
        {
            HttpListenerRequest q = c.Request;
            string method = q.HttpMethod.ToUpperInvariant();
            // Empty segments are dropped, so a doubled '/' (a base URL given with a trailing '/') still matches.
            string[] p = q.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string path = string.Join("/", p);
            // The program's URL_* resources put its calls under "api/"; RestFull's case calls and ucInterwork's
            // attachment upload name the same requests by their own paths.
            if (path.StartsWith("exchange/dicom/v1/request")) path = "api/request" + path.Substring(25);
            else if (p.Length == 3 && p[0] == "attachment") path = string.Format("api/request/{0}/attachment/{1}", p[1], p[2]);
            p = path.Split('/');
            NameValueCollection qs = q.QueryString;
            byte[] body;
            using (MemoryStream ms = new MemoryStream()) { q.InputStream.CopyTo(ms); body = ms.ToArray(); }
            string type = q.ContentType ?? "";
            JObject json = type.StartsWith("application/json") && body.Length > 0 ? JObject.Parse(Encoding.UTF8.GetString(body)) : new JObject();

            if (method == "POST" && path == "api/login")
            {
                User u;
                users.TryGetValue((string)json["userID"] ?? "", out u);
                if (u == null || u.Password != (string)json["passwd"])
                {
                    Reply(c, 200, Error("PE100", "The user ID or the password is wrong."));
                    return;
                }
                string token = Guid.NewGuid().ToString("N");
                tokens[token] = u;
                Reply(c, 200, Ok(new JObject { { "token", token }, { "userID", u.Id }, { "name", u.Name } }));
                return;
            }

            User user;
            tokens.TryGetValue(qs["token"] ?? qs["perKey"] ?? q.Headers["token"] ?? (string)json["token"] ?? "", out user);
            if (user == null)
            {
                Reply(c, 401, Error("PE401", "invalid token"));
                return;
            }

            string id = p.Length > 2 && (p[1] == "request" || p[1] == "opinion") ? p[2] : null;
            Request r = id != null ? Find(id) : null;
            if (method == "GET" && path == "api/user")
            {
                User u;
                if (!users.TryGetValue(qs["email"] ?? "", out u)) u = user;
                Reply(c, 200, new JObject { { "id", u.Id }, { "name", u.Name }, { "scu", u.Requestor }, { "licenseNo", u.LicenseNo } });
            }
            else if (method == "GET" && path == "api/scu")
            {
                Reply(c, 200, new JArray(users.Values.Where(u => !u.Requestor)
                    .Select(u => new JObject { { "id", u.Id }, { "name", u.Name }, { "licenseNo", u.LicenseNo } })));
            }
            else if (method == "GET" && path == "api/studyuid")
            {
                Reply(c, 200, new JArray(requests.Where(x => Visible(user, x)).SelectMany(x => x.Exams)
                    .Where(e => (string)e["patientID"] == qs["patientId"]).Select(e => (string)e["studyInstanceUID"]).Distinct()));
            }
            else if (method == "GET" && path == "api/nighttime")
            {
                // Night runs from 18:00 to 08:59 by the caller's time, given as yyyyMMddHHmm.
                int hour = int.Parse(qs["time"].Substring(8, 2));
                Reply(c, 200, Encoding.UTF8.GetBytes(hour >= 18 || hour < 9 ? "true" : "false"), "text/plain");
            }
            else if (method == "POST" && path == "api/request")
                Upload(c, user, Multipart(body, type));
            else if (id != null && r == null)
                Reply(c, 404, Error("PE404", "no such request"));
            else if (method == "GET" && p.Length == 3 && p[1] == "request")
            {
                if (!user.Requestor) r.Opened = true;
                Reply(c, 200, RequestJson(r));
            }
            else if (method == "DELETE" && p.Length == 3 && p[1] == "request")
            {
                r.CancelReason = qs["memo"] ?? "";
                r.CancelTime = Now();
                Reply(c, 200, Ok(new JObject { { "id", r.Id } }));
            }
            else if (method == "GET" && p.Length == 4 && p[3] == "relatedcase")
            {
                string patient = (string)r.Exams[0]["patientID"];
                Reply(c, 200, new JObject { { "relatedCaseList", new JArray(requests.Where(x => x != r && Visible(user, x) && x.Exams.Any(e => (string)e["patientID"] == patient))
                    .Select(x => new JObject { { "caseId", x.Id }, { "status", Status(x) } })) } });
            }
            else if (method == "POST" && path == "exchange/dicom/v2/search")
                Reply(c, 200, Search(user, json));
            else if (method == "GET" && path == "api/opinion")
            {
                long from = long.Parse(qs["starttime"]), to = long.Parse(qs["endtime"]);
                Reply(c, 200, new JArray(requests.Where(x => Visible(user, x)).Select(OpinionEntry)
                    .Where(o => o != null && (long)o["approveTime"] >= from && (long)o["approveTime"] <= to)));
            }
            else if (method == "GET" && p.Length == 3 && p[1] == "opinion")
                Reply(c, 200, (JToken)OpinionEntry(r) ?? new JObject());
            else if (method == "POST" && path == "api/opinion")
            {
                JObject o = json["opinion"] as JObject;
                r = Find((string)o["caseId"]);
                if (r == null)
                {
                    Reply(c, 404, Error("PE404", "no such request"));
                    return;
                }
                r.Opinions.Add(new Opinion { Finding = (string)o["finding"] ?? "", Conclusion = (string)o["conclusion"] ?? "",
                    Recommendation = (string)o["recommendation"] ?? "", Approver = (string)o["approver"] ?? user.Name,
                    LicenseNo = user.LicenseNo, Approved = string.Equals((string)json["isApproved"], "true", StringComparison.OrdinalIgnoreCase), Time = Now() });
                Reply(c, 200, Ok(new JObject { { "caseId", r.Id }, { "status", Status(r) } }));
            }
            else if (method == "GET" && path == "api/cancel")
            {
                long from = long.Parse(qs["starttime"]), to = long.Parse(qs["endtime"]);
                Reply(c, 200, new JArray(requests.Where(x => x.CancelTime != 0 && x.CancelTime >= from && x.CancelTime <= to && (!user.Requestor || x.Owner == user.Id))
                    .Select(x => new JObject { { "requestId", x.Id }, { "readingStatus", x.Opinions.Any(o => o.Approved) ? "approved" : "wait" }, { "processingStatus", "cancel" },
                        { "cancelReason", new JObject { { "reason", x.CancelReason }, { "cancelDtime", x.CancelTime } } } })));
            }
            else if (method == "POST" && p.Length == 5 && p[3] == "attachment")
            {
                List<Part> files = Multipart(body, type).Where(x => x.FileName != null).ToList();
                r.Attachments.AddRange(files.Select(x => new KeyValuePair<string, byte[]>(x.FileName, x.Data)));
                Reply(c, 200, Ok(new JObject { { "caseId", r.Id }, { "role", p[4] }, { "files", new JArray(files.Select(x => x.FileName)) } }));
            }
            else if (method == "GET" && p.Length == 3 && p[0] == "content" && contents.ContainsKey(p[2]))
            {
                byte[] file = contents[p[2]];
                if (p[1] == "original" || p[1] == "lossless")
                    Reply(c, 200, file, "application/dicom");
                else
                    Reply(c, 200, DicomReader.Jpeg(file, p[1] == "icon" ? 128 : p[1] == "preview" ? 512 : 0), "image/jpeg");
            }
            else
                Reply(c, 404, Error("PE404", "unknown call " + method + " " + path));
        }

        // A request is looked up by its id, or by a study UID it holds (the latest such request).
        Request Find(string id)
        {
            return requests.LastOrDefault(x => x.Id == id || x.Exams.Any(e => (string)e["studyInstanceUID"] == id));
        }

        // A requestor sees its own requests, a radiologist all; a cancelled request leaves every list.
        static bool Visible(User u, Request r)
        {
            return r.CancelTime == 0 && (!u.Requestor || r.Owner == u.Id);
        }

        static string Status(Request r)
        {
            if (r.CancelTime != 0) return "cancel";
            if (r.Opinions.Any(o => o.Approved)) return "approved";
            if (r.Opinions.Count > 0) return "hold";
            return r.Opened ? "open" : "wait";
        }

        static JObject RequestJson(Request r)
        {
            return new JObject { { "id", r.Id }, { "status", Status(r) }, { "requestDtime", r.Created }, { "clinicalInfo", r.ClinicalInfo },
                { "inOutCode", r.InOut }, { "emergencyCode", r.Emergency }, { "hospitalKey", r.Key2 }, { "exam", new JArray(r.Exams) },
                { "contentId", new JArray(r.Contents) }, { "attachment", new JArray(r.Attachments.Select(a => a.Key)) } };
        }

        // The approved opinions of a request, as URL_OPINION lists them; null while none is approved.
        static JObject OpinionEntry(Request r)
        {
            List<Opinion> done = r.Opinions.Where(o => o.Approved).ToList();
            if (done.Count == 0) return null;
            return new JObject { { "requestId", r.Id }, { "approverLicenseNo", done.Last().LicenseNo }, { "approveTime", done.Last().Time },
                { "opinionList", new JArray(done.Select(o => new JObject { { "finding", o.Finding }, { "conclusion", o.Conclusion },
                    { "recommendation", o.Recommendation }, { "approver", o.Approver }, { "approveTime", o.Time } })) } };
        }

        JObject Search(User user, JObject a)
        {
            string status = (string)a["status"] ?? "", from = Date((string)a["fromDate"]), to = Date((string)a["toDate"]);
            int page = Math.Max(1, (int?)a["page"] ?? 1), size = Math.Max(1, (int?)a["size"] ?? 20);
            List<Request> inRange = requests.Where(x => Visible(user, x)).Where(x =>
            {
                string day = Date(DateTimeOffset.FromUnixTimeMilliseconds(x.Created).LocalDateTime.ToString("yyyyMMdd"));
                return (from == "" || string.CompareOrdinal(day, from) >= 0) && (to == "" || string.CompareOrdinal(day, to) <= 0);
            }).ToList();
            List<Request> hits = inRange.Where(x => status == "" || Status(x) == status).ToList();
            List<Request> shown = hits.Skip((page - 1) * size).Take(size).ToList();
            JObject counts = new JObject();
            foreach (string s in new[] { "wait", "hold", "open", "approved" }) counts[s] = inRange.Count(x => Status(x) == s);
            return new JObject { { "countByStatus", counts }, { "pageEntry", new JObject { { "count", hits.Count }, { "page", page }, { "size", size },
                { "displayCount", shown.Count }, { "refList", new JArray(shown.Select(x => new JObject { { "caseId", x.Id }, { "status", Status(x) },
                    { "patientID", x.Exams[0]["patientID"] }, { "patientName", x.Exams[0]["patientName"] }, { "modality", x.Exams[0]["modality"] },
                    { "studyDescription", x.Exams[0]["studyDescription"] }, { "studyDate", x.Exams[0]["studyDate"] }, { "requestDtime", x.Created } })) } } } };
        }

        // A date as its first eight digits (yyyyMMdd), so "2024-01-31" and "20240131" compare alike.
        static string Date(string s)
        {
            string d = new string((s ?? "").Where(char.IsDigit).ToArray());
            return d.Length > 8 ? d.Substring(0, 8) : d;
        }

        // The agent's upload: form fields and the study folder's files; each DICOM file becomes a content.
        void Upload(HttpListenerContext c, User user, List<Part> parts)
        {
            Func<string, string> field = n => parts.Where(x => x.Name == n && x.FileName == null).Select(x => Encoding.UTF8.GetString(x.Data)).FirstOrDefault() ?? "";
            Request r = new Request { Owner = user.Id, Created = Now(), ClinicalInfo = field("clinicalInfo"), InOut = field("inOutCode"),
                Emergency = field("emergencyCode"), Key2 = field("hospitalKey") };
            string[,] tags = { { "studyInstanceUID", "0020000D" }, { "modality", "00080060" }, { "bodyPartExamined", "00180015" },
                { "studyDescription", "00081030" }, { "studyDate", "00080020" }, { "studyTime", "00080030" }, { "patientID", "00100020" },
                { "patientName", "00100010" }, { "patientBirthDate", "00100030" }, { "patientSex", "00100040" }, { "institutionName", "00080080" } };
            foreach (Part f in parts.Where(x => x.FileName != null))
            {
                DicomReader d = DicomReader.Read(f.Data);
                if (d == null) continue;
                string study = d.Text(0x0020000D);
                JObject exam = r.Exams.FirstOrDefault(e => (string)e["studyInstanceUID"] == study);
                if (exam == null)
                {
                    exam = new JObject();
                    for (int i = 0; i < tags.GetLength(0); i++) exam[tags[i, 0]] = d.Text(Convert.ToUInt32(tags[i, 1], 16));
                    r.Exams.Add(exam);
                }
                string id = "C" + (++lastContent);
                contents[id] = f.Data;
                r.Contents.Add(id);
            }
            if (r.Exams.Count == 0)
            {
                Reply(c, 400, Error("PE400", "The study folder holds no DICOM file."));
                return;
            }
            r.Id = (++lastRequest).ToString();
            requests.Add(r);
            Reply(c, 200, Ok(new JObject { { "id", r.Id } }));
        }

        class Part { public string Name, FileName; public byte[] Data; }

        // multipart/form-data: parts lie between "--boundary" lines, each ending with CRLF before the next.
        static List<Part> Multipart(byte[] body, string type)
        {
            List<Part> parts = new List<Part>();
            Match m = Regex.Match(type, "boundary=\"?([^\";]+)\"?");
            if (!m.Success) return parts;
            byte[] mark = Encoding.ASCII.GetBytes("--" + m.Groups[1].Value);
            int at = IndexOf(body, mark, 0);
            while (at >= 0)
            {
                int start = at + mark.Length, next = IndexOf(body, mark, start);
                int head = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                if (next < 0 || head < 0 || head > next) break;
                string header = Encoding.UTF8.GetString(body, start, head - start);
                byte[] data = new byte[next - 2 - (head + 4)];
                Buffer.BlockCopy(body, head + 4, data, 0, data.Length);
                Match name = Regex.Match(header, "[;\\s]name=\"?([^\";\\r\\n]*)"), file = Regex.Match(header, "[;\\s]filename=\"?([^\";\\r\\n]*)");
                parts.Add(new Part { Name = name.Groups[1].Value, FileName = file.Success ? file.Groups[1].Value : null, Data = data });
                at = next;
            }
            return parts;
        }

        static int IndexOf(byte[] hay, byte[] needle, int from)
        {
            for (int i = from; i <= hay.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && hay[i + j] == needle[j]) j++;
                if (j == needle.Length) return i;
            }
            return -1;
        }
    }
}
