namespace SydeVo
{
    partial class frmMain
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.timStart = new System.Windows.Forms.Timer(this.components);
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tbarbLogin = new System.Windows.Forms.ToolStripButton();
            this.tbarbLogout = new System.Windows.Forms.ToolStripButton();
            this.tbars1 = new System.Windows.Forms.ToolStripSeparator();
            this.tbarbInterwork = new System.Windows.Forms.ToolStripButton();
            this.tbarbCStore = new System.Windows.Forms.ToolStripButton();
            this.tbarbFolderWatcher = new System.Windows.Forms.ToolStripButton();
            this.tbarbLogServer = new System.Windows.Forms.ToolStripButton();
            this.tbarbCreateDcm = new System.Windows.Forms.ToolStripButton();
            this.tbarbRequestList = new System.Windows.Forms.ToolStripButton();
            this.tbarbReadList = new System.Windows.Forms.ToolStripButton();
            this.tbarbSelectScu = new System.Windows.Forms.ToolStripButton();
            this.tbars2 = new System.Windows.Forms.ToolStripSeparator();
            this.tbarbConfig = new System.Windows.Forms.ToolStripMenuItem();
            this.tbardLab = new System.Windows.Forms.ToolStripDropDownButton();
            this.tbarbTestTable = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.tbarbNoticeServer = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.tbarbForcequit = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.sbarpRun = new System.Windows.Forms.ToolStripProgressBar();
            this.sbarMsg = new System.Windows.Forms.ToolStripStatusLabel();
            this.sbarUserID = new System.Windows.Forms.ToolStripStatusLabel();
            this.tabMain = new System.Windows.Forms.TabControl();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.button1 = new System.Windows.Forms.Button();
            this.rtbMessage = new System.Windows.Forms.RichTextBox();
            this.eventLog1 = new System.Diagnostics.EventLog();
            this.timMessage = new System.Windows.Forms.Timer(this.components);
            this.toolStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.eventLog1)).BeginInit();
            this.SuspendLayout();
            // 
            // timStart
            // 
            this.timStart.Tick += new System.EventHandler(this.timStart_Tick);
            // 
            // toolStrip1
            // 
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tbarbLogin,
            this.tbarbLogout,
            this.tbars1,
            this.tbarbInterwork,
            this.tbarbCStore,
            this.tbarbFolderWatcher,
            this.tbarbLogServer,
            this.tbarbCreateDcm,
            this.tbarbRequestList,
            this.tbarbReadList,
            this.tbarbSelectScu,
            this.tbars2,
            this.tbarbConfig,
            this.tbardLab,
            this.toolStripSeparator3,
            this.toolStripButton1});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(740, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tbarbLogin
            // 
            this.tbarbLogin.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tbarbLogin.Image = ((System.Drawing.Image)(resources.GetObject("tbarbLogin.Image")));
            this.tbarbLogin.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbarbLogin.Name = "tbarbLogin";
            this.tbarbLogin.Size = new System.Drawing.Size(47, 22);
            this.tbarbLogin.Tag = "LOGIN";
            this.tbarbLogin.Text = "로그인";
            this.tbarbLogin.Click += new System.EventHandler(this.ToolStrip_Click);
            // 
            // tbarbLogout
            // 
            this.tbarbLogout.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tbarbLogout.Image = ((System.Drawing.Image)(resources.GetObject("tbarbLogout.Image")));
            this.tbarbLogout.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbarbLogout.Name = "tbarbLogout";
            this.tbarbLogout.Size = new System.Drawing.Size(59, 22);
            this.tbarbLogout.Tag = "LOGOUT";
            this.tbarbLogout.Text = "로그아웃";
            this.tbarbLogout.Click += new System.EventHandler(this.ToolStrip_Click);
            // 
            // tbars1
            // 
            this.tbars1.Name = "tbars1";
            this.tbars1.Size = new System.Drawing.Size(6, 25);
            // 
            // tbarbInterwork
            // 
            this.tbarbInterwork.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tbarbInterwork.Image = ((System.Drawing.Image)(resources.GetObject("tbarbInterwork.Image")));
            this.tbarbInterwork.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbarbInterwork.Name = "tbarbInterwork";
            this.tbarbInterwork.Size = new System.Drawing.Size(35, 22);
            this.tbarbInterwork.Tag = "INTERWORK";
            this.tbarbInterwork.Text = "연동";
            this.tbarbInterwork.Click += new System.EventHandler(this.ToolStrip_Click);
            // 
            // tbarbCStore
            // 
            this.tbarbCStore.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tbarbCStore.Image = ((System.Drawing.Image)(resources.GetObject("tbarbCStore.Image")));
            this.tbarbCStore.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbarbCStore.Name = "tbarbCStore";
            this.tbarbCStore.Size = new System.Drawing.Size(56, 22);
            this.tbarbCStore.Tag = "GATEWAY";
            this.tbarbCStore.Text = "Gateway";
            this.tbarbCStore.Visible = false;
            this.tbarbCStore.Click += new System.EventHandler(this.ToolStrip_Click);
            // 
            // tbarbFolderWatcher
            // 
            this.tbarbFolderWatcher.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tbarbFolderWatcher.Image = ((System.Drawing.Image)(resources.GetObject("tbarbFolderWatcher.Image")));
            this.tbarbFolderWatcher.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbarbFolderWatcher.Name = "tbarbFolderWatcher";
            this.tbarbFolderWatcher.Size = new System.Drawing.Size(59, 22);
            this.tbarbFolderWatcher.Tag = "FILEWATCHER";
            this.tbarbFolderWatcher.Text = "폴더감시";
            this.tbarbFolderWatcher.Click += new System.EventHandler(this.ToolStrip_Click);
            // 
            // tbarbLogServer
            // 
            this.tbarbLogServer.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tbarbLogServer.Image = ((System.Drawing.Image)(resources.GetObject("tbarbLogServer.Image")));
            this.tbarbLogServer.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbarbLogServer.Name = "tbarbLogServer";
            this.tbarbLogServer.Size = new System.Drawing.Size(59, 22);
            this.tbarbLogServer.Tag = "LOGSERVER";
            this.tbarbLogServer.Text = "로그서버";
            this.tbarbLogServer.Click += new System.EventHandler(this.ToolStrip_Click);
            // 
            // tbarbCreateDcm
            // 
            this.tbarbCreateDcm.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tbarbCreateDcm.Image = ((System.Drawing.Image)(resources.GetObject("tbarbCreateDcm.Image")));
            this.tbarbCreateDcm.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbarbCreateDcm.Name = "tbarbCreateDcm";
            this.tbarbCreateDcm.Size = new System.Drawing.Size(71, 22);
            this.tbarbCreateDcm.Tag = "CREATEDCM";
            this.tbarbCreateDcm.Text = "이미지의뢰";
            this.tbarbCreateDcm.Click += new System.EventHandler(this.ToolStrip_Click);
            // 
            // tbarbRequestList
            // 
            this.tbarbRequestList.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tbarbRequestList.Image = ((System.Drawing.Image)(resources.GetObject("tbarbRequestList.Image")));
            this.tbarbRequestList.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbarbRequestList.Name = "tbarbRequestList";
            this.tbarbRequestList.Size = new System.Drawing.Size(59, 22);
            this.tbarbRequestList.Tag = "REQUESTLIST";
            this.tbarbRequestList.Text = "판독의뢰";
            this.tbarbRequestList.Click += new System.EventHandler(this.ToolStrip_Click);
            // 
            // tbarbReadList
            // 
            this.tbarbReadList.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tbarbReadList.Image = ((System.Drawing.Image)(resources.GetObject("tbarbReadList.Image")));
            this.tbarbReadList.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbarbReadList.Name = "tbarbReadList";
            this.tbarbReadList.Size = new System.Drawing.Size(47, 22);
            this.tbarbReadList.Tag = "READLIST";
            this.tbarbReadList.Text = "리스트";
            this.tbarbReadList.Click += new System.EventHandler(this.ToolStrip_Click);
            // 
            // tbarbSelectScu
            // 
            this.tbarbSelectScu.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tbarbSelectScu.Image = ((System.Drawing.Image)(resources.GetObject("tbarbSelectScu.Image")));
            this.tbarbSelectScu.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbarbSelectScu.Name = "tbarbSelectScu";
            this.tbarbSelectScu.Size = new System.Drawing.Size(71, 22);
            this.tbarbSelectScu.Tag = "SELECTSCU";
            this.tbarbSelectScu.Text = "판독문전송";
            this.tbarbSelectScu.Click += new System.EventHandler(this.ToolStrip_Click);
            // 
            // tbars2
            // 
            this.tbars2.Name = "tbars2";
            this.tbars2.Size = new System.Drawing.Size(6, 25);
            // 
            // tbarbConfig
            // 
            this.tbarbConfig.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tbarbConfig.Image = ((System.Drawing.Image)(resources.GetObject("tbarbConfig.Image")));
            this.tbarbConfig.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbarbConfig.Name = "tbarbConfig";
            this.tbarbConfig.Size = new System.Drawing.Size(67, 25);
            this.tbarbConfig.Tag = "CONFIG";
            this.tbarbConfig.Text = "환경설정";
            this.tbarbConfig.Click += new System.EventHandler(this.ToolStrip_Click);
            // 
            // tbardLab
            // 
            this.tbardLab.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tbardLab.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tbarbTestTable,
            this.toolStripMenuItem1,
            this.tbarbNoticeServer,
            this.toolStripMenuItem3,
            this.toolStripMenuItem2,
            this.tbarbForcequit});
            this.tbardLab.Image = ((System.Drawing.Image)(resources.GetObject("tbardLab.Image")));
            this.tbardLab.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbardLab.Name = "tbardLab";
            this.tbardLab.Size = new System.Drawing.Size(56, 22);
            this.tbardLab.Text = "연구소";
            // 
            // tbarbTestTable
            // 
            this.tbarbTestTable.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tbarbTestTable.Image = ((System.Drawing.Image)(resources.GetObject("tbarbTestTable.Image")));
            this.tbarbTestTable.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbarbTestTable.Name = "tbarbTestTable";
            this.tbarbTestTable.Size = new System.Drawing.Size(138, 22);
            this.tbarbTestTable.Tag = "TESTTABLE";
            this.tbarbTestTable.Text = "테스트 자료";
            this.tbarbTestTable.Click += new System.EventHandler(this.ToolStrip_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(138, 22);
            this.toolStripMenuItem1.Tag = "SQL";
            this.toolStripMenuItem1.Text = "SqlView";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.ToolStrip_Click);
            // 
            // tbarbNoticeServer
            // 
            this.tbarbNoticeServer.Name = "tbarbNoticeServer";
            this.tbarbNoticeServer.Size = new System.Drawing.Size(138, 22);
            this.tbarbNoticeServer.Tag = "NOTICESERVER";
            this.tbarbNoticeServer.Text = "알림서버";
            this.tbarbNoticeServer.Click += new System.EventHandler(this.ToolStrip_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(135, 6);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(135, 6);
            // 
            // tbarbForcequit
            // 
            this.tbarbForcequit.Name = "tbarbForcequit";
            this.tbarbForcequit.Size = new System.Drawing.Size(138, 22);
            this.tbarbForcequit.Tag = "EXIT";
            this.tbarbForcequit.Text = "강제 종료";
            this.tbarbForcequit.Click += new System.EventHandler(this.ToolStrip_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(35, 22);
            this.toolStripButton1.Tag = "CLOSE";
            this.toolStripButton1.Text = "닫기";
            this.toolStripButton1.Click += new System.EventHandler(this.ToolStrip_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sbarpRun,
            this.sbarMsg,
            this.sbarUserID});
            this.statusStrip1.Location = new System.Drawing.Point(0, 537);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(740, 22);
            this.statusStrip1.TabIndex = 2;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // sbarpRun
            // 
            this.sbarpRun.AutoSize = false;
            this.sbarpRun.MarqueeAnimationSpeed = 20;
            this.sbarpRun.Name = "sbarpRun";
            this.sbarpRun.Size = new System.Drawing.Size(50, 16);
            this.sbarpRun.Step = 1;
            this.sbarpRun.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            // 
            // sbarMsg
            // 
            this.sbarMsg.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.sbarMsg.Name = "sbarMsg";
            this.sbarMsg.Size = new System.Drawing.Size(673, 17);
            this.sbarMsg.Spring = true;
            this.sbarMsg.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // sbarUserID
            // 
            this.sbarUserID.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.sbarUserID.Name = "sbarUserID";
            this.sbarUserID.Size = new System.Drawing.Size(0, 17);
            // 
            // tabMain
            // 
            this.tabMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabMain.Font = new System.Drawing.Font("굴림", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.tabMain.Location = new System.Drawing.Point(0, 0);
            this.tabMain.Name = "tabMain";
            this.tabMain.SelectedIndex = 0;
            this.tabMain.Size = new System.Drawing.Size(740, 431);
            this.tabMain.TabIndex = 3;
            this.tabMain.SelectedIndexChanged += new System.EventHandler(this.tabMain_SelectedIndexChanged);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 25);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tabMain);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.button1);
            this.splitContainer1.Panel2.Controls.Add(this.rtbMessage);
            this.splitContainer1.Size = new System.Drawing.Size(740, 512);
            this.splitContainer1.SplitterDistance = 431;
            this.splitContainer1.TabIndex = 4;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(242, 24);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(97, 52);
            this.button1.TabIndex = 1;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Visible = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // rtbMessage
            // 
            this.rtbMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtbMessage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rtbMessage.Location = new System.Drawing.Point(0, 0);
            this.rtbMessage.Name = "rtbMessage";
            this.rtbMessage.ReadOnly = true;
            this.rtbMessage.Size = new System.Drawing.Size(740, 77);
            this.rtbMessage.TabIndex = 0;
            this.rtbMessage.Text = "";
            // 
            // eventLog1
            // 
            this.eventLog1.Log = "Application";
            this.eventLog1.Source = "SydeVo";
            this.eventLog1.SynchronizingObject = this;
            // 
            // timMessage
            // 
            this.timMessage.Interval = 60000;
            this.timMessage.Tick += new System.EventHandler(this.timMessage_Tick);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(740, 559);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "frmMain";
            this.Text = "SydeVo";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.eventLog1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Timer timStart;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.TabControl tabMain;
        private System.Windows.Forms.ToolStripStatusLabel sbarMsg;
        private System.Windows.Forms.ToolStripStatusLabel sbarUserID;
        private System.Windows.Forms.ToolStripButton tbarbLogout;
        private System.Windows.Forms.ToolStripButton tbarbInterwork;
        private System.Windows.Forms.ToolStripProgressBar sbarpRun;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.RichTextBox rtbMessage;
        private System.Diagnostics.EventLog eventLog1;
        private System.Windows.Forms.Timer timMessage;
        private System.Windows.Forms.ToolStripSeparator tbars1;
        private System.Windows.Forms.ToolStripSeparator tbars2;
        private System.Windows.Forms.ToolStripDropDownButton tbardLab;
        private System.Windows.Forms.ToolStripMenuItem tbarbForcequit;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripButton tbarbFolderWatcher;
        private System.Windows.Forms.ToolStripMenuItem tbarbNoticeServer;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripButton tbarbLogServer;
        private System.Windows.Forms.ToolStripButton tbarbCreateDcm;
        private System.Windows.Forms.ToolStripButton tbarbRequestList;
        private System.Windows.Forms.ToolStripButton tbarbLogin;
        private System.Windows.Forms.ToolStripMenuItem tbarbTestTable;
        private System.Windows.Forms.ToolStripButton tbarbCStore;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem tbarbConfig;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.ToolStripButton tbarbReadList;
        private System.Windows.Forms.ToolStripButton tbarbSelectScu;
    }
}
