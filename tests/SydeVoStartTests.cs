using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class SydeVoStartTests
{
    // Start (job 1): frmMain reads Agent_Setting.ini beside the program (Language English), shows
    // its tool bar and, with no automatic login, opens the login tab on the start timer.
    [Fact]
    public void MainWindowStartsOnTheLoginTab()
    {
        // The program looks for the file beside the running executable, which in a test run is
        // the test host; the copy that the build puts beside SydeVo.exe is lent to it.
        string sIni = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Agent_Setting.ini");
        bool bLent = !File.Exists(sIni);
        if (bLent)
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Agent_Setting.ini"), sIni);
        }

        string sLoginTab = null;
        string[] asToolBar = null;
        Exception error = null;
        Thread thread = new Thread(() =>
        {
            try
            {
                using (SydeVo.frmMain form = new SydeVo.frmMain())
                {
                    form.Show();
                    TabControl tabMain = form.Controls.Find("tabMain", true).OfType<TabControl>().Single();
                    DateTime dtUntil = DateTime.Now.AddSeconds(30);
                    while (tabMain.TabPages.Count == 0 && DateTime.Now < dtUntil)
                    {
                        Application.DoEvents();
                        Thread.Sleep(20);
                    }
                    sLoginTab = tabMain.TabPages.Cast<TabPage>().Where(x => x.Controls.Count > 0 && x.Controls[0] is SydeVo.ucLogin).Select(x => x.Text).FirstOrDefault();
                    ToolStrip toolStrip = form.Controls.Find("toolStrip1", true).OfType<ToolStrip>().Single();
                    asToolBar = toolStrip.Items.Cast<ToolStripItem>().Where(x => x.Available && !(x is ToolStripSeparator)).Select(x => x.Text).ToArray();
                    form.Close();
                }
            }
            catch (Exception ex)
            {
                error = ex;
            }
        });
        thread.IsBackground = true;
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        bool bJoined = thread.Join(TimeSpan.FromSeconds(60));
        if (bLent)
        {
            File.Delete(sIni);
        }

        Assert.True(bJoined, "frmMain did not come up (a message box may be waiting)");
        Assert.Null(error);
        Assert.Equal("Login", sLoginTab);
        Assert.Equal(new[] { "Configuration", "Close" }, asToolBar);
    }
}
