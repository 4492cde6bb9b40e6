/*
 * Hosts a .NET Remoting TCP service exposing a singleton CRMClass at the entered port, then
 * connects back to it through localhost as a client that registers itself, polls the other clients
 * and sends messages. btnHost_Click checks the port, RunHost registers the channel and service
 * type, and only when that succeeds does RunClient create the proxy and start the timer. The timer
 * first fires after 100 ms and then every 3 s, rebuilding the client list each time. The
 * registered channel is kept so that Dispose can unregister it and free the port.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using RemoteClass;

namespace SydeVo
{
    /*=======================================================================*/
    /*  Implement NoticeServer UserControl                                   */
    /*-----------------------------------------------------------------------*/
    public class ucNoticeServer : UserControl
    {
        /// <summary>
        /// Null until RunClient(true) succeeds, and reset by RunClient(false); the tick and send
        /// handlers check for null.
        /// </summary>
        private CRMClass RemoteClient
        {
            get { return m_oRemoteClient; }
            set { m_oRemoteClient = value; }
        }
        private CRMClass m_oRemoteClient;
        /// <summary>
        /// Set only after RegisterChannel succeeds, so Dispose unregisters only a channel that was
        /// actually registered.
        /// </summary>
        private TcpChannel m_oChannel;

        private GroupBox groupBox1;
        private TextBox tbHostPort;
        private Button btnHost;
        private GroupBox groupBox2;
        private TextBox tbClientConn;
        private TextBox tbClientKey;
        private TextBox tbClientState;
        private Timer timClient;
        private TextBox tbSendMsg;
        private Button btnSendMsg;
        private Panel panel3;
        private Panel panel2;
        private Panel panel1;

        private IContainer components = null;

        /*=======================================================================*/
        /*  Public Body                                                          */
        /*-----------------------------------------------------------------------*/

        //---------------------------------------------------------------
        // 생성자
        //---------------------------------------------------------------
        public ucNoticeServer() { InitializeComponent(); }

        //---------------------------------------------------------------
        // UI가 Load되면서 나타는 이벤트핸들러
        //---------------------------------------------------------------
        private void ucNoticeServer_Load(object sender, EventArgs e)
        {
            // The port is filled in on Load rather than in the constructor; it stays a string
            // until btnHost_Click parses it.
            tbHostPort.Text = SydeVo.Properties.Settings.Default.HostPort;
        }

        //---------------------------------------------------------------
        // Host 가동 
        //---------------------------------------------------------------
        private void btnHost_Click(object sender, EventArgs e)
        {
            string sHostPort = tbHostPort.Text.Trim();

            int nPort = 0;

            // Blank or non-numeric input shows an error and starts nothing; " 9000 " is trimmed
            // and parses to 9000.
            if (sHostPort.Length > 0 && int.TryParse(sHostPort, out nPort) == true)
            {
                if (RunHost(nPort) == true) { RunClient(true); }
            }
            else
            {
                JobAssist.ShowResult("Host를 가동할 포트번호가 형식에 맞지 않습니다.", "Host 가동", "Port: " + tbHostPort.Text, true);
            }
        }

        //---------------------------------------------------------------
        // Host 가동
        //---------------------------------------------------------------
        private bool RunHost(int port)
        {
            bool bResult = false;

            try
            {
                // Named, so it does not clash with the client channel "tcp" the remote link registers;
                // bound to this machine only, as its clients join at localhost.
                TcpChannel oChannel = new TcpChannel(new System.Collections.Hashtable { { "name", "Notice" }, { "port", port }, { "bindTo", "127.0.0.1" } }, null, null);

                // Any exception from creating or registering the channel is caught below, and
                // bResult stays false, so RunClient is not called.
                ChannelServices.RegisterChannel(oChannel, false);
                m_oChannel = oChannel;

                // In Singleton mode, every client that connects to "Agent" is served by one shared
                // CRMClass instance.
                if (!Array.Exists(RemotingConfiguration.GetRegisteredWellKnownServiceTypes(), x => x.ObjectUri == "Agent")) // once a process: a tab opened again reuses it
                    RemotingConfiguration.RegisterWellKnownServiceType(typeof(CRMClass), "Agent", WellKnownObjectMode.Singleton);

                JobAssist.ShowResult("HOST : 정상가동", "", false);

                // After one successful start the port and button are locked, so the host runs at
                // most once per control.
                tbHostPort.ReadOnly = true;
                btnHost.Enabled = false;

                bResult = true;
            }
            catch (Exception e) { JobAssist.ShowResult(e.Message, "Host 가동", true); }

            return bResult;
        }

        //---------------------------------------------------------------
        // Client 접속
        //---------------------------------------------------------------
        private bool RunClient(bool conn)
        {
            bool bResult = false;

            try
            {
                if(conn == true)
                {
                    // The URL uses the port box text, which is read-only by now and so still
                    // matches the port the host bound.
                    string sServer = string.Format("tcp://localhost:{0}/Agent", tbHostPort.Text);

                    // GetObject only builds a proxy; the first call that reaches the server is
                    // ClientAdd below.
                    RemoteClient = Activator.GetObject(typeof(CRMClass), sServer) as CRMClass;

                    tbClientConn.Text = "접속 중";
                    // The returned key is kept so that the timer can leave this control's own
                    // entry out of the list.
                    tbClientKey.Text = RemoteClient.ClientAdd(CRMClient.enState.ConnAccept, "HostClient");

                    // A short first interval makes the list appear almost at once; the tick then
                    // raises it to 3000.
                    timClient.Interval = 100;
                    timClient.Start();
                }
                else
                {
                    RemoteClient = null;

                    tbClientConn.Text = "접속종료";
                    timClient.Stop();
                }
            }
            catch (Exception e) { tbClientConn.Text = "접속오류"; JobAssist.ShowResult(e.Message, "Host 접속", "", true); }

            return bResult;
        }

        //---------------------------------------------------------------
        // Client 정보표시
        //---------------------------------------------------------------
        private void timClient_Tick(object sender, EventArgs e)
        {
            // Reset on every tick, so from the second tick on the list refreshes every 3 seconds.
            timClient.Interval = 3000;

            tbClientState.Text = "";

            if (RemoteClient != null)
            {
                string sInfo = "";

                // The text is rebuilt from scratch each tick, one block per client except this
                // control's own, with the creation time shown to the millisecond.
                for (int i = 0; i < RemoteClient.Clients.Count; i++)
                {
                    CRMClient oClient = RemoteClient.Clients[i];

                    if (oClient.ClientKey != tbClientKey.Text)
                    {
                        sInfo += string.Format("[{0}]\r\nKey: {1}\r\nState: {2}\r\nCreate: {3}\r\n\r\n", 
                                               oClient.ClientName, 
                                               oClient.ClientKey, 
                                               oClient.State.ToString(), 
                                               oClient.CreateDate.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                    }
                }

                tbClientState.Text = sInfo;
            }
        }

        //---------------------------------------------------------------
        // Message 전송
        //---------------------------------------------------------------
        private void btnSendMsg_Click(object sender, EventArgs e)
        {
            // The box is cleared even when there is no connection, and a message that trims to
            // empty is still sent.
            string sMessage = tbSendMsg.Text.Trim(); tbSendMsg.Clear();

            // With no connection the message is dropped without notice.
            if (RemoteClient != null) { RemoteClient.SetMessage(sMessage); }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing && m_oChannel != null) { ChannelServices.UnregisterChannel(m_oChannel); } // frees the port
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.groupBox1 = new GroupBox();
            this.tbHostPort = new TextBox();
            this.btnHost = new Button();
            this.groupBox2 = new GroupBox();
            this.tbClientState = new TextBox();
            this.tbClientKey = new TextBox();
            this.tbClientConn = new TextBox();
            this.timClient = new Timer(this.components);
            this.btnSendMsg = new Button();
            this.tbSendMsg = new TextBox();
            this.panel1 = new Panel();
            this.panel2 = new Panel();
            this.panel3 = new Panel();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tbHostPort);
            this.groupBox1.Controls.Add(this.btnHost);
            this.groupBox1.Dock = DockStyle.Top;
            this.groupBox1.Location = new Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(400, 54);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "HOST";
            // 
            // tbHostPort
            // 
            this.tbHostPort.Location = new Point(87, 22);
            this.tbHostPort.Name = "tbHostPort";
            this.tbHostPort.Size = new Size(81, 21);
            this.tbHostPort.TabIndex = 1;
            // 
            // btnHost
            // 
            this.btnHost.Location = new Point(6, 20);
            this.btnHost.Name = "btnHost";
            this.btnHost.Size = new Size(75, 23);
            this.btnHost.TabIndex = 0;
            this.btnHost.Text = "가동";
            this.btnHost.UseVisualStyleBackColor = true;
            this.btnHost.Click += new EventHandler(this.btnHost_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.panel3);
            this.groupBox2.Controls.Add(this.panel2);
            this.groupBox2.Controls.Add(this.panel1);
            this.groupBox2.Dock = DockStyle.Fill;
            this.groupBox2.Location = new Point(3, 57);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(400, 153);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Client";
            // 
            // tbClientState
            // 
            this.tbClientState.BackColor = SystemColors.Info;
            this.tbClientState.Dock = DockStyle.Fill;
            this.tbClientState.ForeColor = SystemColors.InfoText;
            this.tbClientState.Location = new Point(0, 0);
            this.tbClientState.Multiline = true;
            this.tbClientState.Name = "tbClientState";
            this.tbClientState.ReadOnly = true;
            this.tbClientState.ScrollBars = ScrollBars.Vertical;
            this.tbClientState.Size = new Size(394, 44);
            this.tbClientState.TabIndex = 3;
            // 
            // tbClientKey
            // 
            this.tbClientKey.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.tbClientKey.BackColor = SystemColors.Info;
            this.tbClientKey.ForeColor = SystemColors.InfoText;
            this.tbClientKey.Location = new Point(171, 3);
            this.tbClientKey.Name = "tbClientKey";
            this.tbClientKey.ReadOnly = true;
            this.tbClientKey.Size = new Size(220, 21);
            this.tbClientKey.TabIndex = 2;
            // 
            // tbClientConn
            // 
            this.tbClientConn.BackColor = SystemColors.Info;
            this.tbClientConn.ForeColor = SystemColors.InfoText;
            this.tbClientConn.Location = new Point(3, 3);
            this.tbClientConn.Name = "tbClientConn";
            this.tbClientConn.ReadOnly = true;
            this.tbClientConn.Size = new Size(162, 21);
            this.tbClientConn.TabIndex = 1;
            // 
            // timClient
            // 
            this.timClient.Interval = 10000;
            this.timClient.Tick += new EventHandler(this.timClient_Tick);
            // 
            // btnSendMsg
            // 
            this.btnSendMsg.Location = new Point(3, 4);
            this.btnSendMsg.Name = "btnSendMsg";
            this.btnSendMsg.Size = new Size(75, 23);
            this.btnSendMsg.TabIndex = 4;
            this.btnSendMsg.Text = "보내기";
            this.btnSendMsg.UseVisualStyleBackColor = true;
            this.btnSendMsg.Click += new EventHandler(this.btnSendMsg_Click);
            // 
            // tbSendMsg
            // 
            this.tbSendMsg.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.tbSendMsg.Location = new Point(84, 6);
            this.tbSendMsg.Multiline = true;
            this.tbSendMsg.Name = "tbSendMsg";
            this.tbSendMsg.ScrollBars = ScrollBars.Vertical;
            this.tbSendMsg.Size = new Size(307, 49);
            this.tbSendMsg.TabIndex = 5;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.tbClientConn);
            this.panel1.Controls.Add(this.tbClientKey);
            this.panel1.Dock = DockStyle.Top;
            this.panel1.Location = new Point(3, 17);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(394, 30);
            this.panel1.TabIndex = 6;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.tbSendMsg);
            this.panel2.Controls.Add(this.btnSendMsg);
            this.panel2.Dock = DockStyle.Top;
            this.panel2.Location = new Point(3, 47);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(394, 59);
            this.panel2.TabIndex = 7;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.tbClientState);
            this.panel3.Dock = DockStyle.Fill;
            this.panel3.Location = new Point(3, 106);
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(394, 44);
            this.panel3.TabIndex = 8;
            // 
            // ucNoticeServer
            // 
            this.AutoScaleDimensions = new SizeF(7F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "ucNoticeServer";
            this.Padding = new Padding(3);
            this.Size = new Size(406, 213);
            this.Load += new EventHandler(this.ucNoticeServer_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
