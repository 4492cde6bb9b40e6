// Stands in for the upload agent program that SydeVo starts from Agent_Path\Agent_File with Agent_Args:
// Agent.exe SERVERURL TOKEN FOLDER CLINICALINFO INOUT EMERGENCY KEY2 (SydeVo fills {0}..{5} from TOKEN on).
// It uploads every file of the study folder to the reading server as a new request, writes the new
// request id to req.txt in its own folder ("X" when the server finds no DICOM file in it) and exits.
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Web.Script.Serialization;

namespace Agent
{
    static class Program
    {
        static int Main(string[] args)
        {
            // SydeVo starts it as Agent_Path\Agent_File; under Mono that backslash stays in the path of the
            // program, so its folder is taken after turning it into '/' (which Windows reads as well).
            string req = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location.Replace('\\', '/')), "req.txt");
            string[] fields = { "clinicalInfo", "inOutCode", "emergencyCode", "hospitalKey" };
            using (MultipartFormDataContent form = new MultipartFormDataContent())
            using (HttpClient client = new HttpClient())
            {
                for (int i = 0; i < fields.Length; i++)
                    // SydeVo writes the double quotes of the clinical information as "||".
                    form.Add(new StringContent(args.Length > i + 3 ? args[i + 3].Replace("||", "\"") : ""), fields[i]);
                foreach (string file in Directory.GetFiles(args[2], "*", SearchOption.AllDirectories).OrderBy(f => f))
                    form.Add(new ByteArrayContent(File.ReadAllBytes(file)), "files", Path.GetFileName(file));
                HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, args[0].TrimEnd('/') + "/api/request") { Content = form };
                message.Headers.Add("token", args[1]);
                HttpResponseMessage response = client.SendAsync(message).Result;
                string text = response.Content.ReadAsStringAsync().Result;
                Console.WriteLine(text);
                if (response.IsSuccessStatusCode)
                    File.WriteAllText(req, (string)((Dictionary<string, object>)new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(text)["data"])["id"]);
                else if ((int)response.StatusCode == 400)
                    File.WriteAllText(req, "X");
                return response.IsSuccessStatusCode ? 0 : 1;
            }
        }
    }
}
