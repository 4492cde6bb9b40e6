/*
 * Drives the interwork control's run loop one timer tick at a time and checks each stage against
 * the database, the reading server and the files it handles. Run loads an ini of "name,value"
 * lines into the application settings and points paths and URLs at the reading server fixture and
 * a temp study folder. It then resets the static JobAssist state and hosts ucInterwork in a form
 * on an STA thread. Each test gets a callback that invokes the private timLoop_Tick once and
 * interleaves those ticks with files, server calls and SQL checks. Settings and JobAssist are
 * process-wide, so Run restores the settings and removes its files after the thread ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Dicom;
using Newtonsoft.Json.Linq;
using Npgsql;
using RemoteClass;
using SydeVo;
using Xunit;

// Interwork run loop (job 3) on the Ray target and, with the request list (job 8), on ELTERA: ucInterwork made as
// frmMain makes it, the settings of the example ini applied as frmMain applies them, the PostgreSQL schema of
// db/postgresql, the reading server and agent stand-ins; each pass is one tick of its loop timer.
public class InterworkTests : IClassFixture<ReadingServerFixture>
{
    /// <summary>
    /// Not readonly: two tests put their own fixture here for the length of their Run, and Call and
    /// the login below then use it.
    /// </summary>
    ReadingServerFixture rs;
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own study folder under the
    /// temp path; Run creates it and deletes it with everything in it.
    /// </summary>
    readonly string study = Path.Combine(Path.GetTempPath(), "iw" + Guid.NewGuid().ToString("N"));
    readonly string bin = AppDomain.CurrentDomain.BaseDirectory;
    /// <summary>
    /// Filled from JobAssist.OnMessage as "status:message", so tests can look for entries starting
    /// with "Error" or "Warning" or containing a given text.
    /// </summary>
    readonly List<string> messages = new List<string>();

    public InterworkTests(ReadingServerFixture fixture) { rs = fixture; }

    /// <summary>
    /// Looks up the Default instance of the settings type in frmMain's assembly by name, through
    /// reflection, on each use.
    /// </summary>
    static SettingsBase Settings => (SettingsBase)typeof(frmMain).Assembly.GetType("SydeVo.Properties.Settings").GetProperty("Default").GetValue(null);

    static void Set(string name, string value)
    {
        // Converts the text to the declared type of the settings property: enum values are parsed
        // by name and the rest go through Convert.ChangeType, so "1" becomes 1 for an int
        // property. A name with no such property makes GetProperty return null and this line
        // throw.
        Type type = Settings.GetType().GetProperty(name).PropertyType;
        Settings[name] = type.IsEnum ? Enum.Parse(type, value) : Convert.ChangeType(value, type);
    }

    static string Sql(string sql)
    {
        // Opens a new connection for each statement; the result is the first column of the first
        // row as text, or null when the statement returns no rows, as a DELETE does.
        using (NpgsqlConnection conn = new NpgsqlConnection("Host=127.0.0.1;Username=sydevo;Password=sydevo;Database=sydevo"))
        {
            conn.Open();
            return new NpgsqlCommand(sql, conn).ExecuteScalar()?.ToString();
        }
    }

    string Call(string method, string path, JObject body = null)
    {
        using (WebClient web = new WebClient())
        {
            web.Headers[HttpRequestHeader.ContentType] = "application/json";
            // A null body is sent as an empty string, which the DELETE call uses; WebClient throws
            // on an error status, so a refused call fails the test.
            return web.UploadString(rs.Url + path, method, body == null ? "" : body.ToString());
        }
    }

    // Runs the passes on an STA thread with the control shown in a form; its start timer checks the stages.
    void Run(Action<Action> passes, string ini = "Agent_Setting.ini", Action settings = null)
    {
        // Each line is split at its first comma only, so a value may hold commas of its own. A
        // line without a comma makes IndexOf return -1 and Substring throw.
        foreach (string line in File.ReadAllLines(Path.Combine(bin, ini)))
            Set(line.Substring(0, line.IndexOf(',')), line.Substring(line.IndexOf(',') + 1));
        // Runs after the ini so a test's overrides win over it, but before the lines below, which
        // hold for every test whatever it set.
        settings?.Invoke();
        Set("ServerURL", rs.Url);
        // The ini's agent arguments name a fixed local URL; it is swapped for the fixture's URL.
        Set("Agent_Args", Settings["Agent_Args"].ToString().Replace("http://127.0.0.1:8080", rs.Url));
        Set("Agent_Path", bin);
        Set("StudyFolder", study);
        Set("InterworkCheck", "1,2,3,4");
        Set("InterworkRun", "False");
        // Whole hours of the local UTC offset; the int cast truncates, so an offset of +5:30 gives
        // 5.
        Set("UTC", ((int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalHours).ToString());
        // One minute back, so opinions approved during the test fall after the date results are
        // searched from.
        Set("Result_Date", DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss"));
        foreach (string time in new[] { "Time_SendList", "Time_Receive", "Time_LiveAgent" }) Set(time, "1");
        Sql("DELETE FROM ray_study WHERE request_id IS NULL");           // rows of earlier tries that were never sent
        // JobAssist's members are static and outlive each test, so the target, the send IDs, the
        // returns, the send list and the error flag are all set again before the control is made.
        JobAssist.SetTarget(Settings["Target"].ToString());
        JobAssist.Init();
        JobAssist.SendID.Clear();
        JobAssist.SendReturns.Clear();
        // The send list is rebuilt with the column names listed in the ini's Test_SendListField.
        JobAssist.SendList = JobAssist.SendListInit(Settings["Test_SendListField"].ToString().Split(','));
        JobAssist.IsErrorLoadResult = false;
        JobAssist.ServerToken = rs.Login("hospital", "pw");
        // The wait list is a file beside the program; deleting it here and after the run keeps one
        // test's entries out of the next.
        File.Delete(Path.Combine(Application.StartupPath, "WaitList.txt"));
        Directory.CreateDirectory(study);
        // The handler is kept in a variable so it can be removed after the run; otherwise handlers
        // of earlier test instances would keep adding to their lists.
        JobAssist.OnMessageEventHandler onMessage = (m, s) => messages.Add(s + ":" + m);
        JobAssist.OnMessage += onMessage;
        Exception error = null;
        // The control runs on an STA thread; an exception from it or from an assertion inside the
        // passes is caught here and asserted only after the cleanup, so the cleanup runs either
        // way.
        Thread thread = new Thread(() =>
        {
            try
            {
                using (Form form = new Form())
                {
                    ucInterwork uc = new ucInterwork();
                    form.Controls.Add(uc);
                    form.Show();
                    CheckBox stage = (CheckBox)uc.Controls.Find("cbReturnUID", true)[0];
                    // Pumps messages for up to 100 × 20 ms, about two seconds, until the control's
                    // start timer has checked its last stage; after that limit the passes run
                    // anyway.
                    for (int i = 0; i < 100 && !stage.Checked; i++) { Application.DoEvents(); Thread.Sleep(20); }
                    MethodInfo tick = typeof(ucInterwork).GetMethod("timLoop_Tick", BindingFlags.NonPublic | BindingFlags.Instance);
                    // timLoop_Tick is private and is invoked with a null sender, so each call of
                    // pass is exactly one tick.
                    passes(() => tick.Invoke(uc, new object[] { null, EventArgs.Empty }));
                }
            }
            catch (Exception ex) { error = ex; }
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        thread.Join();
        JobAssist.OnMessage -= onMessage;
        ((ApplicationSettingsBase)Settings).Reset();
        File.Delete(Path.Combine(Application.StartupPath, "WaitList.txt"));
        Directory.Delete(study, true);
        Assert.Null(error);
    }

    [Fact]
    public void XmlWorkItemIsSentAndGetsItsOpinionAndCancellation()
    {
        // A unique file name makes the where clause find only this test's row in ray_study.
        string xml = Guid.NewGuid().ToString("N") + ".xml", where = " FROM ray_study WHERE xml_file = '" + xml + "'";
        Run(pass =>
        {
            // One DICOM file and an XML that names it with FileCount 1 and a SendDate of now.
            new DicomFile(new DicomDataset().Add(DicomTag.PatientID, "P7").Add(DicomTag.StudyInstanceUID, "1.2.3.7")).Save(Path.Combine(study, "1.dcm"));
            File.WriteAllText(Path.Combine(study, xml), "<HealthHub><FileCount>1</FileCount><SendDate>" + DateTime.Now.ToString("yyyyMMddHHmmss")
                + "</SendDate><ClinicalInfo>Pain at 36</ClinicalInfo><FilePath>1.dcm</FilePath></HealthHub>");
            pass();                                                     // the XML becomes a row, the row the send list
            Assert.Equal("Pain at 36", Sql("SELECT clinical_info" + where));
            // The first tick takes the XML out of the study folder once its row is made.
            Assert.False(File.Exists(Path.Combine(study, xml)));
            pass();                                                     // the agent is started for it
            string req = Path.Combine(bin, "req.txt");
            // Polls for up to 600 × 100 ms, one minute, until the agent has written the request id
            // into req.txt beside the test binaries.
            for (int i = 0; i < 600 && !(File.Exists(req) && new FileInfo(req).Length > 0); i++) Thread.Sleep(100);
            string id = File.ReadAllText(req);
            pass();                                                     // the agent is gone: its req.txt is taken
            pass();                                                     // SetSendUID keeps the request id
            Assert.Equal(id, Sql("SELECT request_id" + where));
            // Once the id is kept on the row, no send ID is left waiting.
            Assert.True(JobAssist.SendID.IsEmpty());

            // The opinion is posted as a reader account, not as the hospital whose token the loop
            // uses.
            string reader = rs.Login("reader1", "1234");
            Call("POST", "/api/opinion", new JObject { { "token", reader }, { "isApproved", "true" },
                { "opinion", new JObject { { "caseId", id }, { "finding", "Radiolucency" }, { "conclusion", "Apical periodontitis" }, { "recommendation", "" } } } });
            pass();                                                     // the opinion is written back
            // The approver name and license number come from the fixture's reader account.
            Assert.Equal("Radiolucency|Apical periodontitis|Reader One|10001", Sql("SELECT concat_ws('|', finding, conclusion, approver, approver_license)" + where));
            Assert.False(JobAssist.IsErrorLoadResult);

            // Later results are searched from a second after the last saved approval.
            Thread.Sleep(1100);
            // The memo of the cancellation call is what the row keeps as its reason.
            Call("DELETE", "/api/request/" + id + "?token=" + reader + "&memo=Duplicate");
            pass();                                                     // the cancellation is applied
            Assert.Equal("Duplicate", Sql("SELECT cancel_reason" + where));
        });
    }

    [Fact]
    public void EmptyLoadsChangeNothingARefusedTokenIsReportedAndAnEmptiedWaitListStaysEmpty()
    {
        Run(pass =>
        {
            // Taken before the passes, to show that a failed load leaves the result date as it
            // was.
            string since = Settings["Result_Date"].ToString();
            pass();                                                     // no XML, no opinion, no cancellation
            Assert.Equal(0, JobAssist.SendListCount);
            Assert.DoesNotContain(messages, m => m.StartsWith("Error") || m.StartsWith("Warning"));
            // The server turns this token down, so the next tick's load must report an error
            // carrying status 401.
            JobAssist.ServerToken = "refused";
            pass();
            Assert.Contains(messages, m => m.StartsWith("Error") && m.Contains("401"));
            Assert.Equal(since, Settings["Result_Date"].ToString());
            Assert.False(JobAssist.IsErrorLoadResult);
            // Saving a list with one entry and then an empty one checks that the empty save
            // replaces the earlier entry rather than leaving it in the file.
            JobAssist.SaveLocalWaitList(new Hashtable { { "R1", "K1___P1" } });
            JobAssist.SaveLocalWaitList(new Hashtable());                // its last entry removed
            Assert.Empty((Hashtable)JobAssist.LoadLocalWaitList().Data);
        });
    }

    // TechheimMssqlOld writes each report to C:\Remote\<study key> for its export program. Where that folder is missing
    // the report is not counted: the result date stays and the load is marked failed.
    [Fact]
    public void TechheimMssqlOldReportThatCannotBeWrittenIsNotCounted()
    {
        // The using disposes this fixture after Run; the field keeps it only for this test
        // instance.
        using (rs = new ReadingServerFixture())                         // its own, as above
            Run(pass =>
            {
                // The upload gives the request id the opinion is posted for.
                string id = rs.Upload(JobAssist.ServerToken, "1.2.3.52", "P52"), since = Settings["Result_Date"].ToString();
                // The wait list maps the request id to the key and patient id joined by three
                // underscores, the same form the other tests expect.
                JobAssist.SaveLocalWaitList(new Hashtable { { id, "K52___P52" } });
                Call("POST", "/api/opinion", new JObject { { "token", rs.Login("reader1", "1234") }, { "isApproved", "true" },
                    { "opinion", new JObject { { "caseId", id }, { "finding", "f" }, { "conclusion", "c" }, { "recommendation", "" } } } });
                // The control Run made is the only ucInterwork among the open forms; Single fails
                // if there is none or more than one.
                ucInterwork uc = Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.OfType<ucInterwork>()).Single();
                // LoadResult is called straight away instead of through a tick, so only the result
                // load runs.
                typeof(ucInterwork).GetMethod("LoadResult", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(uc, null);
                Assert.Contains(messages, m => m.Contains("LoadResult_TechheimMssqlOld"));
                Assert.Equal(since, Settings["Result_Date"].ToString());
                Assert.True(JobAssist.IsErrorLoadResult);
            }, settings: () => Set("Target", "TechheimMssqlOld"));
    }

    // AsanYD at site GR (send list through ODBC): a case folder with no files drops its row, and the rows sent are readable.
    [Fact]
    public void AsanYdGrSendListDropsTheRowOfAnEmptyFolder()
    {
        // Both folders lie inside the study folder, so Run's recursive delete removes them too.
        string empty = Path.Combine(study, "empty"), full = Path.Combine(study, "full");
        Run(pass =>
        {
            Directory.CreateDirectory(empty);
            Directory.CreateDirectory(full);
            // An empty file is enough for the folder to count as holding a file.
            File.WriteAllText(Path.Combine(full, "1.dcm"), "");
            ucInterwork uc = Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.OfType<ucInterwork>()).Single();
            typeof(ucInterwork).GetMethod("LoadSendList", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(uc, null);
            Assert.Equal(new[] { "K2" }, JobAssist.SendList.Rows.Cast<DataRow>().Select(r => r["H2KEY1"].ToString()));
        }, settings: () =>
        {
            // Only the connection string line is taken from the other ini; its other settings are
            // not applied.
            foreach (string line in File.ReadAllLines(Path.Combine(bin, "Agent_Setting.PacsPlus.ini")).Where(l => l.StartsWith("DB_ConnectionString,")))
                Set("DB_ConnectionString", line.Substring(line.IndexOf(',') + 1));
            Set("Target", "AsanYD");
            Set("HospitalCode", "GR");
            // The query gives two rows: K1 pointing at the empty folder and K2 at the folder with
            // a file, both with a file count of 0.
            Set("SQL_SelSend1", "SELECT 'K1' AS \"H2KEY1\", '" + empty + "' AS \"H2PATH\", 0 AS \"FILECOUNT\" UNION ALL SELECT 'K2', '" + full + "', 0");
        });
    }

    // The reference search of the Oracle PACS targets runs unattended: it logs how many reference studies it found and
    // shows no box.
    [Fact]
    public void ReferenceSearchLogsItsCountWithoutABox()
    {
        Run(pass =>
        {
            ucInterwork uc = Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.OfType<ucInterwork>()).Single();
            DataTable studies = new DataTable();
            // The table has only the columns the method reads, named by DICOM tag, and no rows,
            // which gives a count of 0.
            foreach (string column in new[] { "0008,0050", "0020,000D", "0008,0061" }) studies.Columns.Add(column);
            List<string> boxes = new List<string>();
            FieldInfo running = typeof(ucInterwork).GetField("m_bRunning", BindingFlags.NonPublic | BindingFlags.Instance);
            // The running flag is set by reflection so the method runs as in a loop, while the
            // loop timer itself is never started.
            running.SetValue(uc, true);                                 // running, without the loop timer
            using (System.Windows.Forms.Timer closeBox = new System.Windows.Forms.Timer { Interval = 200 })
            {
                // Every 200 ms closes each open form that does not hold the control and records
                // its title, so a box shown inside the call would be closed and counted instead of
                // blocking the test.
                closeBox.Tick += (s, e) => { foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => !f.Controls.Contains(uc)).ToList()) { boxes.Add(box.Text); box.Close(); } };
                closeBox.Start();
                typeof(ucInterwork).GetMethod("LoadSendListFromOracle3", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(uc, new object[] { 1, studies, "C1", "A1", "1.2.3", "CR", true, false, new List<string>(), "20240102", "090000" });
            }
            // The flag is cleared again so the control's own state is as Run left it.
            running.SetValue(uc, false);
            Assert.Empty(boxes);
            Assert.Contains(messages, m => m.Contains("Reference studies : 0"));
        });
    }

    // ELTERA (also named KAHP): the request list finds the study in dcmqrscp by C-FIND and requests it normal and
    // emergency; each run fetches it by C-GET for the agent, and the approved opinion replaces the exam's earlier
    // result lines through the Oracle stand-in.
    [Fact]
    public void EltEraStudyIsFoundFetchedSentAndGetsItsOpinion()
    {
        // The where clause picks the single exam whose result lines are replaced later on.
        string dir = DicomJobsTests.NewDir(), exam = " FROM eltera_result WHERE jdate = '2024-01-02' AND corpcode = 'C01' AND seqno = '1'";
        using (rs = new ReadingServerFixture())                         // its own: the Ray tests take every opinion of the last minute
        using (var archive = new DicomJobsTests.Archive(dir, DicomJobsTests.MakeFile(dir)))
            Run(pass =>
            {
                // Studies fetched for the agent go into this test's study folder.
                JobAssist.DicomConn.TargetFolder = study;
                using (Form form = new Form())
                {
                    ucRequestList list = new ucRequestList();
                    form.Controls.Add(list);
                    form.Show();
                    ComboBox state = (ComboBox)list.Controls.Find("cbo_state", true)[0];
                    // Waits up to about two seconds, pumping messages, until the request list has
                    // filled its state list.
                    for (int i = 0; i < 100 && state.Items.Count == 0; i++) { Application.DoEvents(); Thread.Sleep(20); }
                    ((DateTimePicker)list.Controls.Find("dttpStudyDate1", true)[0]).Value = new DateTime(2024, 1, 2);
                    ((Button)list.Controls.Find("btnSearch", true)[0]).PerformClick();
                    DataGridView grd = (DataGridView)list.Controls.Find("grd1", true)[0];
                    Assert.Equal("1.2.3.4", grd.Rows.Cast<DataGridViewRow>().Single().Cells["0020,000D"].Value);
                    grd.Rows[0].Selected = true;
                    // The two context menu items are private fields and are clicked on the
                    // selected row: first normal, then emergency.
                    foreach (string item in new[] { "cmsRequestNormal", "cmsRequestEmergency" })
                        ((ToolStripItem)typeof(ucRequestList).GetField(item, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list)).PerformClick();
                }
                // Each request adds its own row: N for normal and E for emergency, with an empty
                // path.
                Assert.Equal(new[] { "N|ACC1|P001|ACC1|1.2.3.4|", "E|ACC1|P001|ACC1|1.2.3.4|" }, JobAssist.SendList.Rows.Cast<DataRow>()
                    .Select(r => string.Join("|", r["H2PTNE"], r["H2KEY1"], r["H2KEY2"], r["H2KEY3"], r["H2KEY4"], r["H2PATH"])).ToArray());

                string req = Path.Combine(bin, "req.txt"), reader = rs.Login("reader1", "1234");
                List<string> ids = new List<string>();
                // Two runs of the loop, one for each row of the send list.
                for (int n = 0; n < 2; n++)
                {
                    pass();                                                 // C-GET into a folder, the agent started for it
                    for (int i = 0; i < 600 && !(File.Exists(req) && new FileInfo(req).Length > 0); i++) Thread.Sleep(100);
                    ids.Add(File.ReadAllText(req));
                    // Ticks up to 50 times, 100 ms apart, until the agent's return has been taken.
                    for (int i = 0; i < 50 && JobAssist.SendReturns.Count == 0; i++) { Thread.Sleep(100); pass(); } // its req.txt taken
                }
                pass();                                                     // SetSendUID keeps the second request id
                Hashtable wait = (Hashtable)JobAssist.LoadLocalWaitList().Data;
                // Both request ids point at the same key and patient id in the saved wait list.
                Assert.All(ids, id => Assert.Equal("ACC1___P001", wait[id]));
                using (WebClient web = new WebClient())
                    Assert.Equal(new[] { "N P001", "E P001" }, ids.Select(id => JObject.Parse(web.DownloadString(rs.Url + "/api/request/" + id + "?token=" + reader)))
                        .Select(r => r["emergencyCode"] + " " + r["exam"][0]["patientID"]).ToArray());

                // The exam starts with one earlier line, so the query below shows that the opinion
                // replaces it and does not add to it.
                Sql("DELETE" + exam + "; INSERT INTO eltera_result VALUES ('2024-01-02', '1', 'C01', '09', 'An earlier result')");
                Call("POST", "/api/opinion", new JObject { { "token", reader }, { "isApproved", "true" },
                    { "opinion", new JObject { { "caseId", ids[1] }, { "finding", "Nodule" }, { "conclusion", "Follow up" }, { "recommendation", "CT" } } } });
                pass();                                                     // the opinion is written back
                Assert.Equal("[finding]|Nodule|[conclusion]|Follow up|[recommendation]|CT|영상의학과 전문의 Reader One", Sql("SELECT string_agg(line, '|' ORDER BY lineno)" + exam));
                Assert.False(JobAssist.IsErrorLoadResult);
            }, "Agent_Setting.ELTERA.ini", () => Set("HostPort", archive.Port.ToString()));
    }
}
