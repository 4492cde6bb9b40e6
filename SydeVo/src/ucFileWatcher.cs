/*
 * Watches a folder for new or renamed files and, after a confirm delay, passes each settled folder
 * either to the agent send list or to the transfer path. Startup runs through timStart_Tick, which
 * loads saved settings and restores the run state. Starting goes through SetRun and CheckRun,
 * which may queue or delete what is already in the folder. File events and startup scans call
 * FileAdd, which records the file's parent folder in FolderList and starts timBConfirm. Each tick
 * asks FolderList which folders are ready, dispatches them, refreshes the status box and re-arms
 * itself while the watcher is enabled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Net.Sockets;
using System.Collections.Specialized;


using Newtonsoft.Json;
using System.Threading;
using RemoteClass;

namespace SydeVo
{
    public partial class ucFileWatcher : UserControl
    {
        bool m_bStarted = false;
        /// <summary>
        /// Set to true only by the one-shot startup tick, after settings have been loaded.
        /// </summary>
        public bool IsStarted
        {
            get { return m_bStarted; }
            set { m_bStarted = value; }
        }
        private long m_nCheckedFileSize = 0;
        private long CheckedFileSize
        {
            get { return m_nCheckedFileSize; }
            set { m_nCheckedFileSize = value; }
        }


        /// <summary>
        /// Shared between FileAdd, which adds folders, and the confirm tick, which takes ready
        /// folders out and counts their wait down.
        /// </summary>
        private CFolderInfoList m_FolderInfoList = new CFolderInfoList();
        private CFolderInfoList FolderList
        {
            get { return m_FolderInfoList; }
            set { m_FolderInfoList = value; }
        }

        private int m_nSendTime = 0;
        private int SendTime
        {
            get { return m_nSendTime; }
            set { m_nSendTime = value; }
        }

        public ucFileWatcher()
        {
            InitializeComponent();

        }

        private ucSelectScu find_view = null;

        /// <summary>
        /// The timer is stopped first, so this body runs once per Load. Assigning cbARun.Checked
        /// raises CheckedChanged when the saved value is true, and that starts watching through
        /// SetRun.
        /// </summary>
        private void timStart_Tick(object sender, EventArgs e)
        {
            timStart.Stop();

            IsStarted = true;

            gbA.BackColor = System.Drawing.Color.White;

            LoadConfig();

            cbARun.Checked = Properties.Settings.Default.WatcherRun;

        }

        /// <summary>
        /// The start timer gets 10 ms instead of the designer's 1000 ms. Settings are then loaded
        /// just after Load returns rather than inside it, so any prompts from CheckRun appear after
        /// the control exists.
        /// </summary>
        private void ucFileWatcher_Load(object sender, EventArgs e)
        {
            if (Properties.Settings.Default.Language.Equals(LANGUAGE.English))
            {
                gbA.Text = "Operation";
                gbB.Text = "Folder watcher";

                cbARun.Text = "Run";
                rbAExec.Text = "Run Agent";
                rbATransfer.Text = "Send";

                btnBFolder.Text = "Watching folder";
                label1.Text = "Confirmed time";
                label2.Text = "Progress status";
            }

            timStart.Interval = 10;
            timStart.Start();

        }



        private void cmsBSaveConfig_Click(object sender, EventArgs e)
        {
            SaveConfig();
        }
        /// <summary>
        /// The mode is stored as "AGENT" when the agent radio button is checked and as "REMOTE"
        /// otherwise. LoadConfig reads any value other than "AGENT" as transfer mode.
        /// </summary>
        private void SaveConfig()
        {
            if (rbAExec.Checked)
            {
                Properties.Settings.Default.FileWatcherTransfer = "AGENT";
            }
            else
            {
                Properties.Settings.Default.FileWatcherTransfer = "REMOTE";
            }

            Properties.Settings.Default.WatcherTime = cboBConfirmTime.Text;
            Properties.Settings.Default.WatcherFolder = tbBFolder.Text;

            Properties.Settings.Default.HostIP = tbCServerIP.Text;
            Properties.Settings.Default.HostPort = tbCServerPort.Text;
            Properties.Settings.Default.ClientName = tbCClientName.Text;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Selecting either radio button raises rbA_CheckedChanged, which shows or hides the
        /// transfer group to match.
        /// </summary>
        private void LoadConfig()
        {
            if (Properties.Settings.Default.FileWatcherTransfer.ToString().Equals("AGENT"))
            {
                rbAExec.Checked = true;
            }
            else
            {
                rbATransfer.Checked = true;
            }
            cboBConfirmTime.Text = Properties.Settings.Default.WatcherTime.ToString();


            tbBFolder.Text = Properties.Settings.Default.WatcherFolder;

            tbCServerIP.Text = Properties.Settings.Default.HostIP;
            tbCServerPort.Text = Properties.Settings.Default.HostPort;
            tbCClientName.Text = Properties.Settings.Default.ClientName;

        }

        private void btnAConfig_Click(object sender, EventArgs e)
        {
            cmsConfig.Show(Cursor.Position);

        }

        /// <summary>
        /// Writing cbARun.Checked inside SetRun raises this handler again with false, so a refused
        /// start re-enters SetRun and leaves the controls enabled.
        /// </summary>
        private void cbARun_CheckedChanged(object sender, EventArgs e)
        {
            SetRun(cbARun.Checked);
        }
        /// <summary>
        /// cbARun is left out, so the user can always stop a running watch.
        /// </summary>
        private void ControlEnable(bool enabled)
        {
            btnAConfig.Enabled = enabled;
            gbB.Enabled = enabled;
            gbC.Enabled = enabled;
            rbAExec.Enabled = enabled;
            rbATransfer.Enabled = enabled;

        }
        /// <summary>
        /// The controls are re-enabled and events are switched off before anything else. A stop, or
        /// a start refused by CheckRun, therefore leaves the form editable and the watcher silent.
        /// </summary>
        private void SetRun(bool bRun)
        {

            ControlEnable(true);

            fsw1.EnableRaisingEvents = false;

            if (bRun)
            {

                if (CheckRun())
                {
                    bool bSendRun = true;

                    if (bSendRun)
                    {
                        // Settings are saved before the controls are locked, so a restart restores
                        // the configuration that was actually used.
                        SaveConfig();

                        ControlEnable(false);

                        // The confirm time taken from the drop-down list (5 to 30) becomes the
                        // CheckTime that FolderList counts down on each tick.
                        FolderList.CheckTime = int.Parse(cboBConfirmTime.Text);

                        fsw1.Path = tbBFolder.Text;

                        fsw1.IncludeSubdirectories = Properties.Settings.Default.WatcherIsSubFolder;

                        fsw1.EnableRaisingEvents = true;

                    }
                    else
                    {
                        cbARun.Checked = false;
                    }
                }
                else
                {
                    cbARun.Checked = false;
                }
                // Runs for the Ozone target whenever bRun is true, even if CheckRun refused. It
                // climbs the parent chain until it finds a control named "tabMain", or reaches the
                // top. Then it keeps the first control of the first tab page holding a
                // ucSelectScu, for the confirm tick to use.
                if (JobAssist.GetTarget().Equals(JobAssist.enTarget.Ozone))
                {
                    Control _controlParent = this;
                    while (_controlParent.Parent != null)
                    {
                        _controlParent = _controlParent.Parent;
                        if (_controlParent.Name.CompareTo("tabMain").Equals(0))
                        {
                            break;
                        }
                    }

                    TabControl _tcParent = _controlParent as TabControl;
                    var findParent = _tcParent.TabPages.Cast<TabPage>().Where(x => x.Controls[0] is ucSelectScu);
                    if (findParent.Count() > 0)
                        find_view = (ucSelectScu)findParent.ToArray()[0].Controls[0];

                }
            }

        }



        /// <summary>
        /// Depth-first search. A folder with any file directly inside it is added and its
        /// subfolders are not searched. A folder with no files is replaced by a search of each
        /// subfolder. Example: a root holding no files, a subfolder A with a file, and B\C with a
        /// file gives [root\A, root\B\C]. The result is true when the list is non-empty, which
        /// counts entries it already held.
        /// </summary>
        private bool GetPossibleFolderList(DirectoryInfo di, ref List<string> lstFolders)
        {
            bool bRet = false;
            FileInfo[] fi = di.GetFiles("*", SearchOption.TopDirectoryOnly);
            if (fi.Length > 0)
                lstFolders.Add(di.FullName);
            else
            {
                DirectoryInfo[] fd = di.GetDirectories("*", SearchOption.TopDirectoryOnly);
                for (int i = 0; i < fd.Length; i++) GetPossibleFolderList(fd[i], ref lstFolders);
            }

            if (lstFolders.Count > 0) bRet = true;
            return bRet;
        }

        /// <summary>
        /// Returns false only when the watch folder does not exist. Without the
        /// WatcherStartFolderCheck setting, an existing folder is accepted as it is.
        /// </summary>
        private bool CheckRun()
        {
            bool bRet = true;
            string sMessageCaption = "";
            string sMessageBody = "";

            if (Directory.Exists(tbBFolder.Text))
            {
                if (Properties.Settings.Default.WatcherStartFolderCheck)
                {
                    int nFileCnt = 0;
                    int nFolderCnt = 0;
                    DirectoryInfo di = new DirectoryInfo(tbBFolder.Text);
                    // Both counts are recursive. They appear in the prompts and decide whether a
                    // delete prompt is needed.
                    DirectoryInfo[] diSub = di.GetDirectories("*", SearchOption.AllDirectories);
                    FileInfo[] fiSub = di.GetFiles("*", SearchOption.AllDirectories);

                    nFileCnt = fiSub.Length;
                    nFolderCnt = diSub.Length;

                    bool isContinueK = true;
                    bool isContinueR = true;
                    // isContinueK stays true only for the SynergyMedical and SynergyDental
                    // targets. Those ask before queuing existing content; any other target queues
                    // it without asking.
                    if (JobAssist.GetTarget() != JobAssist.enTarget.SynergyMedical)
                    {
                        if (JobAssist.GetTarget() != JobAssist.enTarget.SynergyDental)
                            isContinueK = false;
                    }

                    if (isContinueK)
                    {
                        if (nFileCnt > 0)
                        {
                            sMessageCaption = "의뢰하시겠습니까?";
                            sMessageBody = "다음 폴더 안에 {0}개의 파일과 {1}개의 폴더가 존재합니다.\r\n의뢰를 하시겠습니까?\r\n\r\n{2}";

                            if (Properties.Settings.Default.Language.Equals(LANGUAGE.English))
                            {
                                sMessageCaption = "Request this case";
                                sMessageBody = "Next folder has exist {0} files and {1} folders.\r\nDo you request this one?\r\n\r\n{2}";
                            }

                            DialogResult res = System.Windows.Forms.MessageBox.Show(
                                string.Format(sMessageBody, nFileCnt, nFolderCnt, tbBFolder.Text),
                                sMessageCaption,
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Question,
                                MessageBoxDefaultButton.Button1
                                );
                            // When the user answers No, isContinueR stays true, so the delete
                            // prompt below follows.
                            if (res == DialogResult.Yes)
                            {
                                List<string> lstFolders = new List<string>();
                                // Each folder found has its first file passed to FileAdd, which
                                // queues that file's parent folder. If that first file is
                                // INFO.TXT, FileAdd ignores it and the folder is not queued, but
                                // the delete prompt is still skipped.
                                if (GetPossibleFolderList(di, ref lstFolders))
                                {
                                    isContinueR = false;
                                    for (int i = 0; i < lstFolders.Count; i++)
                                    {
                                        string[] files = Directory.GetFiles(lstFolders[i], "*", SearchOption.TopDirectoryOnly);
                                        if (files.Length > 0)
                                        {
                                            FileAdd(files[0]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        List<string> lstFolders = new List<string>();
                        if (GetPossibleFolderList(di, ref lstFolders))
                        {
                            isContinueR = false;
                            for (int i = 0; i < lstFolders.Count; i++)
                            {
                                string[] files = Directory.GetFiles(lstFolders[i], "*", SearchOption.TopDirectoryOnly);
                                if (files.Length > 0)
                                {
                                    FileAdd(files[0]);
                                }
                            }
                        }
                    }



                    // Reached when nothing was queued. Empty subfolders alone are enough to
                    // trigger the delete prompt, because folders are counted together with files.
                    if (isContinueR)
                    {
                        if ((nFileCnt + nFolderCnt) > 0)
                        {
                            sMessageCaption = "삭제하시겠습니까?";
                            sMessageBody = "다음 폴더 안에 {0}개의 파일과 폴더 혹은 빈 폴더가 존재합니다.\r\n\r\n파일를 삭제하시겠습니까?\r\n\r\n{1}";

                            if (Properties.Settings.Default.Language.Equals(LANGUAGE.English))
                            {
                                sMessageCaption = "Delete this case";
                                sMessageBody = "Next folder has exist {0} files and folders or empty folders.\r\n\r\nDo you delete these files?\r\n\r\n{1}";
                            }


                            DialogResult res = System.Windows.Forms.MessageBox.Show(
                                  string.Format(sMessageBody, nFileCnt + nFolderCnt, tbBFolder.Text),
                                  sMessageCaption,
                                  MessageBoxButtons.YesNo,
                                  MessageBoxIcon.Question,
                                  MessageBoxDefaultButton.Button1
                                  );
                            if (res == DialogResult.Yes)
                            {
                                DeleteInFolder(tbBFolder.Text);
                            }
                        }
                    }
                }
            }
            else
            {
                JobAssist.ShowResult(
                    "다음 폴더가 존재하지 않습니다.",
                    "실행",
                    tbBFolder.Text,
                    true);
                bRet = false;

            }

            return bRet;
        }

        /// <summary>
        /// Subfolders are deleted recursively first, then the top-level files. The watch folder
        /// itself is kept. Any exception ends the work silently, leaving the remaining entries in
        /// place.
        /// </summary>
        private void DeleteInFolder(string path)
        {
            try
            {

                DirectoryInfo di = new DirectoryInfo(path);
                if (di != null)
                {
                    DirectoryInfo[] diSub = di.GetDirectories();
                    for (int i = 0; i < diSub.Length; i++)
                    {
                        diSub[i].Delete(true);
                    }
                    FileInfo[] fl = di.GetFiles("*", SearchOption.TopDirectoryOnly);
                    for (int i = 0; i < fl.Length; i++)
                    {
                        if (fl[i].Exists)
                        {
                            fl[i].Delete();
                        }
                    }
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Writes one line per pending folder with its remaining wait, folder name and file count.
        /// DoEvents lets the status box repaint while the tick is still running.
        /// </summary>
        private void FileStateTitle()
        {

            if (FolderList.Count > 0)
            {
                string sStatus = "";
                for (int i = 0; i < FolderList.Count; i++)
                {
                    CFolderInfo fd = FolderList.FolderList[i];
                    DirectoryInfo di = new DirectoryInfo(fd.FolderPath);
                    {
                        if (!Properties.Settings.Default.Language.Equals(LANGUAGE.English))
                            sStatus += string.Format("전송대기:{0} 폴더:{1} 파일수:{2:#,##0}\r\n", fd.CheckTime, di.Name, fd.GetFileCount());
                        else
                            sStatus += string.Format("Waiting:{0} Folder:{1} File count:{2:#,##0}\r\n", fd.CheckTime, di.Name, fd.GetFileCount());
                    }
                }
                tbBState.Text = sStatus;
            }
            else
            {
                tbBState.Text = "";
            }

            Application.DoEvents();
        }

        /// <summary>
        /// Each call sets the confirm interval to 1000 ms and starts the timer, whether or not the
        /// path is queued. Files named INFO.TXT in any letter case are skipped. Otherwise the
        /// file's parent folder is queued: D:\WatchFolder\case1\a.dcm queues D:\WatchFolder\case1.
        /// The result is FolderList.Add's return value, or false when skipped.
        /// </summary>
        private bool FileAdd(string sFilePath)
        {
            bool bAdd = false;

            timBConfirm.Interval = 1000;
            timBConfirm.Start();

            FileInfo fi = new FileInfo(sFilePath);
            if (!fi.Name.ToUpper().Equals("INFO.TXT"))
            {
                DirectoryInfo di = new DirectoryInfo(fi.Directory.FullName);
                if (di.Exists)
                {
                    bAdd = FolderList.Add(di.FullName);
                }
            }

            return bAdd;
        }

        private void rbA_CheckedChanged(object sender, EventArgs e)
        {
            gbC.Visible = rbATransfer.Checked;
        }

        /// <summary>
        /// The dialog is disposed explicitly after use, and the text box changes only when OK is
        /// pressed.
        /// </summary>
        private void btnBFolder_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fBrowser = new FolderBrowserDialog();

            if (fBrowser.ShowDialog(this) == DialogResult.OK)
            {
                tbBFolder.Text = fBrowser.SelectedPath;

            }
            fBrowser.Dispose();
        }

        private void cbBWaitHideWindow_CheckedChanged(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// The designer sets SynchronizingObject to this control, so watcher events run on the UI
        /// thread and can touch controls and FolderList directly.
        /// </summary>
        private void fsw1_Created(object sender, FileSystemEventArgs e)
        {
            FileAdd(e.FullPath);
        }

        private void fsw1_Changed(object sender, FileSystemEventArgs e)
        {
            FileAdd(e.FullPath);
        }

        private void fsw1_Deleted(object sender, FileSystemEventArgs e)
        {
            FileAdd(e.FullPath);
        }

        private void fsw1_Renamed(object sender, RenamedEventArgs e)
        {
            FileAdd(e.FullPath);
        }

        /// <summary>
        /// The timer is stopped while the tick works, because message boxes and DoEvents pump
        /// messages that could otherwise start another tick.
        /// </summary>
        private void timBConfirm_Tick(object sender, EventArgs e)
        {
            timBConfirm.Stop();

            object find_key = null;
            string find_result = "";

            // For the Ozone target with a view found, the view's send flag and study info go by
            // reference into GetSendFolder, which may replace them.
            if (find_view != null && JobAssist.GetTarget().Equals(JobAssist.enTarget.Ozone))
            {
                find_key = find_view.IsStudySend;
                find_result = find_view.StudyInfo;
            }
            string[] sSendFolder = FolderList.GetSendFolder(ref find_key, ref find_result);

            // A key cleared by GetSendFolder clears the view's flag too.
            if (find_view != null && find_key == null)
                find_view.IsStudySend = null;

            // Study info is written back only when it is non-empty and the view reports Completed.
            bool bFindResult;
            if (find_view != null && !find_result.CompareTo("").Equals(0))
                bFindResult = find_view.Completed;
            else
                bFindResult = false;
            if (bFindResult)
                find_view.StudyInfo = find_result;

            // A null result means no folder is ready yet. In agent mode each ready folder is
            // queued for the agent. In transfer mode only a message box is shown.
            if (sSendFolder != null)
            {
                if (rbAExec.Checked)
                {
                    for (int i = 0; i < sSendFolder.Length; i++)
                    {
                        SetAgent(sSendFolder[i]);
                    }
                }
                else
                {
                    if (!Properties.Settings.Default.Language.Equals(LANGUAGE.English))
                        MessageBox.Show("전송작업 취소");
                    else
                        MessageBox.Show("Abort Send");
                }
            }

            FileStateTitle();

            // The Ozone target skips the countdown.
            if (!JobAssist.GetTarget().Equals(JobAssist.enTarget.Ozone))
                FolderList.DecreaseCheckTime();

            // While watching, the tick re-arms itself, so the queue is polled about every second,
            // not only right after file events.
            if (fsw1.EnableRaisingEvents)
            {
                timBConfirm.Start();
            }
        }



        /// <summary>
        /// H2KEY1 is the current time as "ddHHmmssfff". Day 05 at 14:03:27.123 gives "05140327123".
        /// </summary>
        private void SetAgent(string folderPath)
        {
            NameValueCollection map = new NameValueCollection();
            map.Add("H2KEY1", DateTime.Now.ToString("ddHHmmssfff"));
            map.Add("H2PATH", folderPath);
            map.Add("H2PTIO", "O");
            map.Add("H2PTNE", "N");
            JobAssist.SendListAdd(map);

            CLogFile.SetReceiveLog(false, folderPath, DateTime.Now);
        }


        /// <summary>
        /// The three text boxes are trimmed in place, so the stored values lose their surrounding
        /// spaces. Every empty field is listed in a single message; true means all three hold text.
        /// </summary>
        private bool CheckServerConnection()
        {
            bool bRet = false;
            string sMessage = "";

            tbCServerIP.Text = tbCServerIP.Text.Trim();
            tbCServerPort.Text = tbCServerPort.Text.Trim();
            tbCClientName.Text = tbCClientName.Text.Trim();

            if (tbCServerIP.Text.Length == 0)
            {
                sMessage += "- 서버 IP\r\n";
            }

            if (tbCServerPort.Text.Length == 0)
            {
                sMessage += "- 서버 Port\r\n";
            }

            if (tbCClientName.Text.Length == 0)
            {
                sMessage += "- PC 이름\r\n";
            }



            if (sMessage.Equals(""))
            {
                bRet = true;
            }
            else
            {

                JobAssist.ShowResult(
                    "다음 구성요소가 입력되지 않았거나 형식이 맞지 않습니다.\r\n\r\n" + sMessage,
                    "서버접속 검사",
                    true);
            }

            return bRet;
        }

        /// <summary>
        /// Each subfolder path is passed to FileAdd as if it were a file, so its parent is queued.
        /// D:\WatchFolder\case1 queues D:\WatchFolder. The 500 ms sleep with DoEvents keeps the
        /// form painting between entries.
        /// </summary>
        private void tbarbRunCurrent_Click(object sender, EventArgs e)
        {
            string sFolder = tbBFolder.Text;
            if (Directory.Exists(sFolder))
            {
                string[] sSub = Directory.GetDirectories(sFolder);
                for (int i = 0; i < sSub.Length; i++)
                {
                    FileAdd(sSub[i]);
                    Thread.Sleep(500);
                    Application.DoEvents();
                }
            }
        }


        /// <summary>
        /// The watcher is pointed at the folder only when this call had to create it. An existing
        /// folder leaves the watcher unchanged.
        /// </summary>
        private void CreateFolderIfNotExist(string strPath)
        {
            DirectoryInfo diSub = new DirectoryInfo(strPath);
            if (!diSub.Exists)
            {
                diSub.Create();
                FileSystemWatcherChangePath(fsw1,strPath);
            }
        }



        /// <summary>
        /// Raising is turned off while the path and subfolder setting change, then on again, so
        /// events resume only for the new path.
        /// </summary>
        private void FileSystemWatcherChangePath(FileSystemWatcher fsw, string strPath)
        {
            fsw.EnableRaisingEvents = false;
            fsw.Path = strPath;
            fsw.IncludeSubdirectories = Properties.Settings.Default.WatcherIsSubFolder;
            fsw.EnableRaisingEvents = true;
        }
    }
}
