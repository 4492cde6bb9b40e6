/*
 * Drives RestFull against a ReadingServer started in-process on a free port, with users read from
 * a text file that the fixture writes first. The fixture logs in over HTTP, builds a one-image
 * DICOM file for each study and runs Agent.exe to upload it, then reads back the case id from
 * req.txt. xUnit shares one fixture across the tests of RestFullTests. Dispose stops the server
 * and deletes the temporary folder. The tests search cases, read study contents, download files
 * and check failure cases.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using DORVEVIA.Cysania;
using DORVEVIA.Cysania.Net;
using Newtonsoft.Json.Linq;
using Xunit;

// Starts the reading server stand-in in-process and uploads studies with the agent stand-in, as the program does.
public class ReadingServerFixture : IDisposable
{
    /// <summary>
    /// A Guid in the folder name gives each fixture its own files.
    /// </summary>
    public readonly string Url, Dir = Path.Combine(Path.GetTempPath(), "rs" + Guid.NewGuid().ToString("N"));
    readonly ReadingServer.Server server;

    public ReadingServerFixture()
    {
        Directory.CreateDirectory(Dir);
        // The file must exist before the server is built from its path; the tests log in as
        // "hospital".
        File.WriteAllText(Path.Combine(Dir, "users.txt"), "hospital,pw,Test Hospital,requestor,\nreader1,1234,Reader One,radiologist,10001\n");
        int port = DicomJobsTests.FreePort();
        Url = "http://127.0.0.1:" + port;
        server = new ReadingServer.Server(port, Path.Combine(Dir, "users.txt"));
        server.Start();
    }

    public string Login(string id, string pwd)
    {
        using (WebClient web = new WebClient())
        {
            web.Headers[HttpRequestHeader.ContentType] = "application/json";
            JObject r = JObject.Parse(web.UploadString(Url + "/api/login", new JObject { { "userID", id }, { "passwd", pwd } }.ToString()));
            // The null-conditional returns null, rather than throwing, when the reply has no
            // "data".
            return (string)r["data"]?["token"];
        }
    }

    // Writes one small DICOM file (explicit VR little endian, 2x2 8-bit image) into a new study folder and lets the agent upload it.
    public string Upload(string token, string studyUid, string patientId)
    {
        string folder = Path.Combine(Dir, studyUid);
        Directory.CreateDirectory(folder);
        MemoryStream ms = new MemoryStream();
        BinaryWriter w = new BinaryWriter(ms);
        // The 128-byte zero preamble and "DICM" make the file header that the download test checks
        // at offset 128.
        w.Write(new byte[128]);
        w.Write(Encoding.ASCII.GetBytes("DICM"));
        // E writes one element: group, element, two-letter VR and a length. OB takes two reserved
        // zero bytes and a 4-byte length; the others take a 2-byte length. For example, ("CS",
        // "CT") writes 08 00 60 00 'C' 'S' 02 00 'C' 'T'.
        void E(int g, int e, string vr, byte[] v)
        {
            w.Write((ushort)g); w.Write((ushort)e); w.Write(Encoding.ASCII.GetBytes(vr));
            if (vr == "OB") { w.Write((ushort)0); w.Write(v.Length); } else w.Write((ushort)v.Length);
            w.Write(v);
        }
        byte[] S(string s) => Encoding.ASCII.GetBytes(s.Length % 2 == 1 ? s + "\0" : s);
        // U gives a 2-byte little-endian unsigned value.
        byte[] U(int n) => BitConverter.GetBytes((ushort)n);
        E(2, 0x10, "UI", S("1.2.840.10008.1.2.1"));
        E(8, 0x60, "CS", S("CT"));
        E(0x10, 0x10, "PN", S("Test^Patient"));
        E(0x10, 0x20, "LO", S(patientId));
        E(0x20, 0x0D, "UI", S(studyUid));
        E(0x28, 2, "US", U(1)); E(0x28, 0x10, "US", U(2)); E(0x28, 0x11, "US", U(2)); E(0x28, 0x100, "US", U(8));
        // The four pixel bytes fill the 2x2 8-bit image declared above.
        E(0x7FE0, 0x10, "OB", new byte[] { 0, 64, 128, 255 });
        File.WriteAllBytes(Path.Combine(folder, "1.dcm"), ms.ToArray());

        string agent = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Agent.exe");
        // The call blocks until the agent exits, so req.txt is complete when it is read.
        Process p = Process.Start(new ProcessStartInfo(agent, $"{Url} \"{token}\" \"{folder}\" \"\" O N \"\"") { UseShellExecute = false });
        p.WaitForExit();
        // The text the agent leaves in req.txt beside the test assembly is what the tests use as
        // the case id of this upload.
        return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "req.txt"));
    }

    public void Dispose()
    {
        // The server is stopped before its folder is deleted.
        server.Stop();
        Directory.Delete(Dir, true);
    }
}

public class RestFullTests : IClassFixture<ReadingServerFixture>
{
    readonly ReadingServerFixture rs;
    public RestFullTests(ReadingServerFixture fixture) { rs = fixture; }

    [Fact]
    public void SearchContentsRelatedCasesAndFilesOfUploadedStudies()
    {
        string token = rs.Login("hospital", "pw");
        // Both studies share patient P100, so each one is the other's related case.
        string first = rs.Upload(token, "1.2.3.100", "P100"), second = rs.Upload(token, "1.2.3.101", "P100");
        RestFull rest = new RestFull(rs.Url, rs.Url);

        CResult ids = rest.GetCaseIdList(new ExchangeDicomV2SearchParameter { Token = token, Status = "wait", Size = 100 });
        Assert.Contains(second, (List<string>)ids.Data);
        // Page 2 with size 1 must return exactly one id.
        CResult page = rest.GetCaseIdList(new ExchangeDicomV2SearchParameter { Token = token, Page = 2, Size = 1 });
        Assert.Single((List<string>)page.Data);
        // With no approved cases, the result has no data style at all rather than an empty list.
        Assert.Equal(CResult.enDataStyle.None, rest.GetCaseIdList(new ExchangeDicomV2SearchParameter { Token = token, Status = "approved" }).DataStyle);

        StudyContentsClass study = (StudyContentsClass)rest.GetContentIdList(token, first).Data;
        Assert.Equal("1.2.3.100", study.StudyUID);
        Assert.Equal("P100", study.PatientId);
        // The related list of the first case holds only the second, not the case itself.
        Assert.Equal(new List<string> { second }, (List<string>)rest.GetRelatedCaseList(token, first).Data);

        using (WebClient web = new WebClient())
        {
            byte[] dcm = web.DownloadData(rest.GetFileUrl(RestFull.enDownloadFileFormat.Original, study.ContentList[0], token));
            Assert.Equal("DICM", Encoding.ASCII.GetString(dcm, 128, 4));
            byte[] jpg = web.DownloadData(rest.GetFileUrl(RestFull.enDownloadFileFormat.Icon, study.ContentList[0], token));
            // A JPEG begins FF D8, so byte 1 must be D8.
            Assert.Equal(0xD8, jpg[1]);
        }
        // The local path is built without the server: root, case, "DICOM", then the content id
        // with ".dcm" for Original.
        Assert.Equal(@"C:\img\C1\DICOM\X.dcm", rest.GetLocalFilePath(RestFull.enDownloadFileFormat.Original, @"C:\img\", "C1", "X"));
    }

    [Fact]
    public void CallsWithABadTokenOrUnknownCaseFail()
    {
        RestFull rest = new RestFull(rs.Url, rs.Url);
        Assert.True(rest.GetContentList("nope", "1").IsFailed);
        // A valid token still fails for a case that does not exist.
        Assert.True(rest.GetRelatedCase(rs.Login("hospital", "pw"), "no-such-case").IsFailed);
    }
}
