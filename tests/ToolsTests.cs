using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using RemoteClass;
using SydeVo;
using Xunit;

// The tool tabs, each opened in a running frmMain as its RunCommand opens it from the tool bar or the Lab menu.
public class ToolsTests
{
    static SettingsBase Settings => (SettingsBase)typeof(frmMain).Assembly.GetType("SydeVo.Properties.Settings").GetProperty("Default").GetValue(null);

    // frmMain on an STA thread with the files the build puts beside SydeVo.exe lent to the test host (as
    // SydeVoStartTests does); the body runs once the start timer has opened the login tab. Settings are put back.
    static void OnMainForm(Action<frmMain> body)
    {
        string sDir = Path.GetDirectoryName(Application.ExecutablePath);
        string[] asLent = new[] { "Agent_Setting.ini", "Log.htm" }.Where(x => !File.Exists(Path.Combine(sDir, x))).ToArray();
        foreach (string sName in asLent) File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, sName), Path.Combine(sDir, sName));
        Dictionary<string, object> saved = Settings.Properties.Cast<SettingsProperty>().ToDictionary(x => x.Name, x => Settings[x.Name]);
        Exception error = null;
        Thread thread = new Thread(() =>
        {
            try
            {
                using (frmMain form = new frmMain())
                {
                    form.Show();
                    Assert.True(Pump(() => Tabs(form).TabCount > 0));
                    body(form);
                    if (!form.IsDisposed) form.Close();
                }
            }
            catch (Exception ex) { error = ex; }
        });
        thread.IsBackground = true;
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        bool bJoined = thread.Join(TimeSpan.FromSeconds(90));
        foreach (string sName in asLent) File.Delete(Path.Combine(sDir, sName));
        foreach (var pair in saved) Settings[pair.Key] = pair.Value;
        Settings.Save();
        Assert.True(bJoined, "the window's thread did not finish (a message box may be waiting)");
        if (error != null) throw new Exception("on the window's thread", error);
    }

    static bool Pump(Func<bool> until, int nSeconds = 20)
    {
        for (DateTime dtEnd = DateTime.Now.AddSeconds(nSeconds); !until() && DateTime.Now < dtEnd; Thread.Sleep(20)) Application.DoEvents();
        return until();
    }

    static TabControl Tabs(frmMain form) => form.Controls.Find("tabMain", true).OfType<TabControl>().Single();

    static void Run(frmMain form, string sCmd) => typeof(frmMain).GetMethod("RunCommand", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { sCmd, null });

    static T Open<T>(frmMain form, string sCmd) where T : Control
    {
        Run(form, sCmd);
        return (T)Tabs(form).SelectedTab.Controls[0];
    }

    static T Get<T>(Control parent, string sName) where T : Control => (T)parent.Controls.Find(sName, true).Single();

    static void Click(Control parent, string sButton) => Get<Button>(parent, sButton).PerformClick();

    // File watcher, Agent mode: with the start-up folder check a case folder already there is queued when the
    // watch starts; one copied in later once its files have stayed the same for WatcherTime (5) seconds.
    [Fact]
    public void FileWatcherQueuesCaseFoldersIntoTheSendList()
    {
        string sRoot = Path.Combine(Path.GetTempPath(), "watch" + Guid.NewGuid().ToString("N"));
        string sOld = Path.Combine(sRoot, "old"), sNew = Path.Combine(sRoot, "new");
        Directory.CreateDirectory(sOld);
        File.WriteAllText(Path.Combine(sOld, "1.dcm"), "1");
        Func<string[]> paths = () => JobAssist.SendList.Rows.Cast<DataRow>().Select(x => x["H2PATH"].ToString()).ToArray();
        OnMainForm(form =>
        {
            Settings["WatcherFolder"] = sRoot;
            Settings["WatcherTime"] = "5";
            Settings["WatcherIsSubFolder"] = Settings["WatcherStartFolderCheck"] = Settings["WatcherRun"] = true;
            Open<ucFileWatcher>(form, "FILEWATCHER");
            Assert.True(Pump(() => paths().Contains(sOld)));

            Directory.CreateDirectory(sNew);
            Pump(() => false, 1); // Mono's inotify watcher watches a new folder a moment after it appears
            File.WriteAllText(Path.Combine(sNew, "1.dcm"), "1");
            File.WriteAllText(Path.Combine(sNew, "2.dcm"), "2");
            DateTime dtCopied = DateTime.Now;
            Assert.True(Pump(() => paths().Contains(sNew)));
            Assert.True(DateTime.Now - dtCopied > TimeSpan.FromSeconds(4));
            Assert.Equal(2, JobAssist.SendListCount);
        });
        Directory.Delete(sRoot, true);
    }

    // Log server: started from its tab it answers a GET with Log.htm, a row for each transfer-log line; it has
    // one page, so a path it does not serve gets the same; a connection that ends with no request is closed;
    // stopped from the tab it frees the port.
    [Fact]
    public void LogServerServesTheTransferLogUntilStopped()
    {
        string sRequest = "R" + DateTime.Now.Ticks;
        CLogFile.SetTransferLog(sRequest, "P77", "Hong", DateTime.Now, DateTime.Now, 3);
        int nPort = DicomJobsTests.FreePort();
        // The server listens on the host's first IPv4 address, as a browser elsewhere on the network reaches it.
        IPAddress ip = Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(x => x.AddressFamily == AddressFamily.InterNetwork) ?? IPAddress.Loopback;
        string sUrl = string.Format("http://{0}:{1}/", ip, nPort);
        OnMainForm(form =>
        {
            ucLogServer uc = Open<ucLogServer>(form, "LOGSERVER");
            Get<TextBox>(uc, "tbHostPort").Text = nPort.ToString();
            Click(uc, "btnHost");
            string sPage = null;
            Pump(() => { try { sPage = new WebClient().DownloadString(sUrl); } catch (WebException) { } return sPage != null; });
            Assert.Contains(string.Format("<tr><td>P77</td><td>Hong</td><td>3</td><td>{0:yyyy-MM-dd}", DateTime.Now), sPage);
            Assert.Contains(string.Format("<td>{0}</td></tr>", sRequest), sPage);
            Assert.Equal(sPage, new WebClient().DownloadString(sUrl + "favicon.ico"));
            using (TcpClient empty = new TcpClient(ip.ToString(), nPort) { ReceiveTimeout = 5000 })
            {
                empty.Client.Shutdown(SocketShutdown.Send); // a port check: no request, then the end of the stream
                Assert.Equal(0, empty.GetStream().Read(new byte[1], 0, 1)); // the server ends its read and closes
            }

            Click(uc, "btnHost");
            TcpListener again = new TcpListener(ip, nPort);
            again.Start();
            again.Stop();
        });
    }

    // Notice server: the tab hosts CRMClass on a TcpChannel at HostPort and joins it; a second client joins
    // over TCP, shows in the tab and receives the message sent from the tab; a message of only spaces is not sent;
    // the hub takes no connection on the machine's network address.
    // The tab closed frees its channel and port, so the tab opened again runs on the same port.
    [Fact]
    public void NoticeServerPassesTheTabsMessageToASecondClient()
    {
        int nPort = DicomJobsTests.FreePort();
        OnMainForm(form =>
        {
            Settings["HostPort"] = nPort.ToString();
            ucNoticeServer uc = Open<ucNoticeServer>(form, "NOTICESERVER");
            Activator.GetObject(typeof(CRMClass), "tcp://127.0.0.1:1/x"); // registers the client channel "tcp", as the remote link does
            Click(uc, "btnHost");
            CRMClass second = (CRMClass)Activator.GetObject(typeof(CRMClass), string.Format("tcp://127.0.0.1:{0}/Agent", nPort));
            string sKey = second.ClientAdd(CRMClient.enState.ReceiveClient, "Second");
            Assert.True(Pump(() => Get<TextBox>(uc, "tbClientState").Text.Contains("[Second]")));

            Get<TextBox>(uc, "tbSendMsg").Text = "   ";
            Click(uc, "btnSendMsg");
            Get<TextBox>(uc, "tbSendMsg").Text = "New study";
            Click(uc, "btnSendMsg");
            Assert.Equal("New study", second.GetMessage(sKey));
            Assert.Equal("", second.GetMessage(sKey));
            IPAddress other = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces().SelectMany(x => x.GetIPProperties().UnicastAddresses)
                .Select(x => x.Address).First(x => x.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(x));
            Assert.Throws<SocketException>(() => new TcpClient().Connect(other, nPort)); // the hub is for this machine's clients only
            Run(form, "CLOSE");
            uc = Open<ucNoticeServer>(form, "NOTICESERVER");
            Click(uc, "btnHost");
            Assert.True(Get<TextBox>(uc, "tbHostPort").ReadOnly);
            Assert.True(Pump(() => Get<TextBox>(uc, "tbClientConn").Text == "접속 중"));
            Run(form, "CLOSE");
        });
    }

    // Notice hub: the one CRMClass that every remote caller shares keeps each client that joins while a message
    // goes out, and hands each message once when two callers poll the same client at the same time.
    [Fact]
    public async Task NoticeHubKeepsClientsAndMessagesUnderConcurrentCalls()
    {
        CRMClass hub = new CRMClass();
        string sKey = hub.ClientAdd(CRMClient.enState.ReceiveClient, "Reader");
        ConcurrentQueue<string> got = new ConcurrentQueue<string>();
        bool bSent = false;
        Action join = () => { for (int i = 0; i < 5000; i++) hub.ClientAdd(CRMClient.enState.SendClient, "Sender"); };
        Action poll = () => { while (!Volatile.Read(ref bSent) || hub.ClientGet(sKey).Messages.Count > 0) { string s = hub.GetMessage(sKey); if (s != "") got.Enqueue(s); } };
        Task[] tasks = { Task.Run(join), Task.Run(join), Task.Run(poll), Task.Run(poll) };
        for (int i = 0; i < 5000; i++) hub.SetMessage("m" + i);
        Volatile.Write(ref bSent, true);
        await Task.WhenAll(tasks);
        Assert.Equal(10001, hub.Clients.Count);
        Assert.Equal(5000, got.Count);
        Assert.Equal(5000, got.Distinct().Count());
    }

    // Gateway: the tab closed while its receiver runs frees the port, so the tab opened again runs on it.
    [Fact]
    public void GatewayTabClosedWhileRunningFreesItsPort()
    {
        int nPort = DicomJobsTests.FreePort(9000 + new Random().Next(900)); // the tab's port box stops at 10000
        OnMainForm(form =>
        {
            for (int i = 0; i < 2; i++)
            {
                CStoreControl uc = Open<CStoreControl>(form, "GATEWAY");
                Get<NumericUpDown>(uc, "nudPort").Value = nPort;
                Get<CheckBox>(uc, "cbRun").Checked = true;
                Assert.False(Get<GroupBox>(uc, "gbCondition").Enabled);
                Run(form, "CLOSE");
            }
        });
        TcpListener again = new TcpListener(IPAddress.Loopback, nPort);
        again.Start();
        again.Stop();
    }

    // Remote link: with RemoteUse set, logging in on the reading server links to the CRemote host, run as its
    // own program, and GetDateTime answers; an upgrade file is read from the Upgrade folder beside the host.
    [Fact]
    public void LoginWithRemoteUseLinksToTheCRemoteHost()
    {
        int nPort = DicomJobsTests.FreePort();
        ProcessStartInfo start = new ProcessStartInfo("mono", "RemoteHost.exe " + nPort) { WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false, RedirectStandardOutput = true };
        using (ReadingServerFixture server = new ReadingServerFixture())
        using (Process host = Process.Start(start))
        {
            try
            {
                host.StandardOutput.ReadLine(); // written once CRemote is registered
                OnMainForm(form =>
                {
                    Settings["ServerURL"] = server.Url;
                    Settings["RemoteUse"] = "1";
                    Settings["RemotePort"] = nPort.ToString();
                    Assert.True(form.SetLogin("hospital", "pw", false, false).IsSucceed);
                    Assert.True(Math.Abs((JobAssist.RemoteObject.GetDateTime() - DateTime.Now).TotalMinutes) < 1);
                });
                string sFile = "t" + Guid.NewGuid().ToString("N") + ".bin";
                Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Upgrade"));
                File.WriteAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Upgrade", sFile), new byte[] { 1, 2, 3 });
                using (var db = new MySql.Data.MySqlClient.MySqlConnection(CysaniaTests.MariaDb))
                {
                    db.Open();
                    var cmd = new MySql.Data.MySqlClient.MySqlCommand("REPLACE INTO jtupglsta VALUES ('U1', @sub, 'SYDEVO', @file, @file, Now())", db);
                    cmd.Parameters.AddWithValue("@sub", sFile.Substring(1, 8));
                    cmd.Parameters.AddWithValue("@file", sFile);
                    cmd.ExecuteNonQuery();
                }
                Assert.Equal(new byte[] { 1, 2, 3 }, (byte[])JobAssist.RemoteObject.GetUpgradeFile("U1", sFile.Substring(1, 8)).Value);
            }
            finally
            {
                host.Kill();
            }
        }
    }

    // Configuration: a value saved from the tab is set in the setting's type; one that does not convert is refused.
    [Fact]
    public void ConfigurationSavesASettingInItsType()
    {
        OnMainForm(form =>
        {
            ucConfiguration uc = Open<ucConfiguration>(form, "CONFIG");
            DataGridView dgv = Get<DataGridView>(uc, "dgvSettings");
            dgv.CurrentCell = dgv.Rows.Cast<DataGridViewRow>().Single(x => "Time_SendList".Equals(x.Cells[0].Value)).Cells[0];
            TextBox tbValue = Get<TextBox>(uc, "tbValue");
            tbValue.Text = "25";
            Click(uc, "btnSave");
            tbValue.Text = "soon";
            Click(uc, "btnSave");
            Assert.Equal(25, Settings["Time_SendList"]);
            Assert.Equal("25", dgv.CurrentRow.Cells[1].Value);
            Assert.Contains("Time_SendList|^@^|25\r\n", JobAssist.GetSettingText()); // the settings text gives each value
        });
    }

    // Test table: the tab shows JobAssist.SendList itself; Refresh counts what was queued since, Clear empties it.
    [Fact]
    public void TestTableShowsAndClearsTheSendList()
    {
        OnMainForm(form =>
        {
            ucTestTable uc = Open<ucTestTable>(form, "TESTTABLE");
            Assert.Same(JobAssist.SendList, Get<DataGridView>(uc, "dgvSendList").DataSource);
            JobAssist.SendListAdd(new NameValueCollection { { "H2KEY1", "K1" }, { "H2PATH", "/tmp/case" } });
            Click(uc, "btnRefresh");
            Assert.Equal("Count : 1", Get<Label>(uc, "lblCount").Text);
            Click(uc, "btnClear");
            Assert.Equal(0, JobAssist.SendListCount);
            Assert.Equal("Count : 0", Get<Label>(uc, "lblCount").Text);
        });
    }

    // SQL view on the Ray target: Execute runs the text on its PostgreSQL database and shows the rows affected,
    // Select shows the rows read.
    [Fact]
    public void SqlViewRunsTextOnTheRayDatabase()
    {
        OnMainForm(form =>
        {
            ucSqlView uc = Open<ucSqlView>(form, "SQL");
            TextBox tbSql = Get<TextBox>(uc, "tbSql");
            tbSql.Text = "DROP TABLE IF EXISTS sqlview_test; CREATE TABLE sqlview_test (n int); INSERT INTO sqlview_test VALUES (1), (2)";
            Click(uc, "btnExecute");
            Assert.Equal("Affected : 2", Get<Label>(uc, "lblResult").Text);
            tbSql.Text = "SELECT n FROM sqlview_test ORDER BY n";
            Click(uc, "btnSelect");
            Assert.Equal("Rows : 2", Get<Label>(uc, "lblResult").Text);
            Assert.Equal(2, ((DataTable)Get<DataGridView>(uc, "dgvResult").DataSource).Rows[1]["n"]);
            tbSql.Text = "DROP TABLE sqlview_test";
            Click(uc, "btnExecute");
        });
    }

    // Closing tabs and force quit: CLOSE closes the selected tab; Lab -> EXIT logs out and ends the program.
    [Fact]
    public void CloseClosesTheSelectedTabAndExitLogsOutAndQuits()
    {
        OnMainForm(form =>
        {
            Open<ucConfiguration>(form, "CONFIG");
            Open<ucTestTable>(form, "TESTTABLE");
            Run(form, "CLOSE");
            Assert.Equal(new[] { typeof(ucLogin), typeof(ucConfiguration) }, Tabs(form).TabPages.Cast<TabPage>().Select(x => x.Controls[0].GetType()));

            JobAssist.ServerToken = "token";
            Run(form, "EXIT");
            Assert.True(Pump(() => form.IsDisposed || !form.Visible));
            Assert.Equal("", JobAssist.ServerToken);
        });
    }
}
