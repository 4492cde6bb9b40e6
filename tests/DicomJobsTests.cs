using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DicomSharp;
using SydeVo;
using Xunit;

public class DicomJobsTests
{
    // DicomSharp reads DICOM.tag from the working directory; the build copies it to the test output.
    internal static string NewDir()
    {
        Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        string dir = Path.Combine(Path.GetTempPath(), "dj" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    // A free port on 127.0.0.1: any one, or the first free one from nFrom up.
    internal static int FreePort(int nFrom = 0)
    {
        for (int port = nFrom; ; port++)
        {
            var probe = new TcpListener(IPAddress.Loopback, port);
            try { probe.Start(); } catch (SocketException) { continue; }
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }

    static Process Start(string exe, string args)
    {
        return Process.Start(new ProcessStartInfo(exe, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
    }

    // Waits for a dcmtk tool; with bPump the window thread keeps pumping, since the gateway calls back into it.
    static string Finish(Process p, bool bPump = false)
    {
        var output = p.StandardOutput.ReadToEndAsync();
        var error = p.StandardError.ReadToEndAsync();
        PumpUntil(() => p.HasExited, 60, bPump);
        Assert.True(p.HasExited && p.ExitCode == 0, p.StartInfo.FileName + ": " + output.Result + error.Result);
        return output.Result + error.Result;
    }

    static string Run(string exe, string args) => Finish(Start(exe, args));

    static void PumpUntil(Func<bool> done, int nSeconds = 30, bool bPump = true)
    {
        for (DateTime until = DateTime.Now.AddSeconds(nSeconds); !done() && DateTime.Now < until; Thread.Sleep(20))
        {
            if (bPump) Application.DoEvents();
        }
    }

    // Window work runs on an STA thread, as Program.Main runs frmMain; a hang (a message box waiting) fails the test.
    static void OnUiThread(Action action)
    {
        Exception error = null;
        var thread = new Thread(() => { try { action(); } catch (Exception ex) { error = ex; } }) { IsBackground = true };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        Assert.True(thread.Join(TimeSpan.FromSeconds(120)), "the window did not finish (a message box may be waiting)");
        if (error != null) throw new Exception("window thread", error);
    }

    static T Find<T>(Control parent, string sName) where T : Control => parent.Controls.Find(sName, true).OfType<T>().Single();

    // A secondary capture image of patient P001, study 1.2.3.4 (accession ACC1), written by dcmtk.
    internal static string MakeFile(string dir)
    {
        string dump = Path.Combine(dir, "a.txt"), file = Path.Combine(dir, "a.dcm");
        File.WriteAllText(dump, "(0008,0016) UI =SecondaryCaptureImageStorage\n(0008,0018) UI [1.2.3.4.5]\n(0008,0020) DA [20240102]\n"
            + "(0008,0050) SH [ACC1]\n(0008,0060) CS [OT]\n(0010,0010) PN [Hong^Gildong]\n(0010,0020) LO [P001]\n(0020,000d) UI [1.2.3.4]\n"
            + "(0020,000e) UI [1.2.3.4.1]\n(0028,0002) US 1\n(0028,0004) CS [MONOCHROME2]\n(0028,0010) US 2\n(0028,0011) US 2\n(0028,0100) US 16\n"
            + "(0028,0101) US 16\n(0028,0102) US 15\n(0028,0103) US 0\n(7fe0,0010) OW 0001\\0200\\0300\\0fff\n");
        Run("dump2dcm", "+ti " + dump + " " + file);
        return file;
    }

    // dcmqrscp with its own config in a temp folder, holding the study that storescu stored in it.
    internal sealed class Archive : IDisposable
    {
        public readonly int Port = FreePort();
        readonly Process m_proc;

        public Archive(string dir, string file)
        {
            string db = Path.Combine(dir, "db"), cfg = Path.Combine(dir, "qr.cfg");
            Directory.CreateDirectory(db);
            File.WriteAllText(cfg, $"NetworkTCPPort = {Port}\nMaxPDUSize = 16384\nMaxAssociations = 16\nHostTable BEGIN\nHostTable END\n"
                + $"VendorTable BEGIN\nVendorTable END\nAETable BEGIN\nQRSCP {db} RW (10, 100mb) ANY\nAETable END\n");
            m_proc = Start("dcmqrscp", "-c " + cfg);
            for (int i = 0; i < 50 && !Listening(Port); i++) Thread.Sleep(100);
            Run("storescu", "-aec QRSCP 127.0.0.1 " + Port + " " + file);
        }

        static bool Listening(int nPort)
        {
            try { using (new TcpClient("127.0.0.1", nPort)) return true; } catch (SocketException) { return false; }
        }

        public void Dispose()
        {
            m_proc.Kill();
            m_proc.WaitForExit();
        }
    }

    // Set up as ucInterwork sets JobAssist.DicomConn up for KAHP (HostIP, HostPort and the AE titles).
    static DicomProc NewProc(int nPort, string sCalled)
    {
        return new DicomProc { ServerIp = "127.0.0.1", ServerPort = nPort, CalledAETitle = sCalled, CallingAETitle = "SYDEVO", MaximumPDU = 1024 };
    }

    // Gateway (job 4): the tab's Run button starts the C-STORE receiver on the tab's port and folder.
    [Fact]
    public void GatewayTabReceivesStorescuShowsTheClientAnswersEchoscuAndRunsAgainOnTheSamePort()
    {
        string dir = NewDir(), src = MakeFile(dir), inbox = Path.Combine(dir, "inbox");
        int port = FreePort(9000 + new Random().Next(900)); // the tab's port box stops at 10000
        string sClient = null, sFolder = null;
        int nAfterClose = -1;
        OnUiThread(() =>
        {
            using (var form = new Form())
            {
                var uc = new CStoreControl { Dock = DockStyle.Fill };
                form.Controls.Add(uc);
                form.Show();
                Find<NumericUpDown>(uc, "nudPort").Value = port;
                Find<TextBox>(uc, "tbDowoloadFolder").Text = inbox; // what the Select button's folder dialog fills in
                CheckBox cbRun = Find<CheckBox>(uc, "cbRun");
                TreeView tvwClient = Find<TreeView>(uc, "tvwClient");
                cbRun.Checked = true;

                // A connection held open shows in the tree until it closes (a storescu association may come and go
                // within one pump).
                using (new TcpClient("127.0.0.1", port))
                {
                    PumpUntil(() => tvwClient.Nodes.Count > 0);
                    sClient = tvwClient.Nodes[0].Text;
                    sFolder = tvwClient.Nodes[0].Nodes[0].Text;
                }
                PumpUntil(() => tvwClient.Nodes.Count == 0);
                nAfterClose = tvwClient.Nodes.Count;
                Finish(Start("storescu", $"127.0.0.1 {port} {src}"), true);

                cbRun.Checked = false;
                cbRun.Checked = true;
                Finish(Start("echoscu", $"127.0.0.1 {port}"), true);
                cbRun.Checked = false;
                form.Close();
            }
        });

        Assert.Equal("Client[1]", sClient);
        Assert.StartsWith("Folder:" + inbox, sFolder);
        Assert.Equal(0, nAfterClose);
        string dump = Run("dcmdump", Directory.GetFiles(inbox, "*", SearchOption.AllDirectories).Single());
        Assert.Contains("(0008,0018) UI [1.2.3.4.5]", dump);
        Assert.Contains("(0010,0010) PN [Hong^Gildong]", dump);
    }

    // Request list (job 8), PacsPlus: the search reads pacs_study through unixODBC; the menu's requests run up to
    // the Access step, whose SQL the example ini leaves out (Mono has no OleDb). Cancel is disabled in the menu.
    [Fact]
    public void RequestListSearchesThePacsThroughOdbcAndItsCommandsRunUpToTheAccessStep()
    {
        // The program reads Agent_Setting.ini beside the running executable, here the test host, whose folder
        // other test runs on this machine may be lending theirs to.
        string sIni = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Agent_Setting.ini");
        PumpUntil(() => !File.Exists(sIni), 60, false);
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Agent_Setting.PacsPlus.ini"), sIni);
        var settings = (System.Configuration.SettingsBase)typeof(frmMain).Assembly.GetType("SydeVo.Properties.Settings").GetProperty("Default").GetValue(null);
        var saved = settings.Properties.Cast<System.Configuration.SettingsProperty>().ToDictionary(x => x.Name, x => settings[x.Name]);
        var messages = new List<string>();
        JobAssist.OnMessageEventHandler onMessage = (sMessage, eStatus) => messages.Add(sMessage);
        string[] asKeys = null;
        var commands = new Dictionary<string, string>();
        try
        {
            OnUiThread(() =>
            {
                using (var form = new frmMain())
                {
                    form.Show();
                    TabControl tabMain = Find<TabControl>(form, "tabMain");
                    PumpUntil(() => tabMain.TabPages.Count > 0);
                    JobAssist.OnMessage += onMessage;
                    // The button shows after a login; its command opens the tab (ButtonsRun does the same).
                    Find<ToolStrip>(form, "toolStrip1").Items["tbarbRequestList"].PerformClick();
                    ucRequestList uc = tabMain.SelectedTab.Controls.OfType<ucRequestList>().Single();
                    PumpUntil(() => Find<ComboBox>(uc, "cbo_state").Items.Count > 0);
                    Find<DateTimePicker>(uc, "dttpStudyDate2").Value = new DateTime(2024, 12, 31);
                    Find<DateTimePicker>(uc, "dttpStudyDate1").Value = new DateTime(2023, 1, 1);
                    Find<TextBox>(uc, "tbPatientID").Text = "P001";
                    Find<Button>(uc, "btnSearch").PerformClick();
                    DataGridView grd1 = Find<DataGridView>(uc, "grd1");
                    asKeys = grd1.Rows.Cast<DataGridViewRow>().Select(x => x.Cells["STUDYKEY"].Value.ToString()).ToArray();

                    grd1.ClearSelection();
                    grd1.Rows[1].Selected = true; // S1001
                    foreach (string sItem in new[] { "cmsRequestNormal", "cmsRequestEmergency", "cmsRequestOldfilm" })
                    {
                        var item = (ToolStripItem)typeof(ucRequestList).GetField(sItem, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(uc);
                        messages.Clear();
                        item.PerformClick();
                        commands[item.Tag.ToString()] = string.Join("\n", messages);
                    }
                    JobAssist.OnMessage -= onMessage;
                    form.Close();
                }
            });
        }
        finally
        {
            JobAssist.OnMessage -= onMessage;
            File.Delete(sIni);
            foreach (var pair in saved) settings[pair.Key] = pair.Value; // the next window starts from the same settings
        }

        Assert.Equal(new[] { "S1002", "S1001" }, asKeys);
        // Each reaches the Access table (SQL_DelUnique); related gets there only when SQL_SelPacsList2 found the
        // patient's other study.
        Assert.All(commands.Values, x => Assert.Contains("SQL Code : SQL_DelUnique", x));
        Assert.Equal(3, commands.Count);
    }

    // The archive rejects a wrong called AE title: the search ends with no rows (the query itself was read back
    // as a row), not at its 60-second limit (Timeout). On a port nobody listens on the search has no rows and
    // the retrieve ends as ErrorConnect.
    [Fact]
    public void RejectedOrRefusedAssociationEndsTheSearchWithNoRowsAndTheRetrieveAsConnectError()
    {
        // The search's timer ticks, as in ucRequestList, on a thread that holds a window (Mono ticks no other).
        OnUiThread(() =>
        {
            using (var form = new Form())
            {
                form.Show();
                string dir = NewDir();
                using (var archive = new Archive(dir, MakeFile(dir)))
                {
                    DicomProc proc = NewProc(archive.Port, "WRONG");
                    Assert.Empty(proc.Find("P001", "", "", "", "").Rows);
                    Assert.Equal(DicomProc.enFindState.Completed, proc.FindState);
                }

                DicomProc closed = NewProc(FreePort(), "QRSCP");
                Assert.Empty(closed.Find("P001", "", "", "", "").Rows);
                closed.TargetFolder = Path.Combine(dir, "get");
                closed.GetStudy("1.2.3.4", "ACC1");
                Assert.Equal(DicomProc.enGetState.ErrorConnect, closed.GetState);
                Assert.Equal("Connection error", closed.ErrorDesc);
            }
        });
    }

    // An archive that takes the connection and then says nothing: the retrieve ends at its 30-second limit.
    [Fact]
    public void SilentArchiveEndsTheRetrieveAsTimeout()
    {
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        try
        {
            OnUiThread(() =>
            {
                using (var form = new Form())
                {
                    form.Show();
                    DicomProc proc = NewProc(((IPEndPoint)silent.LocalEndpoint).Port, "QRSCP");
                    proc.TargetFolder = Path.Combine(NewDir(), "get");
                    proc.GetStudy("1.2.3.4", "ACC1");
                    Assert.Equal(DicomProc.enGetState.Timeout, proc.GetState);
                }
            });
        }
        finally { silent.Stop(); }
    }

    // Gateway: the receiver reports a stored file once it is written whole.
    [Fact]
    public void ReceivedFileIsReportedWhenItIsWhole()
    {
        string dir = NewDir(), src = MakeFile(dir), sPatient = null;
        var server = new DicomServer { SaveFolder = Path.Combine(dir, "inbox") };
        server.OnClientConnect += (sClientId, sFolder) => server.GetClient(server.ClientCount - 1).OnReceiveFile += sFile =>
        {
            try { DicomSet ds = DicomSet.FromFile(sFile); sPatient = ds.GetString(0x00100010); ds.Dispose(); }
            catch (Exception ex) { sPatient = ex.Message; }
        };
        int port = FreePort();
        server.Listen("127.0.0.1", port, 10);
        Run("storescu", $"127.0.0.1 {port} {src}");
        server.Close();
        Assert.Equal("Hong^Gildong", sPatient);
    }

    // JobAssist's image step on a JPEG lossless (process 14) file: the backup is made and the file is read, its
    // frame taken and the dataset cloned; the raw pixels come from the Windows-only jpeg2raw.dll, where it stops here.
    [Fact]
    public void JpegProcess14FileIsBackedUpAndOpenedUpToTheNativeCodec()
    {
        string dir = NewDir(), jpeg = Path.Combine(dir, "j.dcm"), backup = Path.Combine(dir, "backup", "j.dcm");
        Run("dcmcjpeg", "+el " + MakeFile(dir) + " " + jpeg);
        byte[] abBefore = File.ReadAllBytes(jpeg);

        var ret = JobAssist.JpegLs14Transcode(jpeg, backup);

        Assert.True(ret.IsFailed);
        Assert.Contains("jpeg2raw", ret.Messages[0].Subject);
        Assert.Equal(abBefore, File.ReadAllBytes(jpeg));
        Assert.Equal(abBefore, File.ReadAllBytes(backup));
    }
}
