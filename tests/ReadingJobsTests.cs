/*
 * Drives frmMain and its tabs as a user would: login, image requests, sending a report and the
 * read list, all against the reading server fixture. RunMain writes an Agent_Setting.ini beside
 * the program, keeping any earlier file, and starts frmMain on a background STA thread. It waits
 * for the login tab or an automatic login, then runs the test body and closes the form. Bodies
 * find controls by name, click them and poll with Until while pumping messages. A WinForms timer
 * closes stray boxes so a click returns. JobAssist's token and returns are static and cleared at
 * each start, and one test calls CreateDicomFile without the form.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Dicom;
using Newtonsoft.Json.Linq;
using SydeVo;
using Xunit;

// Login, image request, send result and read list through SydeVo's own screens, against the reading
// server and agent stand-ins (ReadingServerFixture in RestFullTests.cs).
public class ReadingJobsTests : IClassFixture<ReadingServerFixture>
{
    /// <summary>
    /// The class fixture is shared by every test in the class, so cases and opinions of earlier
    /// tests stay on the server.
    /// </summary>
    readonly ReadingServerFixture rs;
    public ReadingJobsTests(ReadingServerFixture fixture) { rs = fixture; }

    // Starts frmMain as its user does, with an Agent_Setting.ini beside the program that points it at the stand-ins.
    void RunMain(Action<frmMain> body, bool autoLogin = false)
    {
        // The ini goes beside the executable that is running, and any file already there is kept
        // in memory and written back afterwards.
        string ini = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Agent_Setting.ini");
        string saved = File.Exists(ini) ? File.ReadAllText(ini) : null;
        // Only the buttons listed in ButtonsUse are offered after login, and ButtonsRun opens the
        // read list. The UTC line takes the Hours part of the offset, so +5:30 gives 5. Login_Auto
        // is written as True or False.
        File.WriteAllLines(ini, new[] { "Language,English", "Target,Ray", "ServerURL," + rs.Url, "ButtonsUse,CREATEDCM:1,READLIST:1,SELECTSCU:1,GATEWAY:1",
            "ButtonsRun,READLIST", "Login_Auto," + autoLogin, "Login_ID,hospital", "Login_PWD,pw", "RemoteUse,0", "UTC," + TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).Hours,
            "Agent_Path," + AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'), "Agent_File,Agent.exe",
            "Agent_Args," + rs.Url + " \"{0}\" \"{1}\" \"{2}\" \"{3}\" \"{4}\" \"{5}\"" });
        // Static and shared by all tests; an empty token is what the polling below and the tests
        // take to mean not logged in.
        JobAssist.ServerToken = ""; // as at a fresh start of the program
        JobAssist.SendReturns.Clear();
        Exception error = null;
        Thread thread = new Thread(() =>
        {
            try
            {
                using (frmMain form = new frmMain())
                {
                    form.Show();
                    // Waits for the login tab, or for a token when the automatic login has already
                    // run.
                    Until(() => Tab<ucLogin>(form) != null || JobAssist.ServerToken != "");
                    body(form);
                    form.Close();
                }
            }
            catch (Exception ex) { error = ex; }
        });
        thread.SetApartmentState(ApartmentState.STA);
        // A background thread cannot keep the process alive if the form hangs past the join limit.
        thread.IsBackground = true;
        thread.Start();
        // Waits up to 90 seconds; the ini is restored whether or not the thread finished.
        bool joined = thread.Join(TimeSpan.FromSeconds(90));
        if (saved != null) File.WriteAllText(ini, saved); else File.Delete(ini);
        Assert.True(joined, "frmMain did not finish (a message box may be waiting)");
        // Throws the body's exception again with its own stack trace, so a failed assertion reads
        // as it was raised.
        if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
    }

    // Mono's WindowsFormsSynchronizationContext posts to the first thread that ever made a window; each test
    // starts its window on a thread of its own, so a BackgroundWorker's completion is posted to that window
    // (set just before the worker starts: Mono installs its own context again with each new control).
    class FormContext : SynchronizationContext
    {
        readonly Control form;
        public FormContext(Control form) { this.form = form; }
        public override void Post(SendOrPostCallback d, object state) { form.BeginInvoke(d, state); }
    }

    /// <summary>
    /// Polls every 20 ms for up to 30 seconds and returns quietly if the condition never holds,
    /// leaving the failure to the caller's next assertion.
    /// </summary>
    static void Until(Func<bool> done)
    {
        DateTime end = DateTime.Now.AddSeconds(30);
        while (!done() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(20); }
    }

    /// <summary>
    /// Looks at the first control of each tab page that has one and returns the first of type T, or
    /// null when no page holds one.
    /// </summary>
    static T Tab<T>(frmMain form) where T : Control
    {
        TabControl tabs = Find<TabControl>(form, "tabMain");
        return tabs.TabPages.Cast<TabPage>().Where(p => p.Controls.Count > 0).Select(p => p.Controls[0]).OfType<T>().FirstOrDefault();
    }

    /// <summary>
    /// Searches all child controls by name; Single throws when no control or more than one control
    /// has the name.
    /// </summary>
    static T Find<T>(Control parent, string name) where T : Control { return (T)parent.Controls.Find(name, true).Single(); }

    /// <summary>
    /// Items[name] gives null for a name not on the tool strip.
    /// </summary>
    static ToolStripItem Tool(frmMain form, string name) { return Find<ToolStrip>(form, "toolStrip1").Items[name]; }

    // The folders beside the program before a request. The program makes Log and Temp there on first use: made
    // first, they are not taken for folders that the request made.
    static string[] StartupFolders()
    {
        // Making these two folders first keeps them out of the list, so later comparisons see only
        // the folders a request made.
        foreach (string made in new[] { "Log", "Temp" }) Directory.CreateDirectory(Path.Combine(Application.StartupPath, made));
        return Directory.GetDirectories(Application.StartupPath);
    }

    static void Login(frmMain form, string id, string pwd)
    {
        ucLogin login = Tab<ucLogin>(form);
        Find<TextBox>(login, "tbID").Text = id;
        Find<TextBox>(login, "tbPwd").Text = pwd;
        Find<Button>(login, "btnLogin").PerformClick();
    }

    /// <summary>
    /// The server URL has no trailing slash, so one is added before the path.
    /// </summary>
    JToken Get(string pathAndQuery)
    {
        using (WebClient web = new WebClient()) return JToken.Parse(web.DownloadString(rs.Url + "/" + pathAndQuery));
    }

    [Fact]
    public void LoginRefusesAWrongPasswordShowsTheUsedButtonsAndLogoutHidesThem()
    {
        RunMain(form =>
        {
            Login(form, "hospital", "wrong");
            // A refused login leaves the token empty and the login tab open.
            Assert.Equal("", JobAssist.ServerToken);
            Assert.NotNull(Tab<ucLogin>(form));
            Assert.Contains("Failed Login", Find<RichTextBox>(form, "rtbMessage").Text);

            Login(form, "hospital", "pw");
            Assert.NotEqual("", JobAssist.ServerToken);
            Assert.Equal("", ((System.Configuration.SettingsBase)typeof(frmMain).Assembly.GetType("SydeVo.Properties.Settings").GetProperty("Default").GetValue(null))["Login_PWD"]); // the password is kept only for the automatic login
            Assert.Null(Tab<ucLogin>(form));
            // Buttons named in ButtonsUse become available after login; interworking is not listed
            // there, so its button stays hidden.
            Assert.True(Tool(form, "tbarbSelectScu").Available);
            Assert.True(Tool(form, "tbarbCStore").Available);
            Assert.False(Tool(form, "tbarbInterwork").Available);
            Assert.NotNull(Tab<ucReadList>(form));

            Tool(form, "tbarbLogout").PerformClick();
            // Logging out clears the token, brings back the login tab and hides the buttons again.
            Assert.Equal("", JobAssist.ServerToken);
            Assert.NotNull(Tab<ucLogin>(form));
            Assert.False(Tool(form, "tbarbSelectScu").Available);
            Assert.False(Tool(form, "tbarbCStore").Available);
        });
    }

    [Fact]
    public void AutoLoginAtStartSkipsTheLoginTab()
    {
        RunMain(form =>
        {
            // With Login_Auto set, the form has logged in on its own by the time the body starts.
            Assert.NotEqual("", JobAssist.ServerToken);
            Assert.Null(Tab<ucLogin>(form));
            Assert.NotNull(Tab<ucReadList>(form));
        }, autoLogin: true);
    }

    [Fact]
    public void ImageRequestWithAnEmptyRequiredFieldIsRefused()
    {
        RunMain(form =>
        {
            Login(form, "hospital", "pw");
            Tool(form, "tbarbCreateDcm").PerformClick();
            ucCreateDcm uc = Tab<ucCreateDcm>(form);
            string[] folders = StartupFolders();
            // Every 200 ms closes each open form other than the main one, so a message box raised
            // inside the click is dismissed and PerformClick can return.
            using (System.Windows.Forms.Timer closeBox = new System.Windows.Forms.Timer { Interval = 200 })
            {
                closeBox.Tick += (s, e) => { foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList()) box.Close(); };
                closeBox.Start();
                Find<Button>(uc, "btnRequest").PerformClick();
            }
            Assert.Contains("- Clinical Information (Other)", Find<RichTextBox>(form, "rtbMessage").Text);
            // A refused request leaves no new folder beside the program.
            Assert.Equal(folders, Directory.GetDirectories(Application.StartupPath));
        });
    }

    [Fact]
    public void ImageRequestMakesDicomFilesTheAgentUploadsThenSendsTheAttachments()
    {
        RunMain(form =>
        {
            Login(form, "hospital", "pw");
            Tool(form, "tbarbCreateDcm").PerformClick();
            ucCreateDcm uc = Tab<ucCreateDcm>(form);
            string image = Path.Combine(rs.Dir, "chest.jpg"), note = Path.Combine(rs.Dir, "note.txt");
            // A 16 × 8 blank bitmap saved as JPEG is the image being requested.
            using (Bitmap bitmap = new Bitmap(16, 8)) bitmap.Save(image, ImageFormat.Jpeg);
            File.WriteAllText(note, "referral");
            MethodInfo drop = typeof(Control).GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic);
            // OnDragDrop is protected, so the drop is raised through reflection with a file drop
            // data object, as a drop from a file manager would give.
            drop.Invoke(Find<ListView>(uc, "listFiles"), new object[] { new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { image }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
            ListView attach = Find<ListView>(uc, "lv_attach");
            drop.Invoke(attach, new object[] { new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { image }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
            // The Enter event of the attachment list comes before the Clear click, so the list the
            // test expects cleared is that one.
            typeof(Control).GetMethod("OnEnter", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(attach, new object[] { EventArgs.Empty });
            Find<Button>(uc, "btnClear").PerformClick();                   // a cleared attachment is not sent
            drop.Invoke(attach, new object[] { new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { note }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
            Find<TextBox>(uc, "tbPatientID").Text = "P400";
            Find<TextBox>(uc, "tbPatientName").Text = "Test^Image";
            Find<MaskedTextBox>(uc, "tbPatientBirthDate").Text = "1980-01-02";
            Find<RadioButton>(uc, "rdPatientSexMan").Checked = true;
            Find<MaskedTextBox>(uc, "tbStudyDate").Text = "2024-05-06 07:08";
            Find<ComboBox>(uc, "cboStudyDesc").Text = "CHEST";
            Find<TextBox>(uc, "tbChiefComplaint").Text = "cough";
            string req = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "req.txt");
            // Deleted so the wait below sees only the id written for this request.
            File.Delete(req);
            string[] folders = StartupFolders();

            Find<Button>(uc, "btnRequest").PerformClick();
            // Waits for the agent to write the new case id into req.txt.
            Until(() => File.Exists(req) && new FileInfo(req).Length > 0);
            string caseId = File.ReadAllText(req);
            JobAssist.SendReturns.Add(caseId); // the agent's answer, which reaches frmMain by WM_COPYDATA on Windows
            // The file list empties once the request has finished.
            Until(() => Find<ListView>(uc, "listFiles").Items.Count == 0);
            // Removes the folders the request made beside the program.
            foreach (string folder in Directory.GetDirectories(Application.StartupPath).Except(folders)) Directory.Delete(folder, true);

            JToken request = Get("api/request/" + caseId + "?token=" + JobAssist.ServerToken);
            Assert.Equal("P400", (string)request["exam"][0]["patientID"]);
            // The study date entered as "2024-05-06 07:08" reaches the server in yyyyMMdd form.
            Assert.Equal("20240506", (string)request["exam"][0]["studyDate"]);
            Assert.Equal("cough", (string)request["clinicalInfo"]);
            // Only the note is attached, because the dropped image was cleared before it.
            Assert.Equal(new[] { "note.txt" }, request["attachment"].Select(x => (string)x));
        });
    }

    // A dropped folder with two DICOM files of one name and an image, with the agent missing: the request makes its
    // files, says so and gives the form back with what was entered.
    [Fact]
    public void ImageRequestCopiesSameNamedDicomFilesAndWithoutTheAgentGivesTheFormBack()
    {
        RunMain(form =>
        {
            Login(form, "hospital", "pw");
            Tool(form, "tbarbCreateDcm").PerformClick();
            ucCreateDcm uc = Tab<ucCreateDcm>(form);
            // Two subfolders each hold a DICOM file named x.dcm, and a JPEG lies beside them, all
            // under one uniquely named folder.
            string drop = Path.Combine(rs.Dir, "drop" + Guid.NewGuid().ToString("N"));
            foreach (string sub in new[] { "a", "b" })
            {
                Directory.CreateDirectory(Path.Combine(drop, sub));
                new DicomFile(new DicomDataset().Add(DicomTag.PatientID, "P5" + sub)).Save(Path.Combine(drop, sub, "x.dcm"));
            }
            using (Bitmap bitmap = new Bitmap(16, 8)) bitmap.Save(Path.Combine(drop, "chest.jpg"), ImageFormat.Jpeg);
            typeof(Control).GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Find<ListView>(uc, "listFiles"),
                new object[] { new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { drop }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
            Find<TextBox>(uc, "tbPatientID").Text = "P500";
            Find<TextBox>(uc, "tbPatientName").Text = "Test^Image";
            Find<MaskedTextBox>(uc, "tbPatientBirthDate").Text = "1980-01-02";
            Find<RadioButton>(uc, "rdPatientSexMan").Checked = true;
            Find<MaskedTextBox>(uc, "tbStudyDate").Text = "2024-05-06 07:08";
            Find<ComboBox>(uc, "cboStudyDesc").Text = "CHEST";
            Find<TextBox>(uc, "tbChiefComplaint").Text = "cough";
            SettingsBase settings = (SettingsBase)typeof(frmMain).Assembly.GetType("SydeVo.Properties.Settings").GetProperty("Default").GetValue(null);
            // A missing agent file; the finally block sets the setting back before anything is
            // asserted.
            settings["Agent_File"] = "Missing.exe";
            string[] folders = StartupFolders();
            try
            {
                using (System.Windows.Forms.Timer closeBox = new System.Windows.Forms.Timer { Interval = 200 })
                {
                    closeBox.Tick += (s, e) => { foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList()) box.Close(); };
                    closeBox.Start();
                    Find<Button>(uc, "btnRequest").PerformClick();
                }
                // Exactly one new folder holding three files shows that the two files of the same
                // name did not overwrite each other.
                string made = Directory.GetDirectories(Application.StartupPath).Except(folders).Single();
                Assert.Equal(3, Directory.GetFiles(made).Length);
            }
            finally
            {
                settings["Agent_File"] = "Agent.exe";
                foreach (string folder in Directory.GetDirectories(Application.StartupPath).Except(folders)) Directory.Delete(folder, true);
            }
            Assert.Contains("Agent not found", Find<RichTextBox>(form, "rtbMessage").Text);
            Assert.True(Find<Button>(uc, "btnRequest").Enabled);
            // The form keeps the three dropped files, and the button is enabled again, so the user
            // can retry.
            Assert.Equal(3, Find<ListView>(uc, "listFiles").Items.Count);
        });
    }

    // The converted images: each file holds its JPEG as JPEG Baseline pixel data and has a SOP instance UID of its own,
    // one request's images share a study that another patient's request of the same minute does not, and the age
    // counts completed years or months.
    [Fact]
    public void ImageRequestDicomFilesHoldTheirJpegOwnUidsAndTheCompletedAge()
    {
        string dir = Path.Combine(rs.Dir, "dcm" + Guid.NewGuid().ToString("N"));
        List<DicomFile> files = new List<DicomFile>();
        // Two images of patient P1 share a folder and a third of P2 goes to another. Born 30 years
        // and a day ago gives 30 completed years; born 7 months ago gives 7 months.
        foreach (var made in new[] { new { Id = "P1", Name = "a", Folder = "1", Born = DateTime.Today.AddYears(-30).AddDays(-1) },
            new { Id = "P1", Name = "b", Folder = "1", Born = DateTime.Today.AddYears(-30).AddDays(-1) }, new { Id = "P2", Name = "a", Folder = "2", Born = DateTime.Today.AddMonths(-7) } })
        {
            string image = Path.Combine(dir, made.Name + ".jpg");
            Directory.CreateDirectory(Path.Combine(dir, made.Folder));
            using (Bitmap bitmap = new Bitmap(16, 8)) bitmap.Save(image, ImageFormat.Jpeg);
            // The running count gives each call a different number as its third argument.
            ucCreateDcm.CreateDicomFile(Path.Combine(dir, made.Folder), image, (files.Count + 1).ToString(), "2024-05-06 07:08", "CHEST", "Test", made.Id, made.Born.ToString("yyyy-MM-dd"), true, false);
            files.Add(DicomFile.Open(Path.Combine(dir, made.Folder, made.Name + ".dcm")));
            byte[] jpeg = File.ReadAllBytes(image);
            // The transfer syntax in the file meta information must be JPEG Baseline.
            Assert.Equal("1.2.840.10008.1.2.4.50", Value(files.Last().FileMetaInfo, 0x0002, 0x0010));
            // The JPEG is the only fragment; only its own length is compared, since DICOM pads a
            // fragment of odd length by one byte.
            Assert.Equal(jpeg, files.Last().Dataset.OfType<DicomFragmentSequence>().Single().Fragments.Single().Data.Take(jpeg.Length));
            // The SOP Instance UID in the dataset must equal the media storage one in the file
            // meta information.
            Assert.Equal(Value(files.Last().Dataset, 0x0008, 0x0018), Value(files.Last().FileMetaInfo, 0x0002, 0x0003));
        }
        Assert.Equal(3, files.Select(f => Value(f.Dataset, 0x0008, 0x0018)).Distinct().Count());
        // Maps each study UID to 0 when it equals the first file's and 1 otherwise: the two P1
        // images share the first study and P2's differs.
        Assert.Equal(new[] { "0", "0", "1" }, files.Select(f => Value(f.Dataset, 0x0020, 0x000D)).Select(uid => uid == Value(files[0].Dataset, 0x0020, 0x000D) ? "0" : "1"));
        // The patient age is three digits and a unit, Y for years and M for months.
        Assert.Equal(new[] { "030Y", "030Y", "007M" }, files.Select(f => Value(f.Dataset, 0x0010, 0x1010)));
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// Reads one element's string by group and element; Single throws when the tag is missing.
    /// </summary>
    static string Value(DicomDataset dataset, ushort group, ushort element) => dataset.OfType<DicomElement>().Single(x => x.Tag == new DicomTag(group, element)).Get<string>();

    [Fact]
    public void SendResultPostsTheReportAsTheChosenReader()
    {
        RunMain(form =>
        {
            Login(form, "hospital", "pw");
            // The upload makes the case the report is sent for.
            string caseId = rs.Upload(JobAssist.ServerToken, "1.2.3.300", "P300");
            Tool(form, "tbarbSelectScu").PerformClick();
            ucSelectScu uc = Tab<ucSelectScu>(form);
            Find<Button>(uc, "btn_refresh").PerformClick();
            DataGridView readers = Find<DataGridView>(uc, "dgv_scu");
            // Setting the current cell selects the row whose MANAGER is reader1, which makes that
            // account the approver.
            readers.CurrentCell = readers.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["MANAGER"].Value == "reader1").Cells["NAME"];
            Find<TextBox>(uc, "tb_report").Text = "No acute finding.";
            uc.StudyInfo = "CT P300";
            // Added before the click so the send finds the agent's answer already waiting.
            JobAssist.SendReturns.Add(caseId); // the agent's answer, which reaches frmMain by WM_COPYDATA on Windows

            // Set just before the click, because a new control puts Mono's own context back.
            SynchronizationContext.SetSynchronizationContext(new FormContext(form));
            Find<Button>(uc, "btn_send").PerformClick();
            // The send is done once it has taken the waiting return.
            Until(() => JobAssist.SendReturns.Count == 0);

            // Searches opinions from time 0 to long.MaxValue and picks the one for this case; the
            // last entry of its opinion list is the newest.
            JToken reading = Get("api/opinion?starttime=0&endtime=" + long.MaxValue + "&token=" + JobAssist.ServerToken).Single(x => (string)x["requestId"] == caseId);
            Assert.Equal("No acute finding.", (string)reading["opinionList"].Last["conclusion"]);
            Assert.Equal("Reader One", (string)reading["opinionList"].Last["approver"]);
        });
    }

    [Fact]
    public void ReadListShowsTheReadingsApprovedInTheDateRange()
    {
        RunMain(form =>
        {
            Login(form, "hospital", "pw");
            string caseId = rs.Upload(JobAssist.ServerToken, "1.2.3.200", "P200");
            using (WebClient web = new WebClient())
            {
                web.Headers[HttpRequestHeader.ContentType] = "application/json";
                // Approves an opinion for the case as the reader, so it counts as a reading of
                // today.
                web.UploadString(rs.Url + "/api/opinion", new JObject { { "token", rs.Login("reader1", "1234") }, { "isApproved", true },
                    { "opinion", new JObject { { "caseId", caseId }, { "finding", "f" }, { "conclusion", "Normal chest." }, { "recommendation", "" } } } }.ToString());
            }

            ucReadList list = Tab<ucReadList>(form);
            list.Parent.Show(); // Mono's TabControl keeps a page hidden that is added once the selected page is removed
            // Searching from today to today must include the opinion just approved.
            Find<DateTimePicker>(list, "dttpFrom").Value = Find<DateTimePicker>(list, "dttpTo").Value = DateTime.Today;
            Find<Button>(list, "btnSearch").PerformClick();
            DataTable shown = (DataTable)Find<DataGridView>(list, "dgvReadList").DataSource;
            Assert.Contains("[conclusion]\r\n" + shown.Rows[0]["CONCLUSION"], Find<TextBox>(list, "tbReport").Text); // the first row's report
            DataRow today = shown.Select("REQUESTID = '" + caseId + "'").Single();
            Assert.Equal("Normal chest.", today["CONCLUSION"]);
            Assert.Equal("10001", today["APPROVERLICENSENO"]);
            // A range from three days ago to yesterday leaves out today's approval, so no rows are
            // expected.
            Assert.Empty(((DataTable)list.LoadReadList(DateTime.Today.AddDays(-3), DateTime.Today.AddDays(-1)).Data).Rows);
        });
    }
}
