/*
 * Hosts a control panel that runs a timer-driven polling loop over the shared JobAssist state.
 * Each tick handles returned send IDs, then sends or gathers the send list, loads reading results
 * and checks whether the agent is still alive, then redraws a status summary. Running state lives
 * in IsRunning, which keeps the cbRun checkbox, the option checkboxes, the OnRun event and timLoop
 * in step. On load the captions may switch to English, and a one-shot timStart then restores the
 * saved options and run flag, which can start the loop. OpenNetworkFolder connects to a network
 * share through mpr.dll and reports failures as warnings in a CResult.
 */
using System;
using System.Data.Odbc;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.IO;

using RemoteClass;


namespace SydeVo
{
    public partial class ucInterwork : UserControl
    {

        #region Interop 
        /// <summary>
        /// lpBufferSize is passed by reference so the call can report the size it used for
        /// lpAccessName. The integer return value is the code that OpenNetworkFolder branches on.
        /// </summary>
        [DllImport("mpr.dll", CharSet = CharSet.Ansi)]
        public static extern int WNetUseConnection(
            IntPtr hwndOwner,
            [MarshalAs(UnmanagedType.Struct)] 
        ref NetResource lpNetResource,
            string lpPassword,
            string lpUserID,
            uint dwFlags,
            StringBuilder lpAccessName,
            ref int lpBufferSize,
            out uint lpresult);

        /// <summary>
        /// Used to drop an existing connection to the same remote name before a retry. The second
        /// argument is passed as the flags value and the third as the force flag.
        /// </summary>
        [DllImport("mpr.dll", EntryPoint = "WNetCancelConnection2", CharSet = CharSet.Auto)]
        public static extern int WNetCancelConnection2A(string lpName, int dwFlags, int fForce);

        //-- Event
        public event OnRunEventHandler OnRun;

        /// <summary>
        /// Raises OnRun only when a handler is attached, so the control works with no subscribers.
        /// The IsRunning setter calls it on each real change of state.
        /// </summary>
        public void SetOnRun(Boolean bRun)
        {
            if (this.OnRun != null)
            {
                this.OnRun( bRun );
            }

        }

        #endregion

        //-- Member
        private RemoteClass.CRMClass m_RClass;

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox cbRun;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Timer timLoop;
        private System.Windows.Forms.TextBox tbSendListMsg;
        private System.Windows.Forms.TextBox tbReceiveListMsg;
        private System.Windows.Forms.ContextMenuStrip cmnuUnit;
        private System.Windows.Forms.ToolStripMenuItem cmnubLoadSendList;
        private System.Windows.Forms.CheckBox cbTransmitSendList;
        private System.Windows.Forms.CheckBox cbLoadSendList;
        private System.Windows.Forms.CheckBox cbReturnUID;
        private System.Windows.Forms.CheckBox cbCheckResult;
        private System.Windows.Forms.RichTextBox rtbRunTime;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.GroupBox gbError;
        private System.Windows.Forms.TextBox tbError;
        private System.Windows.Forms.Timer timStart;
        private System.Windows.Forms.Button btnCheckAgent;
        private System.IO.FileSystemWatcher fsw_dicom;
        private System.ComponentModel.IContainer components = null;

        public Boolean IsRunning
        {
            get
            {
                return m_bRunning; 
            }
            set
            {
                // This inequality guard matters. Setting cbRun.Checked below fires
                // cbRun_CheckedChanged, which writes IsRunning again with the same value. Because
                // m_bRunning is already updated, that re-entrant call does nothing instead of
                // looping.
                if (m_bRunning != value)
                {
                    m_bRunning = value;
                    // Starting locks the four option checkboxes so the job choice cannot change
                    // mid-run, raises OnRun, starts the polling timer and sets the JobAssist run
                    // flag. The stop branch undoes each of these steps.
                    if (m_bRunning)
                    {
                        cbLoadSendList.Enabled = false;
                        cbTransmitSendList.Enabled = false;
                        cbReturnUID.Enabled = false;
                        cbCheckResult.Enabled = false;
                        cbRun.Checked = true;
                        if(!Properties.Settings.Default.Language.Equals(LANGUAGE.English))
                            cbRun.Text = "작동중"; 
                        else
                            cbRun.Text = "Operating"; 
                        SetOnRun(true);
                        timLoop.Start();
                        JobAssist.IsRunButton = true;
                    }
                    else
                    {
                        cbLoadSendList.Enabled = true;
                        cbTransmitSendList.Enabled = true;
                        cbReturnUID.Enabled = true;
                        cbCheckResult.Enabled = true;
                        cbRun.Checked = false;
                        if (!Properties.Settings.Default.Language.Equals(LANGUAGE.English))
                            cbRun.Text = "대기중";
                        else
                            cbRun.Text = "Waiting";
                        SetOnRun(false);
                        timLoop.Stop();
                        JobAssist.IsRunButton = false;
                    }
                }

            }
        }
        /// <summary>
        /// Backing field for IsRunning. It stays false until the saved run flag or a user click
        /// starts the loop.
        /// </summary>
        private Boolean m_bRunning=false;


        private int SendListLoadCount
        {
            get;
            set;
        } = 0;

        /// <summary>
        /// Gates send-list loading for the Vatech target only: timLoop_Tick skips LoadSendList
        /// there while this is false.
        /// </summary>
        Boolean m_bComplete = true;
        /// <summary>
        /// Progress text that RunTimeMsg appends to the status box, for the Vatech target only.
        /// </summary>
        string m_sProgress = "";
        
        #region Initialize
        public ucInterwork()
        {
            // The designer controls must exist before InitializeMember subscribes to events and
            // before any later step touches the checkboxes.
            InitializeComponent();
            InitializeMember();
            
        }
        private void InitializeMember()
        {
 
                // Only the Dirams and KAHP targets configure the shared DICOM connection and
                // subscribe to it; any other target leaves it untouched. Dirams uses fixed server
                // values written in code.
                if (JobAssist.GetTarget() == JobAssist.enTarget.Dirams)
                {
                    JobAssist.DicomConn.OnStateMessage += new DicomSharp.DicomProc.StateMessageEvent(DicomClient_OnStateMessage);
                    JobAssist.DicomConn.ServerIp = "10.2.21.123";
                    JobAssist.DicomConn.ServerPort = 2804;
                    JobAssist.DicomConn.CalledAETitle = "NETGATE03_QR";
                    JobAssist.DicomConn.CallingAETitle = "HUMIC";
                    JobAssist.DicomConn.MaximumPDU = 1024;
                    
                }
                else if (JobAssist.GetTarget() == JobAssist.enTarget.KAHP)
                {
                JobAssist.DicomConn.OnStateMessage += new DicomSharp.DicomProc.StateMessageEvent(DicomClient_OnStateMessage);
                JobAssist.DicomConn.ServerIp = Properties.Settings.Default.HostIP;
                // KAHP reads the host from settings. int.Parse throws if HostPort is not a whole
                // number, which makes construction of the control fail.
                JobAssist.DicomConn.ServerPort = int.Parse(Properties.Settings.Default.HostPort);
                JobAssist.DicomConn.CalledAETitle = Properties.Settings.Default.HostAETitle;
                JobAssist.DicomConn.CallingAETitle = Properties.Settings.Default.HostClientAETitle;
                JobAssist.DicomConn.MaximumPDU = 1024;

            }
        }
        private void ucInterwork_Load(object sender, EventArgs e)
        {
            // English captions replace the designer ones. The checkboxes and the button to the
            // right are shifted by growing offsets (40, 60, 80 and 95 pixels), so each stays clear
            // of the longer text before it.
            if (Properties.Settings.Default.Language.Equals(LANGUAGE.English))
            {
                gbError.Text = "Error";
                groupBox1.Text = "Operation";
                groupBox2.Text = "Interwork";
                groupBox3.Text = "Send";
                groupBox4.Text = "Received";
                cbRun.Text = "Waiting";
                cbLoadSendList.Text = "Searching Senddata";
                cbTransmitSendList.Text = "Transmit Data";
                cbReturnUID.Text = "Confirm Senddata";
                cbCheckResult.Text = "Confirm Received Opinion";

                cbRun.Width += 5;
                cbTransmitSendList.Left += 40;
                cbReturnUID.Left += 60;
                cbCheckResult.Left += 80;

                btnCheckAgent.Left += 95;
            }

            // Restoring the saved settings is deferred to timStart, so it runs after Load has
            // returned rather than inside it.
            timStart.Start();
        }
        private void timStart_Tick(object sender, EventArgs e)
        {
            // Stopped first so this tick runs only once.
            timStart.Stop();
            InitializeForm();
        }
    
        private void InitializeForm()
        {

            // InterworkCheck is read as a set of digits, where each digit '1' to '4' enables one
            // option wherever it appears. For example "1 3" checks cbLoadSendList and cbReturnUID
            // and clears the other two, and an empty string clears all four.
            string sCheck = Properties.Settings.Default.InterworkCheck.Trim();
            cbLoadSendList.Checked = sCheck.IndexOf('1') >= 0;
            cbTransmitSendList.Checked = sCheck.IndexOf('2') >= 0;
            cbReturnUID.Checked = sCheck.IndexOf('3') >= 0;
            cbCheckResult.Checked = sCheck.IndexOf('4') >= 0;

            // Setting the checkbox fires cbRun_CheckedChanged, so a saved true flag starts the
            // polling loop here.
            cbRun.Checked = Properties.Settings.Default.InterworkRun;
        }
      
   
        /// <summary>
        /// Forwards status text from the DICOM connection to JobAssist's status display.
        /// </summary>
        private void DicomClient_OnStateMessage(string sUserMessage)
        {
            JobAssist.ShowStatusMessage(sUserMessage);
        }


        #endregion
        #region 작동
        /// <summary>
        /// 네트워크 경로 연결
        /// </summary>
        /// <param name="remote">경로</param>
        /// <param name="password">패스워드</param>
        /// <param name="userid">ID</param>
        /// <param name="capacity">응답메시지용 바이트</param>
        public CResult OpenNetworkFolder(String remote, String password, String userid, Int32 capacity)
        {
            // The result starts as success. Each failure branch below only adds a warning tagged
            // with the method name and the numeric return code, so callers must inspect the
            // warnings; no exception is thrown.
            CResult cr = new CResult(true);

            uint iFlag = 0;
            uint puiResult = 0;
            // Buffer for the access name the call may write back. Its size is the capacity
            // argument, which is also passed by reference and may be changed by the call.
            System.Text.StringBuilder sUID = new StringBuilder(capacity);
            NetResource MyNetResource;
            MyNetResource = new NetResource();
            MyNetResource.Type = (uint)NetResourceType.DISK;
            // A null LocalName connects to the share without mapping a drive letter, and a null
            // Provider lets Windows choose the network provider.
            MyNetResource.LocalName = null;
            MyNetResource.RemoteName = remote;
            MyNetResource.Provider = null;

            int iRet = WNetUseConnection(IntPtr.Zero, ref MyNetResource, password, userid, iFlag, sUID, ref capacity, out puiResult);

            // Zero is success. Codes 85 and 1203 are recorded as warnings, and processing
            // continues.
            if (iRet.Equals(0))
            {
                cr.IsSucceed = true;
            }
            else if (iRet.Equals(85))
            {
                //-- 일단 진행한다.
                cr.AddWarning("OpenNetworkFolder", "이미 네트워크 드라이브 문자를 사용 중 입니다." + iRet.ToString());
            }
            else if (iRet.Equals(1203))
            {
                //-- 일단 진행한다.
                cr.AddWarning("OpenNetworkFolder", "공유폴더 경로에 오류가 발생했습니다." + iRet.ToString());
            }
            else  if (iRet.Equals(1219))
            {
                //-- 오픈된 공유가 있음. 다시 해야함
                iRet = WNetCancelConnection2A(MyNetResource.RemoteName , 1, 0);

                // For 1219, the existing connection to this remote name is cancelled and the
                // connect is tried once more with the same arguments. The cancel result is
                // overwritten, so only the retry's code decides between success and a warning.
                iRet = WNetUseConnection(IntPtr.Zero, ref MyNetResource, password, userid, iFlag, sUID, ref capacity, out puiResult);

                if (iRet.Equals(0))
                {
                    cr.IsSucceed = true;
                }
                else
                {
                    cr.AddWarning("OpenNetworkFolder", "다음 코드의 오류가 발생했습니다." + iRet.ToString());
                }
            }
            else if (iRet.Equals(1326))
            {
                //-- ID 또는 암호가 일치하지 않습니다.
                cr.AddWarning("OpenNetworkFolder", "ID 또는 암호가 일치하지 않습니다." + iRet.ToString());
            }
            else
            {
                // Any other nonzero code ends as a generic warning with the code appended.
                cr.AddWarning("OpenNetworkFolder", "다음 코드의 오류가 발생했습니다." + iRet.ToString());
            }

            return cr;
        }
       
        public void Start()
        {
            // Start and Stop go through the IsRunning setter, so they also update the checkbox,
            // the option locks, the event and the timer.
            IsRunning = true ;
        }
        public void Stop()
        {
            IsRunning = false;
        }

        private void cbRun_CheckedChanged(object sender, EventArgs e)
        {
            // Mirrors the checkbox into IsRunning. When the setter itself changed the checkbox,
            // the values already match and nothing repeats.
            IsRunning = cbRun.Checked;

        }

        private void timLoop_Tick(object sender, EventArgs e)
        {
            // The timer stays stopped for the whole tick, so a slow send, load or file read cannot
            // overlap the next tick. It restarts at the end only if still running, so Stop during
            // a tick ends the loop.
            timLoop.Stop();
            JobAssist.AddTime();
            RunTimeMsg();
            // Returned send IDs are handled first, before any new work is chosen.
            if (JobAssist.SendReturns.Count > 0)
            {
                SetSendUID();
            }
            // New data goes out only when no earlier send is waiting for its result. A non-empty
            // gathered list is sent; otherwise a new list is loaded once JobAssist allows it, and
            // for Vatech only while m_bComplete is true.
            if (!JobAssist.IsWaitSendResult)
            {
                if (JobAssist.SendListCount > 0)
                {
                    SendAgent();
                }
                else
                {
                    if (JobAssist.IsPossibleLoadSendList() && (JobAssist.GetTarget() != JobAssist.enTarget.Vatech || m_bComplete))
                    {
                        LoadSendList();
                    }
                }
            }

            // Reading results load on their own schedule, and only when the result-check option is
            // ticked.
            if (JobAssist.IsPossibleLoadReceiveList())
            {
                if (cbCheckResult.Checked)
                {
                    LoadResult();
                }
            }

            // While a send result is pending, the agent is checked on its own interval, and only
            // if Agent_Check is enabled.
            if (JobAssist.IsWaitSendResult)
            {
                if (JobAssist.IsPossibleCheckLiveAgent())
                {
                    if (Properties.Settings.Default.Agent_Check)
                    {
                        if (!AliveAgent())
                        {
                            // If the agent is not alive, a non-empty request text file is read as
                            // the returned send ID and queued in SendReturns, which the next tick
                            // hands to SetSendUID. With no file, SendID is cleared so the wait
                            // ends and the data goes again later. An empty file changes nothing.
                            string sfile = GetReqTextFilePath();
                            bool bRet = File.Exists(sfile);
                            if (bRet)
                            {
                                string sSuid = File.ReadAllText(sfile, Encoding.Default);
                                if (sSuid.Length > 0)
                                {
                                    JobAssist.SendReturns.Add(sSuid);
                                }
                            }
                            else
                            {
                                //-- 상태 리셋 - 다음번에 다시 결과 전송
                                JobAssist.SendID.Clear();
                            }
                        }
                    }
                }
            }
            // The status is redrawn again so it reflects what this tick changed.
            RunTimeMsg();



            if (IsRunning)
            {
                timLoop.Start();
            }

            
        }


        /// <summary>
        /// Builds the multi-line status text from JobAssist's run times and counts, in Korean or
        /// English according to the Language setting, and shows or hides the error box.
        /// </summary>
        private void RunTimeMsg()
        {
            string sMsg = "";
            string mLoad = JobAssist.ToString(JobAssist.GetLoadSendListRunTime());
            string mReceive = JobAssist.ToString(JobAssist.GetLoadReceiveListRunTime());
            string mAgent = JobAssist.ToString(JobAssist.GetCheckLiveAgentRunTime());
            string mCheckReset = JobAssist.ToString(JobAssist.GetCheckLocalDataRunTime());

            // The agent check time is listed only when Agent_Check is enabled, which matches the
            // tick's own condition for checking the agent.
            if (Properties.Settings.Default.Agent_Check)
            {
                if (!Properties.Settings.Default.Language.Equals(LANGUAGE.English))
                    sMsg = string.Format("실행[보낼자료={0},판독결과={1},Agent확인={2},자료확인={3}]", mLoad, mReceive, mAgent, mCheckReset);
                else
                    sMsg = string.Format("Running[Data to send={0} ,Reading result={1} ,Check Agent={2} ,Check Data={3}]", mLoad, mReceive, mAgent, mCheckReset);
            }
            else
            {
                if (!Properties.Settings.Default.Language.Equals(LANGUAGE.English))
                    sMsg = string.Format("실행[보낼자료={0},판독결과={1},자료확인={2}]", mLoad, mReceive, mCheckReset);
                else
                    sMsg = string.Format("Running[Data to send={0} ,Reading result={1} ,Check Data={2}]", mLoad, mReceive, mCheckReset);
            }


            sMsg = sMsg + "\r\n";
            // Extra lines show the gathered count when it is above zero. While SendID is set, they
            // also show its three keys and the agent call time.
            if (JobAssist.SendListCount > 0)
            {
                if (!Properties.Settings.Default.Language.Equals(LANGUAGE.English))
                    sMsg = sMsg + string.Format("\r\n취합된 수량 : {0} 건", JobAssist.SendListCount);
                else
                    sMsg = sMsg + string.Format("\r\nGathered count : {0}", JobAssist.SendListCount);
            }
            if (!JobAssist.SendID.IsEmpty())
            {
                if (!Properties.Settings.Default.Language.Equals(LANGUAGE.English))
                {
                    sMsg = sMsg + string.Format("\r\n전송결과 대기중 : {0}-{1}-{2}", JobAssist.SendID.Key1, JobAssist.SendID.Key2, JobAssist.SendID.Key3);
                    sMsg = sMsg + string.Format("\r\nAgent 호출시간 : {0} {1}", JobAssist.AgentCallTime.ToLongDateString(), JobAssist.AgentCallTime.ToLongTimeString());
                }
                else
                {
                    sMsg = sMsg + string.Format("\r\nWaiting to result of sended data : {0}-{1}-{2}", JobAssist.SendID.Key1, JobAssist.SendID.Key2, JobAssist.SendID.Key3);
                    sMsg = sMsg + string.Format("\r\nCalled time by Agent : {0} {1}", JobAssist.AgentCallTime.ToLongDateString(), JobAssist.AgentCallTime.ToLongTimeString());
                }
            }

            if (JobAssist.GetTarget() == JobAssist.enTarget.Vatech)
                sMsg = sMsg + "\r\n" + m_sProgress;

            rtbRunTime.Text = sMsg;

            // The error box is shown while JobAssist reports a failed result load. Otherwise it is
            // hidden and its text cleared.
            if (JobAssist.IsErrorLoadResult)
            {
                if (!Properties.Settings.Default.Language.Equals(LANGUAGE.English))
                    tbError.Text = "[판독문입력] 관리자에게 문의하세요.";
                else
                    tbError.Text = "[Input Reading Content] Inquiring to administrator.";
                gbError.Visible = true;
            }
            else
            {
                tbError.Text = "";
                gbError.Visible = false;
 
            }

            // Lets pending window messages run, so the new text paints while the tick is still
            // busy.
            Application.DoEvents();

        }


        #endregion

    }
}
