/*
 * Runs the application's main window. A toolbar click or a configured auto-run passes an
 * upper-case command tag to RunCommand, which opens or focuses one tab per tool view, logs in or
 * out, or exits. Each tool tab is tagged with a CWidnowInfo style, and GetWindowIndex uses that
 * style to find the tab again. Startup has a fixed order: Load applies Agent_Setting.ini to the
 * settings and wires the JobAssist events, then a timer tick runs InitForm, which starts the
 * external program and tries an automatic login. A successful login reveals the buttons enabled in
 * ButtonsUse and auto-opens those listed in ButtonsRun. Messages from JobAssist go to the status
 * bar, the message box and a daily log file, and a 60-second timer clears them.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using RemoteClass;
using Newtonsoft.Json.Linq;
using H2Send;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Dicom;
using Dicom.Network;
using Dicom.Imaging.Codec;

using System.Net.Http;

namespace SydeVo
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Serves as the English caption of the login button and as the default title of the login
        /// tab. With an empty title, ShowLogin falls back to this value in every language.
        /// </summary>
        private const string m_strLoginEng = "Login";

        /// <summary>
        /// Exposes the CRMClass instance held by this form, so other code can read it or replace
        /// it.
        /// </summary>
        public RemoteClass.CRMClass RemoteClient
        {
            get { return m_RemoteClient; }
            set { m_RemoteClient = value; }
        }

        /// <summary>
        /// Created once when the form is constructed, before InitializeComponent runs.
        /// </summary>
        private RemoteClass.CRMClass m_RemoteClient = new RemoteClass.CRMClass();

        public frmMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs once, from the first tick of timStart, after the form has loaded. It prepares the
        /// send list from the comma-separated Test_SendListField setting, starts the external
        /// program and then attempts login.
        /// </summary>
        private void InitForm()
        {
            JobAssist.SendList = JobAssist.SendListInit(Properties.Settings.Default.Test_SendListField.Split(new char[] { ',' }));

            StartOutFile();

            // In English mode the login tab is titled "Login". Otherwise the empty string makes
            // ShowLogin use its default, which is the same text.
            string sUID = "";
            if (Properties.Settings.Default.Language.Equals(LANGUAGE.English))
                sUID = m_strLoginEng;

            // Auto-logs in when stored credentials allow it, otherwise opens the login tab. Any
            // warnings from a failed automatic attempt are shown below.
            CResult cr = SetLogin(sUID);

            JobAssist.ShowResult(cr);
        }

        /// <summary>
        /// Puts the toolbar into its logged-out state before JobAssist starts raising events. The
        /// Init state falls into the same branch of ShowButton as Logout.
        /// </summary>
        private void InitMember()
        {
            ShowButton(enShowState.Init);
            JobAssist.Init();

            // These subscriptions route every JobAssist message to the message box and log file,
            // and every status text to the status bar.
            JobAssist.OnMessage += JobAssist_OnMessage;
            JobAssist.OnStatusMessage += JobAssist_OnStatusMessage;

            JobAssist.SetTarget(Properties.Settings.Default.Target);
        }

        /// <summary>
        /// Loads Agent_Setting.ini from the executable's folder into the application settings,
        /// translates the toolbar when the language is English, and then starts the deferred
        /// initialisation.
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {
            string sPath = Path.GetDirectoryName(Application.ExecutablePath) + @"\Agent_Setting.ini";//설정파일
            if (File.Exists(sPath)) // 파일이 존재하는지 확인
            {
                // Each line is either "SettingName,value" or a continuation line. For example,
                // "ButtonsUse,INTERWORK:1,FILEWATCHER:0" names ButtonsUse, and its value is
                // everything after the first comma, so commas inside a value survive.
                string[] aLine = File.ReadLines(sPath).ToArray();
                // Remembers the most recently named setting, so that continuation lines know where
                // they belong.
                string sName = "";
                foreach (string sTmpLine in aLine)
                {
                    if (sTmpLine.Trim() == "") { continue; } // a blank line names no setting and adds nothing

                    string[] arr_pair = sTmpLine.Split(new string[] { "," }, StringSplitOptions.None);
                    // A line counts as naming a setting only when the text before its first comma
                    // exactly equals an existing setting name; the comparison is case-sensitive.
                    if (Properties.Settings.Default.Properties.Cast<SettingsProperty>().Count(x => x.Name.CompareTo(arr_pair[0]).Equals(0)) > 0)
                    {
                        System.Reflection.PropertyInfo oProperty = Properties.Settings.Default.GetType().GetProperty(arr_pair[0]);

                        string sTmpValue = sTmpLine.Substring(sTmpLine.IndexOf(",") + 1);
                        object oTmpValue = null;
                        // Enum-typed settings are parsed by member name, and all other types are
                        // converted with Convert.ChangeType. A value that does not parse throws
                        // here.
                        if (oProperty.PropertyType.IsEnum)
                            oTmpValue = Enum.Parse(oProperty.PropertyType, sTmpValue);
                        else
                            oTmpValue = Convert.ChangeType(sTmpValue, oProperty.PropertyType);

                        oProperty.SetValue(Properties.Settings.Default, oTmpValue);

                        // Only lines that name a setting update this marker, so a run of
                        // continuation lines all attach to the same setting.
                        sName = arr_pair[0];
                    }
                    else
                    {
                        // A continuation line is converted whole, since it has no name part, and
                        // applied to the setting named last.
                        System.Reflection.PropertyInfo oProperty = Properties.Settings.Default.GetType().GetProperty(sName);
                        object oTmpValue = null;
                        if (oProperty.PropertyType.IsEnum)
                            oTmpValue = Enum.Parse(oProperty.PropertyType, sTmpLine);
                        else
                            oTmpValue = Convert.ChangeType(sTmpLine, oProperty.PropertyType);

                        object oOrgValue = oProperty.GetValue(Properties.Settings.Default, null);
                        // String settings accumulate continuation lines joined by CRLF. For
                        // example, "Target,abc" followed by "def" gives "abc\r\ndef". A non-string
                        // setting is simply overwritten by the continuation value.
                        if (oOrgValue.GetType().Equals(typeof(System.String)))
                            oTmpValue = oOrgValue.ToString() + "\r\n" + oTmpValue.ToString();

                        oProperty.SetValue(Properties.Settings.Default, oTmpValue);
                    }
                }
            }
            else
            {
                // When the ini file is absent, a message is shown and the application is asked to
                // exit.
                MessageBox.Show("missed Config file");
                Application.Exit();
            }


            if (Properties.Settings.Default.Language.Equals(LANGUAGE.English))
            {
                // Read here but not used by the translation below.
                string[] asButtonsUse = Properties.Settings.Default.ButtonsUse.Split(new char[] { ',' });
                // Walks the toolbar only up to the tbars2 separator, so only the buttons before it
                // are renamed in this loop. Configuration, Lab and Close sit after it and are set
                // directly further down.
                foreach (ToolStripItem item in toolStrip1.Items)
                {
                    ToolStripSeparator item_sep = item as ToolStripSeparator;
                    if (item_sep != null)
                    {
                        if (item_sep.Name.CompareTo("tbars2").Equals(0))
                            break;
                    }

                    ToolStripButton item_inner = item as ToolStripButton;
                    if (item_inner != null)
                    {
                        switch (item_inner.Name)
                        {
                            // Buttons that have no case here, such as CreateDcm, RequestList and
                            // ReadList, keep their Korean captions.
                            case "tbarbLogin": tbarbLogin.Text = m_strLoginEng; break;
                            case "tbarbLogout": tbarbLogout.Text = "Logout"; break;
                            case "tbarbInterwork": tbarbInterwork.Text = "Interwork"; break;
                            case "tbarbFolderWatcher": tbarbFolderWatcher.Text = "Watcher"; break;
                            case "tbarbSelectScu": tbarbSelectScu.Text = "Send result"; break;
                        }
                    }
                }

                // Renames two of the Lab drop-down entries. The SqlView and notice-server entries
                // keep their designer captions.
                foreach (ToolStripItem item in tbardLab.DropDownItems)
                {
                    switch (item.Name)
                    {
                        case "tbarbTestTable": tbarbTestTable.Text = "Test data"; break;
                        case "tbarbForcequit": tbarbForcequit.Text = "Force quit"; break;
                    }
                }

                tbarbConfig.Text = "Configuration";
                tbardLab.Text = "Lab";

                toolStripButton1.Text = "Close";
            }

            // Wires the JobAssist events before the timer starts, so messages raised during
            // InitForm are already displayed.
            InitMember();
            // Defers login and the external program start to the first tick, which comes after
            // Load has returned. The designer sets no Interval on this timer, so the WinForms
            // default applies.
            timStart.Start();
        }

        private void timStart_Tick(object sender, EventArgs e)
        {
            // Stopped first so that InitForm runs only once.
            timStart.Stop();
            InitForm();
        }

        /// <summary>
        /// Launches the program named by Start1Exe with Start1Arg when the path is set. A missing
        /// file is reported instead of launched. An empty path does nothing.
        /// </summary>
        private void StartOutFile()
        {
            string sPath = Properties.Settings.Default.Start1Exe.Trim();
            string sArg = Properties.Settings.Default.Start1Arg.Trim();

            if (!sPath.Equals(""))
            {
                if (File.Exists(sPath))
                {
                    System.Diagnostics.Process process = System.Diagnostics.Process.Start(sPath, sArg);
                }
                else
                {
                    JobAssist.ShowResult("다음 파일를 실행할 수 없습니다.", "실행", sPath, false);
                }
            }
        }

        /// <summary>
        /// Called while the form is closing. It kills every running process whose name equals
        /// Start1Exe's file name without its extension, not only the one that StartOutFile
        /// launched.
        /// </summary>
        private void EndOutFile()
        {
            string sPath = Properties.Settings.Default.Start1Exe.Trim();

            Process[] processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(sPath));
            for (int i = 0; i < processes.Length; i++)
            {
                Process p = processes[i];
                p.Kill();
            }
        }

        /// <summary>
        /// Refuses to close while a JobAssist job is running: the close is cancelled and a warning
        /// is shown. The external program is then left alone.
        /// </summary>
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (JobAssist.IsRunning)
            {
                e.Cancel = true;

                CResult cr = new CResult();
                if (!Properties.Settings.Default.Language.Equals(LANGUAGE.English))
                    cr.AddWarning("종료할 수 없습니다.", "작동중입니다.");
                else
                    cr.AddWarning("Cannot Exit", "On Going");

                JobAssist.ShowResult(cr);
                return;
            }

            EndOutFile();
        }

        /// <summary>
        /// Closes the selected tab through the Hide method that matches its control type. With no
        /// tabs open, it closes the form instead, which goes through frmMain_FormClosing.
        /// </summary>
        private CResult CloseTab()
        {
            CResult cr = new CResult();

            if (tabMain.TabPages.Count > 0)
            {
                // Dispatches on the first control of the selected tab, because every Show method
                // places exactly one user control in its tab. Some Hide methods do nothing while a
                // job is running, and in that case the tab stays open.
                if (tabMain.SelectedTab.Controls[0] is ucTestTable)
                {
                    HideTestTable();
                }
                else if (tabMain.SelectedTab.Controls[0] is ucSqlView)
                {
                    HideSqlView();
                }
                else if (tabMain.SelectedTab.Controls[0] is ucInterwork)
                {
                    HideInterwork();
                }
                else if (tabMain.SelectedTab.Controls[0] is ucFileWatcher)
                {
                    HideFileWatcher();
                }
                else if (tabMain.SelectedTab.Controls[0] is ucNoticeServer)
                {
                    HideNoticeServer();
                }
                else if (tabMain.SelectedTab.Controls[0] is ucConfiguration)
                {
                    HideConfig();
                }
                else if (tabMain.SelectedTab.Controls[0] is ucLogServer)
                {
                    HideLogServer();
                }
                else if (tabMain.SelectedTab.Controls[0] is ucCreateDcm)
                {
                    HideCreateDicom();
                }
                else if (tabMain.SelectedTab.Controls[0] is ucLogin)
                {
                    HideLogin();
                }
                else if (tabMain.SelectedTab.Controls[0] is ucRequestList)
                {
                    HideRequestList();
                }
                else if (tabMain.SelectedTab.Controls[0] is CStoreControl)
                {
                    HideGateWay();
                }
                else if (tabMain.SelectedTab.Controls[0] is ucReadList)
                {
                    HideReadList();
                }
                else if (tabMain.SelectedTab.Controls[0] is ucSelectScu)
                {
                    HideSelectScu();
                }
            }
            else
            {
                Close();
            }

            return cr;
        }

        /// <summary>
        /// Intercepts WM_COPYDATA sent to this window by another process. The first string it
        /// carries is taken as a returned ID.
        /// </summary>
        protected override void DefWndProc(ref Message m)
        {
            int msg = m.Msg;

            switch (msg)
            {
                case CopyData.WM_COPYDATA:
                    {
                        CResult cr = new CResult();

                        try
                        {
                            //메시지 쪼개기
                            ArgsStruct args = new ArgsStruct();
                            ManageCopyData mc = new ManageCopyData();

                            // LParam points at the copy-data header. Its lpData field points at an
                            // ArgsStruct, which holds the payload strings.
                            mc = (ManageCopyData)Marshal.PtrToStructure(m.LParam, typeof(ManageCopyData));

                            args = (ArgsStruct)Marshal.PtrToStructure(mc.lpData, typeof(ArgsStruct));

                            // Records the received value in JobAssist.SendReturns, then shows it
                            // in the status bar and appends it to the log as a Receive entry.
                            JobAssist.SendReturns.Add(args.args0);

                            JobAssist_OnStatusMessage(args.args0);
                            SaveLog(CResultElement.enStatus.Receive, "uid:" + args.args0);
                        }
                        catch (Exception ex)
                        {
                            // A marshalling failure is collected and shown rather than thrown out
                            // of the message loop.
                            cr.AddError("DefWndProc 오류", ex.Message);
                        }

                        JobAssist.ShowResult(cr);
                    }
                    break;
            }

            // Every message, WM_COPYDATA included, still reaches the base handler.
            base.DefWndProc(ref m);
        }

        /// <summary>
        /// Returns the index of the first tab whose CWidnowInfo tag has the given style, or -1.
        /// Finding a match also selects that tab, so each Hide method selects a tab just before
        /// removing it. Tabs without a CWidnowInfo tag are skipped.
        /// </summary>
        private int GetWindowIndex(CWidnowInfo.enWindowStyle eStyle, bool bSelect)
        {
            int iReturn = -1;
            for (int i = 0; i < tabMain.TabPages.Count; i++)
            {
                CWidnowInfo oTag = tabMain.TabPages[i].Tag as CWidnowInfo;
                if (oTag != null)
                {
                    if (oTag.Style == eStyle)
                    {
                        tabMain.SelectedIndex = i;
                        iReturn = i;
                        break;
                    }
                }
            }

            return iReturn;
        }

        /// <summary>
        /// Shows the log-server tab, creating it on first use. A second call finds the existing tab
        /// by its style and only selects it, so at most one such tab exists.
        /// </summary>
        private CResult ShowLogServer()
        {
            CResult cr = new CResult();

            int iLogServer = GetWindowIndex(CWidnowInfo.enWindowStyle.LogServer, true);
            if (iLogServer == -1)
            {
                // The tag is what GetWindowIndex later matches on. Without it, the tab could never
                // be found or closed by style.
                CWidnowInfo oTag = new CWidnowInfo(CWidnowInfo.enWindowStyle.LogServer);

                TabPage tabLogServer = new TabPage("로그서버");
                tabLogServer.Tag = oTag;

                ucLogServer uc = new ucLogServer();
                tabLogServer.Controls.Add(uc);

                uc.Dock = DockStyle.Fill;

                tabMain.TabPages.Add(tabLogServer);

                // A new tab is always appended last, so its index is Count - 1.
                tabMain.SelectedIndex = tabMain.TabPages.Count - 1;
            }
            else
            {
                tabMain.SelectedIndex = iLogServer;
            }

            return cr;
        }

        /// <summary>
        /// Disposes the tab's control and then removes the page. GetWindowIndex has already
        /// selected the page by this point.
        /// </summary>
        private void HideLogServer()
        {
            int iLogServer = GetWindowIndex(CWidnowInfo.enWindowStyle.LogServer, true);
            if (iLogServer > -1)
            {
                ucLogServer uc = tabMain.TabPages[iLogServer].Controls[0] as ucLogServer;
                uc.Dispose();

                tabMain.TabPages.RemoveAt(iLogServer);
            }
        }

        /// <summary>
        /// Follows the same find-or-create pattern, keeping one request-list tab with a fixed
        /// Korean title.
        /// </summary>
        private CResult ShowRequestList()
        {
            CResult cr = new CResult();

            int iRequestList = GetWindowIndex(CWidnowInfo.enWindowStyle.RequestList, true);
            if (iRequestList == -1)
            {
                CWidnowInfo oTag = new CWidnowInfo(CWidnowInfo.enWindowStyle.RequestList);

                TabPage tab_item = new TabPage("판독의뢰");
                tab_item.Tag = oTag;

                ucRequestList uc = new ucRequestList();
                tab_item.Controls.Add(uc);

                uc.Dock = DockStyle.Fill;

                tabMain.TabPages.Add(tab_item);

                tabMain.SelectedIndex = tabMain.TabPages.Count - 1;
            }
            else
            {
                tabMain.SelectedIndex = iRequestList;
            }

            return cr;
        }

        /// <summary>
        /// Removes the request-list tab, if present, after disposing its control.
        /// </summary>
        private void HideRequestList()
        {
            int iRequestList = GetWindowIndex(CWidnowInfo.enWindowStyle.RequestList, true);
            if (iRequestList > -1)
            {
                ucRequestList uc = tabMain.TabPages[iRequestList].Controls[0] as ucRequestList;
                uc.Dispose();

                tabMain.TabPages.RemoveAt(iRequestList);
            }
        }

        /// <summary>
        /// Keeps one DICOM creation tab, titled in Korean regardless of language.
        /// </summary>
        private CResult ShowCreateDicom()
        {
            CResult cr = new CResult();

            int iCreateDicom = GetWindowIndex(CWidnowInfo.enWindowStyle.CreateDicom, true);
            if (iCreateDicom == -1)
            {
                CWidnowInfo oTag = new CWidnowInfo(CWidnowInfo.enWindowStyle.CreateDicom);

                TabPage tab_item = new TabPage("이미지의뢰");
                tab_item.Tag = oTag;

                ucCreateDcm uc = new ucCreateDcm();
                tab_item.Controls.Add(uc);

                uc.Dock = DockStyle.Fill;

                tabMain.TabPages.Add(tab_item);

                tabMain.SelectedIndex = tabMain.TabPages.Count - 1;
            }
            else
            {
                tabMain.SelectedIndex = iCreateDicom;
            }

            return cr;
        }

        /// <summary>
        /// Removes the DICOM creation tab, if present.
        /// </summary>
        private void HideCreateDicom()
        {
            int iCreateDicom = GetWindowIndex(CWidnowInfo.enWindowStyle.CreateDicom, true);
            if (iCreateDicom > -1)
            {
                ucCreateDcm uc = tabMain.TabPages[iCreateDicom].Controls[0] as ucCreateDcm;
                uc.Dispose();

                tabMain.TabPages.RemoveAt(iCreateDicom);
            }
        }

        /// <summary>
        /// Keeps one test-data tab. An empty strText gives the default Korean title, and a
        /// non-empty one, such as the English button text, replaces it.
        /// </summary>
        private CResult ShowTestTable(string strText)
        {
            CResult cr = new CResult();

            int iTestTable = GetWindowIndex(CWidnowInfo.enWindowStyle.TestTable, true);
            if (iTestTable == -1)
            {
                CWidnowInfo oTag = new CWidnowInfo(CWidnowInfo.enWindowStyle.TestTable);

                string sTitle = "테스트";
                if (!strText.CompareTo("").Equals(0)) sTitle = strText;
                TabPage tab_item = new TabPage(sTitle);
                
                tab_item.Tag = oTag;

                ucTestTable uc = new ucTestTable();
                tab_item.Controls.Add(uc);

                uc.Dock = DockStyle.Fill;

                tabMain.TabPages.Add(tab_item);

                tabMain.SelectedIndex = tabMain.TabPages.Count - 1;
            }
            else
            {
                tabMain.SelectedIndex = iTestTable;
            }

            return cr;
        }

        /// <summary>
        /// Removes the test-data tab, if present.
        /// </summary>
        private void HideTestTable()
        {
            int iTestTable = GetWindowIndex(CWidnowInfo.enWindowStyle.TestTable, true);
            if (iTestTable > -1)
            {
                ucTestTable uc = tabMain.TabPages[iTestTable].Controls[0] as ucTestTable;
                uc.Dispose();

                tabMain.TabPages.RemoveAt(iTestTable);
            }
        }

        /// <summary>
        /// Keeps one configuration tab. The title comes from strText when it is non-empty.
        /// </summary>
        private CResult ShowConfig(string strText)
        {
            CResult cr = new CResult();

            int iConfig = GetWindowIndex(CWidnowInfo.enWindowStyle.Configuration, true);
            if (iConfig == -1)
            {
                CWidnowInfo oTag = new CWidnowInfo(CWidnowInfo.enWindowStyle.Configuration);

                string sTitle = "환경설정";
                if (!strText.CompareTo("").Equals(0)) sTitle = strText;
                TabPage tabConfiguration = new TabPage(sTitle);
                tabConfiguration.Tag = oTag;

                ucConfiguration uc = new ucConfiguration();
                tabConfiguration.Controls.Add(uc);

                uc.Dock = DockStyle.Fill;

                tabMain.TabPages.Add(tabConfiguration);

                tabMain.SelectedIndex = tabMain.TabPages.Count - 1;
            }
            else
            {
                tabMain.SelectedIndex = iConfig;
            }

            return cr;
        }

        /// <summary>
        /// Removes the configuration tab. ShowButton's reset branch does not call this, so the tab
        /// survives a logout.
        /// </summary>
        private void HideConfig()
        {
            int iConfig = GetWindowIndex(CWidnowInfo.enWindowStyle.Configuration, true);
            if (iConfig > -1)
            {
                ucConfiguration uc = tabMain.TabPages[iConfig].Controls[0] as ucConfiguration;
                uc.Dispose();

                tabMain.TabPages.RemoveAt(iConfig);
            }
        }

        /// <summary>
        /// Keeps one folder-watcher tab. The title comes from strText when it is non-empty.
        /// </summary>
        private CResult ShowFileWatcher(string strText)
        {
            CResult cr = new CResult();

            int iFileWatcher = GetWindowIndex(CWidnowInfo.enWindowStyle.FileWatcher, true);
            if (iFileWatcher == -1)
            {
                CWidnowInfo oTag = new CWidnowInfo(CWidnowInfo.enWindowStyle.FileWatcher);

                string sTitle = "폴더감시";
                if (!strText.CompareTo("").Equals(0)) sTitle = strText;
                TabPage tab_item = new TabPage(sTitle);

                tab_item.Tag = oTag;

                ucFileWatcher uc = new ucFileWatcher();
                tab_item.Controls.Add(uc);

                uc.Dock = DockStyle.Fill;

                tabMain.TabPages.Add(tab_item);

                tabMain.SelectedIndex = tabMain.TabPages.Count - 1;
            }
            else
            {
                tabMain.SelectedIndex = iFileWatcher;
            }

            return cr;
        }

        /// <summary>
        /// Leaves the folder-watcher tab open while a JobAssist job is running, so it is not torn
        /// down mid-work. This applies even when a logout reset calls it.
        /// </summary>
        private void HideFileWatcher()
        {
            if (!JobAssist.IsRunning)
            {
                int iFileWatcher = GetWindowIndex(CWidnowInfo.enWindowStyle.FileWatcher, true);
                if (iFileWatcher > -1)
                {
                    ucFileWatcher uc = tabMain.TabPages[iFileWatcher].Controls[0] as ucFileWatcher;
                    uc.Dispose();

                    tabMain.TabPages.RemoveAt(iFileWatcher);
                }
            }
        }

        /// <summary>
        /// Keeps one notice-server tab with a fixed Korean title.
        /// </summary>
        private CResult ShowNoticeServer()
        {
            CResult cr = new CResult();

            int iNoticeServer = GetWindowIndex(CWidnowInfo.enWindowStyle.NoticeServer, true);
            if (iNoticeServer == -1)
            {
                CWidnowInfo oTag = new CWidnowInfo(CWidnowInfo.enWindowStyle.NoticeServer);

                TabPage tab_item = new TabPage("알림서버");
                tab_item.Tag = oTag;

                ucNoticeServer uc = new ucNoticeServer();
                tab_item.Controls.Add(uc);

                uc.Dock = DockStyle.Fill;

                tabMain.TabPages.Add(tab_item);

                tabMain.SelectedIndex = tabMain.TabPages.Count - 1;
            }
            else
            {
                tabMain.SelectedIndex = iNoticeServer;
            }

            return cr;
        }

        /// <summary>
        /// Removes the notice-server tab, if present.
        /// </summary>
        private void HideNoticeServer()
        {
            int iNoticeServer = GetWindowIndex(CWidnowInfo.enWindowStyle.NoticeServer, true);
            if (iNoticeServer > -1)
            {
                ucNoticeServer uc = tabMain.TabPages[iNoticeServer].Controls[0] as ucNoticeServer;
                uc.Dispose();

                tabMain.TabPages.RemoveAt(iNoticeServer);
            }
        }

        /// <summary>
        /// Keeps one interwork tab. The new control's OnRun event drives the status-bar progress
        /// indicator.
        /// </summary>
        private CResult ShowInterwork(string strText)
        {
            CResult cr = new CResult();

            int iInterwork = GetWindowIndex(CWidnowInfo.enWindowStyle.Interwork, true);
            if (iInterwork == -1)
            {
                CWidnowInfo oTag = new CWidnowInfo(CWidnowInfo.enWindowStyle.Interwork);

                string sTitle = "연동";
                if (!strText.CompareTo("").Equals(0)) sTitle = strText;
                TabPage tab_item = new TabPage(sTitle);

                tab_item.Tag = oTag;

                ucInterwork uc = new ucInterwork();
                // Subscribed only when the tab is created. A reused tab keeps its original
                // subscription.
                uc.OnRun += new ucInterwork.OnRunEventHandler(Interwork_OnRun);
                tab_item.Controls.Add(uc);

                uc.Dock = DockStyle.Fill;

                tabMain.TabPages.Add(tab_item);

                tabMain.SelectedIndex = tabMain.TabPages.Count - 1;
            }
            else
            {
                tabMain.SelectedIndex = iInterwork;
            }

            return cr;
        }

        /// <summary>
        /// Shows the marquee progress bar while interwork reports that it is running, and hides it
        /// when it stops.
        /// </summary>
        private void Interwork_OnRun(bool bRun)
        {
            if (bRun)
            {
                sbarpRun.Visible = true;
            }
            else
            {
                sbarpRun.Visible = false;
            }
        }

        /// <summary>
        /// Like HideFileWatcher, it does nothing while a job is running.
        /// </summary>
        private void HideInterwork()
        {
            if (!JobAssist.IsRunning)
            {
                int iInterwork = GetWindowIndex(CWidnowInfo.enWindowStyle.Interwork, true);
                if (iInterwork > -1)
                {
                    ucInterwork uc = tabMain.TabPages[iInterwork].Controls[0] as ucInterwork;
                    uc.Dispose();

                    tabMain.TabPages.RemoveAt(iInterwork);
                }
            }
        }

        /// <summary>
        /// Init and Logout share ShowButton's reset branch. Logon shows the session controls. Use
        /// reveals the feature buttons listed in its arguments.
        /// </summary>
        public enum enShowState
        {
            Init,
            Logout,
            Logon,
            Use
        }

        /// <summary>
        /// Sets toolbar visibility for a login state. Logon and Use are applied one after the other
        /// on a successful login: first the common controls, then the configured feature buttons.
        /// </summary>
        private void ShowButton(enShowState eState, params string[] asButtons)
        {
            switch (eState)
            {
                case enShowState.Logon:
                    sbarpRun.Visible = true; // 작동중일때 계속 표시, 중지되었을때 표시하지 않음
                    tbardLab.Visible = true;
                    tbarbLogout.Visible = true;
                    tbars2.Visible = true; // 조회버튼 分割線
                    break;
                case enShowState.Use:
                    // Each entry has the form "NAME:FLAG". For example, ["INTERWORK:1", "
                    // FILEWATCHER:0"] shows only the interwork button. Entries without exactly one
                    // colon-separated pair are ignored.
                    for (int i = 0; i < asButtons.Length; i++)
                    {
                        string[] asPair = asButtons[i].Trim().Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                        if (asPair.Length == 2)
                        {
                            // The entry is trimmed before splitting, but the flag part is not.
                            // "INTERWORK: 1" therefore leaves " 1", which does not match.
                            if (asPair[1] == "1")
                            {
                                // Names match case-insensitively. Unknown names are ignored, and
                                // no Use entry ever hides a button.
                                switch (asPair[0].Trim().ToUpper())
                                {
                                    case "INTERWORK": this.tbarbInterwork.Visible = true; break;
                                    case "FILEWATCHER": this.tbarbFolderWatcher.Visible = true; break;
                                    case "LOGSERVER": this.tbarbLogServer.Visible = true; break;
                                    case "CREATEDCM": this.tbarbCreateDcm.Visible = true; break;
                                    case "REQUESTLIST": this.tbarbRequestList.Visible = true; break;
                                    case "NOTICESERVER": this.tbarbNoticeServer.Visible = true; break;
                                    case "READLIST": this.tbarbReadList.Visible = true; break;
                                    case "SELECTSCU": this.tbarbSelectScu.Visible = true; break;
                                    case "GATEWAY": this.tbarbCStore.Visible = true; break;
                                }
                            }
                        }
                    }
                    break;
                // Reset for Init and Logout. It hides every feature button and the login button,
                // clears the user label and closes the feature tabs. The login and configuration
                // tabs are left open, and the guarded Hide methods keep their tabs while a job is
                // running.
                default:
                    sbarpRun.Visible = false; // 작동중일때 계속 표시, 중지되었을때 표시하지 않음
                    sbarUserID.Text = "";
                    tbarbLogin.Visible = false;
                    tbardLab.Visible = false;
                    tbars1.Visible = false; // 연동버튼 分割線
                    tbars2.Visible = false; // 조회버튼 分割線
                    tbarbLogout.Visible = false;
                    tbarbFolderWatcher.Visible = false; // 파일감시
                    tbarbLogServer.Visible = false;
                    tbarbCreateDcm.Visible = false; // 의뢰문서생성
                    tbarbRequestList.Visible = false;
                    tbarbNoticeServer.Visible = false;
                    tbarbInterwork.Visible = false; // 연동
                    tbarbReadList.Visible = false;
                    tbarbSelectScu.Visible = false;
                    tbarbCStore.Visible = false;

                    HideInterwork();
                    HideFileWatcher();
                    HideNoticeServer();
                    HideCreateDicom();
                    HideLogServer();
                    HideRequestList();
                    HideSqlView();
                    HideGateWay();
                    HideTestTable();
                    HideReadList();
                    HideSelectScu();
                    break;
            }
        }

        /// <summary>
        /// 자동으로 실행시킬 버튼(화면) 활성화 작업
        /// </summary>
        private void RunButton()
        {
            // Collects the result of every auto-opened command and shows them together at the end.
            CResult cr = new CResult();

            string[] asButtonsRun = Properties.Settings.Default.ButtonsRun.Trim().Split(new char[] { ',' });
            string sButtonsUse = Properties.Settings.Default.ButtonsUse.ToUpper();

            for (int i = 0; i < asButtonsRun.Length; i++)
            {
                // Example: a ButtonsRun entry " interwork " becomes "INTERWORK" and runs only if
                // ButtonsUse, upper-cased, contains the text "INTERWORK:1".
                string sRun = asButtonsRun[i].Trim().ToUpper();

                string sTmp = string.Format("{0}:1", sRun);

                if (sButtonsUse.IndexOf(sTmp) > -1)
                {
                    // Looks for a toolbar item tagged with the command. Only top-level toolbar
                    // items are searched, so Lab drop-down entries never match.
                    ToolStripItem[] aItems = toolStrip1.Items.Cast<ToolStripItem>().Where(x => x.Tag != null && x.Tag.ToString().CompareTo(sRun).Equals(0)).ToArray();
                    ToolStripItem item = null;
                    // The item is passed only in English mode, so that the tab takes the
                    // translated button caption. Otherwise the Show method uses its default Korean
                    // title.
                    if (aItems.Count() > 0 && Properties.Settings.Default.Language.Equals(LANGUAGE.English))
                        item = aItems.First();

                    cr.AddResult(RunCommand(sRun, item));
                }
            }

            JobAssist.ShowResult(cr);
        }

        /// <summary>
        /// Opens the login tab or selects the existing one. Unlike the other Show methods, it does
        /// not select a newly added tab.
        /// </summary>
        private void ShowLogin(string strText)
        {
            int iLogin = GetWindowIndex(CWidnowInfo.enWindowStyle.Login, true);
            if (iLogin == -1)
            {
                CWidnowInfo oTag = new CWidnowInfo(CWidnowInfo.enWindowStyle.Login);

                string sTitle = m_strLoginEng;
                if (!strText.CompareTo("").Equals(0)) sTitle = strText;
                TabPage tab_item = new TabPage(sTitle);

                tab_item.Tag = oTag;

                ucLogin uc = new ucLogin();
                // The handler is removed again in HideLogin before the control is disposed.
                uc.OnLogin += Login_OnLogin;
                tab_item.Controls.Add(uc);

                uc.Dock = DockStyle.Fill;

                tabMain.TabPages.Add(tab_item);

                // The login button is hidden while the login tab is open.
                tbarbLogin.Visible = false;
                tbars2.Visible = false;
            }
            else
            {
                tabMain.SelectedIndex = iLogin;
            }
        }

        /// <summary>
        /// Closes the login tab. The login button and separator reappear only if no server token is
        /// held, which happens when the tab is closed without logging in.
        /// </summary>
        private void HideLogin()
        {
            int iLogin = GetWindowIndex(CWidnowInfo.enWindowStyle.Login, true);
            if (iLogin > -1)
            {
                ucLogin uc = tabMain.TabPages[iLogin].Controls[0] as ucLogin;
                uc.OnLogin -= Login_OnLogin;
                uc.Dispose();

                tabMain.TabPages.RemoveAt(iLogin);

                if (JobAssist.ServerToken.Equals(""))
                {
                    tbarbLogin.Visible = true;
                    tbars2.Visible = true;
                }
            }
        }

        /// <summary>
        /// Called when the login tab submits. This is always a primary login (bSecond false).
        /// Remember settings are saved only after the server accepts the credentials.
        /// </summary>
        private void Login_OnLogin(string sID, string sPwd, bool bAuto, bool bRemember)
        {
            CResult cr = SetLogin(sID, sPwd, bAuto, false);
            if (cr.IsSucceed)
            {
                Properties.Settings.Default.Login_Remember = bRemember;
                if (bRemember)
                {
                    // The stored ID is left unchanged when remember is off. SetLogin has already
                    // saved the ID entered.
                    Properties.Settings.Default.Login_ID = sID;
                }
                Properties.Settings.Default.Save();

                HideLogin();
            }

            JobAssist.ShowResult(cr);
        }

        /// <summary>
        /// Logs out unless a job is running. It clears the token, resets the toolbar and reopens
        /// the login tab.
        /// </summary>
        private CResult SetLogout(string strText)
        {
            CResult cr = new CResult();

            if (JobAssist.IsRunning)
            {
                if (!Properties.Settings.Default.Language.Equals(LANGUAGE.English))
                    cr.AddWarning("로그아웃할 수 없습니다.", "작동중입니다.");
                else
                    cr.AddWarning("Cannot Exit", "On Going");
            }
            else
            {
                JobAssist.ServerToken = string.Empty;
                ShowButton(enShowState.Logout);
                ShowLogin(strText);
            }

            return cr;
        }

        /// <summary>
        /// Tries automatic login from stored credentials when Login_Auto is set and both values are
        /// non-blank. The login tab is shown whenever that is not possible or the attempt fails,
        /// and a failed attempt's warnings are still returned.
        /// </summary>
        private CResult SetLogin(string strText)
        {
            CResult cr = new CResult();

            bool bLogin = true;
            if (Properties.Settings.Default.Login_Auto)
            {
                string sUID = Properties.Settings.Default.Login_ID;
                string sPWD = Properties.Settings.Default.Login_PWD;
                if (!sUID.Trim().Equals("") && !sPWD.Trim().Equals(""))
                {
                    cr = SetLogin(sUID, sPWD, true, false);
                    if (cr.IsSucceed)
                    {
                        bLogin = false;
                    }
                }
            }

            if (bLogin)
            {
                ShowLogin(strText);
            }

            return cr;
        }

        /// <summary>
        /// Authenticates against the server endpoint keyed "URL_LOGIN" with a JSON body of userID
        /// and passwd. A primary login (bSecond false) stores the token and starts the session UI.
        /// A secondary login only stores ServerToken2.
        /// </summary>
        public CResult SetLogin(string sUserID, string sPwd, bool bAuto, bool bSecond)
        {
            CResult cr = new CResult();

            // ID and password are trimmed before the blank check, so values made only of spaces
            // are rejected as empty fields.
            sUserID = sUserID.Trim();
            sPwd = sPwd.Trim();

            if (!sUserID.Equals("") && !sPwd.Equals(""))
            {
                JObject joData = new JObject();
                joData.Add("userID", sUserID);
                joData.Add("passwd", sPwd);

                cr = JobAssist.GetServerValue("URL_LOGIN", joData);

                if (cr.IsSucceed)
                {
                    if (cr.DataStyle == CResult.enDataStyle.JSON)
                    {
                        // Success requires a JSON reply whose "code" is "PS100". The token is then
                        // read from data.token.
                        JObject joResult = cr.Data as JObject;

                        string sCode = joResult.GetValue("code").ToString();
                        if (sCode.Equals("PS100"))
                        {
                            JObject joUser = (JObject)joResult.GetValue("data");

                            if (bSecond)
                            {
                                JobAssist.ServerToken2 = joUser.GetValue("token").ToString();
                            }
                            else
                            {
                                JobAssist.ServerToken = joUser.GetValue("token").ToString();

                                Properties.Settings.Default.Login_ID = sUserID;
                                // The password is persisted only when automatic login is
                                // requested. Otherwise an empty string overwrites any stored one.
                                Properties.Settings.Default.Login_PWD = bAuto ? sPwd : ""; // kept only for the automatic login
                                Properties.Settings.Default.Login_Auto = bAuto;
                                Properties.Settings.Default.Save();

                                sbarUserID.Text = sUserID;
                                // Each DoEvents lets the toolbar repaint between the visibility
                                // stages, before the auto-run tabs are opened.
                                Application.DoEvents();

                                ShowButton(enShowState.Logon);
                                Application.DoEvents();
                                ShowButton(enShowState.Use, Properties.Settings.Default.ButtonsUse.Split(new char[] { ',' }));
                                Application.DoEvents();

                                // Opens the ButtonsRun views only after ShowButton(Use) has made
                                // the buttons visible. Their captions are read in English mode.
                                RunButton();

                                // 리모팅 사용 설정이 되어 있으면 리모팅 설정 작업
                                if (Properties.Settings.Default.RemoteUse.Equals("1"))
                                {
                                    // Clears any earlier remote object before remoting is set up
                                    // again for this session.
                                    JobAssist.RemoteObject = null;

                                    string sUrl = Properties.Settings.Default.RemoteUrl;
                                    string sUri = Properties.Settings.Default.RemoteUri;
                                    string sPort = Properties.Settings.Default.RemotePort;

                                    // Remoting is attempted only when RemoteUse is "1" and URL,
                                    // URI and port are all non-empty.
                                    if (!sUrl.Equals("") && !sUri.Equals("") && !sPort.Equals(""))
                                    {
                                        try
                                        {
                                            JobAssist.SetRemoting(sUrl, sPort, sUri);
                                            // Any exception from SetRemoting or from this first
                                            // GetDateTime call is shown to the user. The login
                                            // itself still counts as succeeded.
                                            DateTime dtNow = JobAssist.RemoteObject.GetDateTime();
                                        }
                                        catch (Exception ex)
                                        {
                                            JobAssist.ShowResult(ex.Message, "Connection remote", ex.ToString(), false);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (!Properties.Settings.Default.Language.Equals(LANGUAGE.English))
                                cr.AddWarning("로그인 실패", "");
                            else
                                cr.AddWarning("Failed Login", "");
                        }

                        // Both JSON objects are cleared once they have been read.
                        joResult.RemoveAll();
                    }
                    else
                    {
                        if (!Properties.Settings.Default.Language.Equals(LANGUAGE.English))
                            cr.AddWarning("전달받은 데이터의 형식이 다릅니다.", "");
                        else
                            cr.AddWarning("Different with received data each other", "");
                    }

                    joData.RemoveAll();
                }
            }
            else
            {
                if (!Properties.Settings.Default.Language.Equals(LANGUAGE.English))
                    cr.AddWarning("빈 구성요소를 존재합니다.", "");
                else
                    cr.AddWarning("Exist empty fields.", "");
            }

            return cr;
        }

        /// <summary>
        /// Adds a new SqlView tab on every call, with no lookup for an existing one, so several can
        /// be open at once.
        /// </summary>
        private CResult ShowSqlView()
        {
            CResult cr = new CResult();

            {
                CWidnowInfo oTag = new CWidnowInfo(CWidnowInfo.enWindowStyle.SqlView);

                TabPage tab_item = new TabPage("SqlView");
                tab_item.Tag = oTag;

                ucSqlView uc = new ucSqlView();
                tab_item.Controls.Add(uc);

                uc.Dock = DockStyle.Fill;

                tabMain.TabPages.Add(tab_item);

                tabMain.SelectedIndex = tabMain.TabPages.Count - 1;
            }

            return cr;
        }

        /// <summary>
        /// Walks backwards so that RemoveAt does not shift indexes still to be checked, and removes
        /// every SqlView tab. Each page must have at least one control.
        /// </summary>
        private void HideSqlView()
        {
            for (int i = tabMain.TabPages.Count - 1; i >= 0; i--)
            {
                if (tabMain.TabPages[i].Controls[0] is ucSqlView)
                {
                    ucSqlView uc = tabMain.TabPages[i].Controls[0] as ucSqlView;
                    uc.Dispose();

                    tabMain.TabPages.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Like ShowSqlView, each call adds another gateway tab.
        /// </summary>
        private CResult ShowGateWay()
        {
            CResult cr = new CResult();

            {
                CWidnowInfo oTag = new CWidnowInfo(CWidnowInfo.enWindowStyle.CStore);

                TabPage tab_item = new TabPage("GateWay");
                tab_item.Tag = oTag;

                CStoreControl uc = new CStoreControl();
                tab_item.Controls.Add(uc);

                uc.Dock = DockStyle.Fill;

                tabMain.TabPages.Add(tab_item);

                tabMain.SelectedIndex = tabMain.TabPages.Count - 1;
            }

            return cr;
        }

        /// <summary>
        /// Removes every gateway tab, scanning from the end for the same reason as HideSqlView.
        /// </summary>
        private void HideGateWay()
        {
            for (int i = tabMain.TabPages.Count - 1; i >= 0; i--)
            {
                if (tabMain.TabPages[i].Controls[0] is CStoreControl)
                {
                    CStoreControl uc = tabMain.TabPages[i].Controls[0] as CStoreControl;
                    uc.Dispose();

                    tabMain.TabPages.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Maps an upper-case tag to its action. A tool strip item, when given, supplies the tab
        /// title through its caption. Unknown tags do nothing and return an empty result.
        /// </summary>
        private CResult RunCommand(string sCmd, ToolStripItem tsi_item)
        {
            CResult cr = new CResult();

            switch (sCmd)
            {
                case "LOGIN":
                    // ShowLogin returns no result, so this case always yields an empty CResult.
                    ShowLogin(tsi_item != null ? tsi_item.Text : "");
                    break;
                case "LOGOUT":
                    cr = SetLogout(tsi_item != null ? tsi_item.Text : "");
                    break;
                case "INTERWORK":
                    cr = ShowInterwork(tsi_item != null ? tsi_item.Text : "");
                    break;
                case "FILEWATCHER":
                    cr = ShowFileWatcher(tsi_item != null ? tsi_item.Text : "");
                    break;
                case "NOTICESERVER":
                    cr = ShowNoticeServer();
                    break;
                case "CONFIG":
                    cr = ShowConfig(tsi_item != null ? tsi_item.Text : "");
                    break;
                case "TESTTABLE":
                    cr = ShowTestTable(tsi_item != null ? tsi_item.Text : "");
                    break;
                case "LOGSERVER":
                    cr = ShowLogServer();
                    break;
                case "CREATEDCM":
                    cr = ShowCreateDicom();
                    break;
                case "REQUESTLIST":
                    cr = ShowRequestList();
                    break;
                case "READLIST":
                    cr = ShowReadList();
                    break;
                case "SELECTSCU":
                    cr = ShowSelectScu(tsi_item != null ? tsi_item.Text : "");
                    break;
                case "SQL":
                    cr = ShowSqlView();
                    break;
                case "GATEWAY":
                    cr = ShowGateWay();
                    break;
                case "CLOSE":
                    cr = CloseTab();
                    break;
                // Exit sequence: stop the interwork view, ask for confirmation when send results
                // are still awaited, log out if nothing is awaited, then request application exit
                // in every case.
                case "EXIT":
                    // This also selects the interwork tab when one exists.
                    int iInterWork = GetWindowIndex(CWidnowInfo.enWindowStyle.Interwork, false);
                    if (iInterWork > -1)
                    {
                        ucInterwork uc = tabMain.TabPages[iInterWork].Controls[0] as ucInterwork;
                        if (uc != null)
                        {
                            uc.Stop();
                            
                            cr.AddInformation("연동중지", "");
                        }
                    }

                    if (JobAssist.IsWaitSendResult)
                    {
                        string sCaption = "프로그램 종료";
                        string sMessage = "프로그램을 종료할까요?\r\n전송된 결과를 받지 못하면 데이터처리에 문제가 발생할 수 있습니다.";
                        if (Properties.Settings.Default.Language.Equals(LANGUAGE.English))
                        {
                            sCaption = "Exit program";
                            sMessage = "Do you exit this program?\r\nIf Program does not received data from server then may trouble to data process.";
                        }

                        DialogResult eResult = MessageBox.Show(this, 
                            sMessage, 
                            sCaption, 
                            MessageBoxButtons.YesNo, 
                            MessageBoxIcon.Question, 
                            MessageBoxDefaultButton.Button1);

                        if (eResult.Equals(DialogResult.Yes))
                        {
                            // Answering Yes clears the pending send IDs. The check below then
                            // decides whether logout runs.
                            JobAssist.SendID.Clear();
                        }
                    }

                    if (!JobAssist.IsWaitSendResult) // 결과를 기다리고 있지 않으면 반드시 로그아웃한다
                    {
                        // The logout result is not shown, because the application exits right
                        // after.
                        SetLogout(tsi_item != null ? tsi_item.Text : "");
                    }

                    // Reached whether or not logout ran. The close still goes through
                    // frmMain_FormClosing, which cancels it while a job is running.
                    Application.Exit();
                    break;
                default:
                    break;
            }
            return cr;
        }

        /// <summary>
        /// Shared click handler for toolbar and menu items. Items without a non-empty Tag, such as
        /// the Lab drop-down itself, do nothing. The tag is trimmed and upper-cased before
        /// dispatch.
        /// </summary>
        private void ToolStrip_Click(object sender, EventArgs e)
        {
            ToolStripItem item = sender as ToolStripItem;

            if (item != null)
            {
                if (item.Tag != null && !item.Tag.ToString().Equals(""))
                {
                    CResult cr = new CResult();

                    string sTag = item.Tag.ToString().Trim().ToUpper();

                    cr = RunCommand(sTag, item);

                    JobAssist.ShowResult(cr);
                }
            }
        }

        /// <summary>
        /// Shows the status text on one line by removing CR and LF characters. It then restarts the
        /// 60-second clear timer, so the text stays visible for a full minute after the latest
        /// message.
        /// </summary>
        private void JobAssist_OnStatusMessage(string sMessage)
        {
            sbarMsg.Text = sMessage.Replace("\r", "").Replace("\n", "");
            Application.DoEvents();

            timMessage.Stop();
            timMessage.Start();
        }

        /// <summary>
        /// Logs the message, then prepends it to the message box with the newest first and a dashed
        /// line between entries. The box switches to info colours until the timer clears it.
        /// </summary>
        private void JobAssist_OnMessage(string sMessage, CResultElement.enStatus eStatus)
        {
            SaveLog(eStatus, sMessage);

            rtbMessage.BackColor = System.Drawing.SystemColors.Info;
            rtbMessage.ForeColor = System.Drawing.SystemColors.InfoText;

            if (rtbMessage.Text.Equals(""))
            {
                rtbMessage.Text = sMessage;
            }
            else
            {
                rtbMessage.Text = sMessage + "\r\n---------------------------\r\n" + rtbMessage.Text;
            }

            timMessage.Stop();
            timMessage.Start();
        }

        /// <summary>
        /// Fires 60 seconds after the last message or status text. It clears both and restores the
        /// default colours.
        /// </summary>
        private void timMessage_Tick(object sender, EventArgs e)
        {
            timMessage.Stop();

            rtbMessage.Text = "";
            sbarMsg.Text = "";

            rtbMessage.BackColor = System.Drawing.SystemColors.Control;
            rtbMessage.ForeColor = System.Drawing.SystemColors.WindowText;
        }

        /// <summary>
        /// Appends a timestamped entry to Log\yyyyMM\Log_yyyyMMdd.txt under the startup folder.
        /// This gives one folder per month and one file per day, and the folder is created when
        /// missing.
        /// </summary>
        private void SaveLog(CResultElement.enStatus eStatus, string sMessage)
        {
            DateTime NOW = DateTime.Now;
            string sStatus = eStatus.ToString();

            string sLogText = string.Format("---[{0} / {1}]------\r\n{2}\r\n", NOW.ToString("yyyy-MM-dd HH:mm:ss.fff"), sStatus, sMessage);

            string sLogFolder = string.Format(@"{0}\Log\{1}", Application.StartupPath, NOW.ToString("yyyyMM"));
            string sLogFile = string.Format(@"{0}\Log_{1}.txt", sLogFolder, NOW.ToString("yyyyMMdd"));

            if (!Directory.Exists(sLogFolder)) { Directory.CreateDirectory(sLogFolder); }
            // Writes in the system's default ANSI code page.
            File.AppendAllText(sLogFile, sLogText, Encoding.Default);
        }

        /// <summary>
        /// Keeps one result-sending tab. The title comes from strText when it is non-empty.
        /// </summary>
        private CResult ShowSelectScu(string strText)
        {
            CResult cr = new CResult();

            int iSelectScu = GetWindowIndex(CWidnowInfo.enWindowStyle.SelectScu, true);
            if (iSelectScu == -1)
            {
                CWidnowInfo oTag = new CWidnowInfo(CWidnowInfo.enWindowStyle.SelectScu);

                string sTitle = "판독문전송";
                if (!strText.CompareTo("").Equals(0)) sTitle = strText;
                TabPage tab_item = new TabPage(sTitle);

                tab_item.Tag = oTag;

                ucSelectScu uc = new ucSelectScu();
                tab_item.Controls.Add(uc);

                uc.Dock = DockStyle.Fill;

                tabMain.TabPages.Add(tab_item);

                tabMain.SelectedIndex = tabMain.TabPages.Count - 1;
            }
            else
            {
                tabMain.SelectedIndex = iSelectScu;
            }

            return cr;
        }

        /// <summary>
        /// Like the other guarded Hide methods, it keeps the tab open while a job is running.
        /// </summary>
        private void HideSelectScu()
        {
            if (!JobAssist.IsRunning)
            {
                int iSelectScu = GetWindowIndex(CWidnowInfo.enWindowStyle.SelectScu, true);
                if (iSelectScu > -1)
                {
                    ucSelectScu uc = tabMain.TabPages[iSelectScu].Controls[0] as ucSelectScu;
                    uc.Dispose();

                    tabMain.TabPages.RemoveAt(iSelectScu);
                }
            }
        }

        /// <summary>
        /// Keeps one list tab with a fixed Korean title.
        /// </summary>
        private CResult ShowReadList()
        {
            CResult cr = new CResult();

            int iReadList = GetWindowIndex(CWidnowInfo.enWindowStyle.ReadList, true);
            if (iReadList == -1)
            {
                CWidnowInfo oTag = new CWidnowInfo(CWidnowInfo.enWindowStyle.ReadList);

                TabPage tab_item = new TabPage("리스트");
                tab_item.Tag = oTag;

                ucReadList uc = new ucReadList();
                tab_item.Controls.Add(uc);

                uc.Dock = DockStyle.Fill;

                tabMain.TabPages.Add(tab_item);

                tabMain.SelectedIndex = tabMain.TabPages.Count - 1;
            }
            else
            {
                tabMain.SelectedIndex = iReadList;
            }

            return cr;
        }

        /// <summary>
        /// Also guarded, so the list tab stays open while a job is running.
        /// </summary>
        private void HideReadList()
        {
            if (!JobAssist.IsRunning)
            {
                int iReadList = GetWindowIndex(CWidnowInfo.enWindowStyle.ReadList, true);
                if (iReadList > -1)
                {
                    ucReadList uc = tabMain.TabPages[iReadList].Controls[0] as ucReadList;
                    uc.Dispose();

                    tabMain.TabPages.RemoveAt(iReadList);
                }
            }
        }

        private void tabMain_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The designer hides this button. A click passes two fixed file paths to
        /// JpegLs14Transcode.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            JobAssist.JpegLs14Transcode(@"C:\Temp\2018082415003104900.dcm", @"C:\Temp2\2018082415003104900.dcm");
        }
    }
}
