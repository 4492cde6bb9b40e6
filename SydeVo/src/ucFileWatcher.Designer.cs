namespace SydeVo
{
    partial class ucFileWatcher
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
            this.gbB = new System.Windows.Forms.GroupBox();
            this.tbBState = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cboBConfirmTime = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tbBFolder = new System.Windows.Forms.TextBox();
            this.btnBFolder = new System.Windows.Forms.Button();
            this.gbA = new System.Windows.Forms.GroupBox();
            this.rbAExec = new System.Windows.Forms.RadioButton();
            this.rbATransfer = new System.Windows.Forms.RadioButton();
            this.btnAConfig = new System.Windows.Forms.Button();
            this.cmsConfig = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmsBSaveConfig = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.tbarbRunCurrent = new System.Windows.Forms.ToolStripMenuItem();
            this.cbARun = new System.Windows.Forms.CheckBox();
            this.gbC = new System.Windows.Forms.GroupBox();
            this.pbCFile = new System.Windows.Forms.ProgressBar();
            this.tbCClientKey = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.tbCClientName = new System.Windows.Forms.TextBox();
            this.tbCState = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.tbCServerPort = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbCServerIP = new System.Windows.Forms.TextBox();
            this.timBConfirm = new System.Windows.Forms.Timer(this.components);
            this.fsw1 = new System.IO.FileSystemWatcher();
            this.timStart = new System.Windows.Forms.Timer(this.components);
            this.gbB.SuspendLayout();
            this.gbA.SuspendLayout();
            this.cmsConfig.SuspendLayout();
            this.gbC.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fsw1)).BeginInit();
            this.SuspendLayout();
            // 
            // gbB
            // 
            this.gbB.Controls.Add(this.tbBState);
            this.gbB.Controls.Add(this.label2);
            this.gbB.Controls.Add(this.cboBConfirmTime);
            this.gbB.Controls.Add(this.label1);
            this.gbB.Controls.Add(this.tbBFolder);
            this.gbB.Controls.Add(this.btnBFolder);
            this.gbB.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbB.Location = new System.Drawing.Point(3, 61);
            this.gbB.Name = "gbB";
            this.gbB.Size = new System.Drawing.Size(596, 204);
            this.gbB.TabIndex = 0;
            this.gbB.TabStop = false;
            this.gbB.Text = "폴더감시";
            // 
            // tbBState
            // 
            this.tbBState.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tbBState.BackColor = System.Drawing.SystemColors.Info;
            this.tbBState.ForeColor = System.Drawing.SystemColors.InfoText;
            this.tbBState.Location = new System.Drawing.Point(87, 73);
            this.tbBState.Multiline = true;
            this.tbBState.Name = "tbBState";
            this.tbBState.ReadOnly = true;
            this.tbBState.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbBState.Size = new System.Drawing.Size(503, 125);
            this.tbBState.TabIndex = 5;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 79);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(73, 34);
            this.label2.TabIndex = 4;
            this.label2.Text = "진행상태";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cboBConfirmTime
            // 
            this.cboBConfirmTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboBConfirmTime.FormattingEnabled = true;
            this.cboBConfirmTime.Items.AddRange(new object[] {
            "5",
            "10",
            "15",
            "20",
            "25",
            "30"});
            this.cboBConfirmTime.Location = new System.Drawing.Point(87, 47);
            this.cboBConfirmTime.Name = "cboBConfirmTime";
            this.cboBConfirmTime.Size = new System.Drawing.Size(78, 20);
            this.cboBConfirmTime.TabIndex = 3;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(6, 50);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(75, 30);
            this.label1.TabIndex = 2;
            this.label1.Text = "확정시간";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // tbBFolder
            // 
            this.tbBFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tbBFolder.BackColor = System.Drawing.SystemColors.Info;
            this.tbBFolder.ForeColor = System.Drawing.SystemColors.InfoText;
            this.tbBFolder.Location = new System.Drawing.Point(87, 20);
            this.tbBFolder.Name = "tbBFolder";
            this.tbBFolder.Size = new System.Drawing.Size(503, 21);
            this.tbBFolder.TabIndex = 1;
            this.tbBFolder.Text = "D:\\WatchFolder";
            // 
            // btnBFolder
            // 
            this.btnBFolder.Location = new System.Drawing.Point(6, 20);
            this.btnBFolder.Name = "btnBFolder";
            this.btnBFolder.Size = new System.Drawing.Size(75, 23);
            this.btnBFolder.TabIndex = 0;
            this.btnBFolder.Text = "감시폴더";
            this.btnBFolder.UseVisualStyleBackColor = true;
            this.btnBFolder.Click += new System.EventHandler(this.btnBFolder_Click);
            // 
            // gbA
            // 
            this.gbA.Controls.Add(this.rbAExec);
            this.gbA.Controls.Add(this.rbATransfer);
            this.gbA.Controls.Add(this.btnAConfig);
            this.gbA.Controls.Add(this.cbARun);
            this.gbA.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbA.ForeColor = System.Drawing.SystemColors.ControlText;
            this.gbA.Location = new System.Drawing.Point(3, 3);
            this.gbA.Name = "gbA";
            this.gbA.Size = new System.Drawing.Size(596, 58);
            this.gbA.TabIndex = 1;
            this.gbA.TabStop = false;
            this.gbA.Text = "동작";
            // 
            // rbAExec
            // 
            this.rbAExec.AutoSize = true;
            this.rbAExec.Location = new System.Drawing.Point(87, 23);
            this.rbAExec.Name = "rbAExec";
            this.rbAExec.Size = new System.Drawing.Size(79, 16);
            this.rbAExec.TabIndex = 6;
            this.rbAExec.Text = "Agent실행";
            this.rbAExec.UseVisualStyleBackColor = true;
            this.rbAExec.CheckedChanged += new System.EventHandler(this.rbA_CheckedChanged);
            // 
            // rbATransfer
            // 
            this.rbATransfer.AutoSize = true;
            this.rbATransfer.Checked = true;
            this.rbATransfer.Location = new System.Drawing.Point(171, 23);
            this.rbATransfer.Name = "rbATransfer";
            this.rbATransfer.Size = new System.Drawing.Size(47, 16);
            this.rbATransfer.TabIndex = 5;
            this.rbATransfer.TabStop = true;
            this.rbATransfer.Text = "전송";
            this.rbATransfer.UseVisualStyleBackColor = true;
            // 
            // btnAConfig
            // 
            this.btnAConfig.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAConfig.AutoSize = true;
            this.btnAConfig.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnAConfig.ContextMenuStrip = this.cmsConfig;
            this.btnAConfig.Location = new System.Drawing.Point(564, 24);
            this.btnAConfig.Name = "btnAConfig";
            this.btnAConfig.Size = new System.Drawing.Size(27, 22);
            this.btnAConfig.TabIndex = 4;
            this.btnAConfig.Text = "...";
            this.btnAConfig.UseVisualStyleBackColor = true;
            this.btnAConfig.Click += new System.EventHandler(this.btnAConfig_Click);
            // 
            // cmsConfig
            // 
            this.cmsConfig.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.cmsConfig.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmsBSaveConfig,
            this.toolStripMenuItem1,
            this.tbarbRunCurrent});
            this.cmsConfig.Name = "cmsConfig";
            this.cmsConfig.Size = new System.Drawing.Size(167, 54);
            // 
            // cmsBSaveConfig
            // 
            this.cmsBSaveConfig.Name = "cmsBSaveConfig";
            this.cmsBSaveConfig.Size = new System.Drawing.Size(166, 22);
            this.cmsBSaveConfig.Text = "현재 상태 저장";
            this.cmsBSaveConfig.Click += new System.EventHandler(this.cmsBSaveConfig_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(163, 6);
            // 
            // tbarbRunCurrent
            // 
            this.tbarbRunCurrent.Name = "tbarbRunCurrent";
            this.tbarbRunCurrent.Size = new System.Drawing.Size(166, 22);
            this.tbarbRunCurrent.Text = "현재 폴더로 가동";
            this.tbarbRunCurrent.Click += new System.EventHandler(this.tbarbRunCurrent_Click);
            // 
            // cbARun
            // 
            this.cbARun.Appearance = System.Windows.Forms.Appearance.Button;
            this.cbARun.Location = new System.Drawing.Point(6, 20);
            this.cbARun.Name = "cbARun";
            this.cbARun.Size = new System.Drawing.Size(75, 23);
            this.cbARun.TabIndex = 2;
            this.cbARun.Text = "실행";
            this.cbARun.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.cbARun.UseVisualStyleBackColor = true;
            this.cbARun.CheckedChanged += new System.EventHandler(this.cbARun_CheckedChanged);
            // 
            // gbC
            // 
            this.gbC.Controls.Add(this.pbCFile);
            this.gbC.Controls.Add(this.tbCClientKey);
            this.gbC.Controls.Add(this.label6);
            this.gbC.Controls.Add(this.tbCClientName);
            this.gbC.Controls.Add(this.tbCState);
            this.gbC.Controls.Add(this.label5);
            this.gbC.Controls.Add(this.label4);
            this.gbC.Controls.Add(this.tbCServerPort);
            this.gbC.Controls.Add(this.label3);
            this.gbC.Controls.Add(this.tbCServerIP);
            this.gbC.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbC.Location = new System.Drawing.Point(3, 265);
            this.gbC.Name = "gbC";
            this.gbC.Size = new System.Drawing.Size(596, 165);
            this.gbC.TabIndex = 2;
            this.gbC.TabStop = false;
            this.gbC.Text = "전송";
            this.gbC.Visible = false;
            // 
            // pbCFile
            // 
            this.pbCFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.pbCFile.Location = new System.Drawing.Point(87, 128);
            this.pbCFile.Name = "pbCFile";
            this.pbCFile.Size = new System.Drawing.Size(503, 23);
            this.pbCFile.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.pbCFile.TabIndex = 11;
            // 
            // tbCClientKey
            // 
            this.tbCClientKey.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tbCClientKey.BackColor = System.Drawing.SystemColors.Info;
            this.tbCClientKey.ForeColor = System.Drawing.SystemColors.InfoText;
            this.tbCClientKey.Location = new System.Drawing.Point(171, 74);
            this.tbCClientKey.Name = "tbCClientKey";
            this.tbCClientKey.ReadOnly = true;
            this.tbCClientKey.Size = new System.Drawing.Size(419, 21);
            this.tbCClientKey.TabIndex = 10;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(31, 77);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(50, 12);
            this.label6.TabIndex = 9;
            this.label6.Text = "PC 이름";
            // 
            // tbCClientName
            // 
            this.tbCClientName.BackColor = System.Drawing.SystemColors.Window;
            this.tbCClientName.ForeColor = System.Drawing.SystemColors.WindowText;
            this.tbCClientName.Location = new System.Drawing.Point(87, 74);
            this.tbCClientName.Name = "tbCClientName";
            this.tbCClientName.Size = new System.Drawing.Size(78, 21);
            this.tbCClientName.TabIndex = 8;
            // 
            // tbCState
            // 
            this.tbCState.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tbCState.BackColor = System.Drawing.SystemColors.Info;
            this.tbCState.ForeColor = System.Drawing.SystemColors.InfoText;
            this.tbCState.Location = new System.Drawing.Point(87, 101);
            this.tbCState.Name = "tbCState";
            this.tbCState.ReadOnly = true;
            this.tbCState.Size = new System.Drawing.Size(503, 21);
            this.tbCState.TabIndex = 7;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(30, 104);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(53, 12);
            this.label5.TabIndex = 6;
            this.label5.Text = "전송상태";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(26, 50);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(55, 12);
            this.label4.TabIndex = 5;
            this.label4.Text = "전송 Port";
            // 
            // tbCServerPort
            // 
            this.tbCServerPort.BackColor = System.Drawing.SystemColors.Window;
            this.tbCServerPort.ForeColor = System.Drawing.SystemColors.WindowText;
            this.tbCServerPort.Location = new System.Drawing.Point(87, 47);
            this.tbCServerPort.Name = "tbCServerPort";
            this.tbCServerPort.Size = new System.Drawing.Size(78, 21);
            this.tbCServerPort.TabIndex = 4;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(37, 23);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(44, 12);
            this.label3.TabIndex = 3;
            this.label3.Text = "전송 IP";
            // 
            // tbCServerIP
            // 
            this.tbCServerIP.BackColor = System.Drawing.SystemColors.Window;
            this.tbCServerIP.ForeColor = System.Drawing.SystemColors.WindowText;
            this.tbCServerIP.Location = new System.Drawing.Point(87, 20);
            this.tbCServerIP.Name = "tbCServerIP";
            this.tbCServerIP.Size = new System.Drawing.Size(182, 21);
            this.tbCServerIP.TabIndex = 2;
            // 
            // timBConfirm
            // 
            this.timBConfirm.Interval = 3000;
            this.timBConfirm.Tick += new System.EventHandler(this.timBConfirm_Tick);
            // 
            // fsw1
            // 
            this.fsw1.EnableRaisingEvents = true;
            this.fsw1.Filter = "*";
            this.fsw1.NotifyFilter = System.IO.NotifyFilters.FileName;
            this.fsw1.SynchronizingObject = this;
            this.fsw1.Changed += new System.IO.FileSystemEventHandler(this.fsw1_Changed);
            this.fsw1.Created += new System.IO.FileSystemEventHandler(this.fsw1_Created);
            this.fsw1.Renamed += new System.IO.RenamedEventHandler(this.fsw1_Renamed);
            // 
            // timStart
            // 
            this.timStart.Interval = 1000;
            this.timStart.Tick += new System.EventHandler(this.timStart_Tick);
            // 
            // ucFileWatcher
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbC);
            this.Controls.Add(this.gbB);
            this.Controls.Add(this.gbA);
            this.Name = "ucFileWatcher";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.Size = new System.Drawing.Size(602, 469);
            this.Load += new System.EventHandler(this.ucFileWatcher_Load);
            this.gbB.ResumeLayout(false);
            this.gbB.PerformLayout();
            this.gbA.ResumeLayout(false);
            this.gbA.PerformLayout();
            this.cmsConfig.ResumeLayout(false);
            this.gbC.ResumeLayout(false);
            this.gbC.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fsw1)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.GroupBox gbB;
        private System.Windows.Forms.TextBox tbBFolder;
        private System.Windows.Forms.Button btnBFolder;
        private System.Windows.Forms.GroupBox gbA;
        private System.Windows.Forms.GroupBox gbC;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbBState;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cboBConfirmTime;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tbCServerIP;
        private System.Windows.Forms.CheckBox cbARun;
        private System.Windows.Forms.TextBox tbCState;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tbCServerPort;
        private System.Windows.Forms.Timer timBConfirm;
        private System.IO.FileSystemWatcher fsw1;
        private System.Windows.Forms.Button btnAConfig;
        private System.Windows.Forms.ContextMenuStrip cmsConfig;
        private System.Windows.Forms.ToolStripMenuItem cmsBSaveConfig;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox tbCClientName;
        private System.Windows.Forms.TextBox tbCClientKey;
        private System.Windows.Forms.ProgressBar pbCFile;
        private System.Windows.Forms.RadioButton rbAExec;
        private System.Windows.Forms.RadioButton rbATransfer;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem tbarbRunCurrent;
        private System.Windows.Forms.Timer timStart;
    }
}
