using System;
using System.Windows.Forms;

namespace SydeVo
{
    public partial class ucInterwork : UserControl
    {
        #region 네트워크드라이브연결_선언과초기화
        /// <summary>
        /// Keep field order and types as they are: the layout follows the Win32 NETRESOURCE
        /// structure, so reordering would break marshalling to native network-drive calls.
        /// </summary>
        public struct NetResource
        {
            public uint Scope;
            public uint Type;
            public uint DisplayType;
            public uint Usage;
            public string LocalName;
            public string RemoteName;
            public string Comment;
            public string Provider;
        };
        #endregion
        #region EventHandler_선언
        /// <summary>
        /// bRun carries the new running state to subscribers.
        /// </summary>
        public delegate void OnRunEventHandler(bool bRun);
        #endregion

        #region 디자이너에 구성 생성
        /// <summary> 
        /// 디자이너 생성자 지원에 필요한 코드입니다.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timLoop = new System.Windows.Forms.Timer(this.components);
            this.tbSendListMsg = new System.Windows.Forms.TextBox();
            this.tbReceiveListMsg = new System.Windows.Forms.TextBox();
            this.cmnuUnit = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmnubLoadSendList = new System.Windows.Forms.ToolStripMenuItem();
            this.cbTransmitSendList = new System.Windows.Forms.CheckBox();
            this.cbLoadSendList = new System.Windows.Forms.CheckBox();
            this.cbReturnUID = new System.Windows.Forms.CheckBox();
            this.cbCheckResult = new System.Windows.Forms.CheckBox();
            this.cbRun = new System.Windows.Forms.CheckBox();
            this.rtbRunTime = new System.Windows.Forms.RichTextBox();
            this.tbError = new System.Windows.Forms.TextBox();
            this.timStart = new System.Windows.Forms.Timer(this.components);
            this.btnCheckAgent = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.fsw_dicom = new System.IO.FileSystemWatcher();
            groupBox1 = new System.Windows.Forms.GroupBox();
            groupBox2 = new System.Windows.Forms.GroupBox();
            groupBox3 = new System.Windows.Forms.GroupBox();
            groupBox4 = new System.Windows.Forms.GroupBox();
            gbError = new System.Windows.Forms.GroupBox();
            groupBox1.SuspendLayout();
            this.cmnuUnit.SuspendLayout();
            groupBox2.SuspendLayout();
            groupBox3.SuspendLayout();
            groupBox4.SuspendLayout();
            gbError.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fsw_dicom)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(this.btnCheckAgent);
            groupBox1.Controls.Add(this.cbCheckResult);
            groupBox1.Controls.Add(this.cbReturnUID);
            groupBox1.Controls.Add(this.cbTransmitSendList);
            groupBox1.Controls.Add(this.cbLoadSendList);
            groupBox1.Controls.Add(this.cbRun);
            groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            groupBox1.Location = new System.Drawing.Point(0, 49);
            groupBox1.Name = "groupBox1";
            groupBox1.Padding = new System.Windows.Forms.Padding(5);
            groupBox1.Size = new System.Drawing.Size(583, 62);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            groupBox1.Text = "작동";
            // 
            // btnCheckAgent
            // 
            this.btnCheckAgent.Location = new System.Drawing.Point(460, 24);
            this.btnCheckAgent.Name = "btnCheckAgent";
            this.btnCheckAgent.Size = new System.Drawing.Size(90, 23);
            this.btnCheckAgent.TabIndex = 5;
            this.btnCheckAgent.Text = "Check agent";
            this.btnCheckAgent.UseVisualStyleBackColor = true;
            this.btnCheckAgent.Click += new System.EventHandler(this.btnCheckAgent_Click);
            // 
            // cbCheckResult
            // 
            this.cbCheckResult.AutoSize = true;
            this.cbCheckResult.Checked = true;
            this.cbCheckResult.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbCheckResult.Location = new System.Drawing.Point(358, 28);
            this.cbCheckResult.Name = "cbCheckResult";
            this.cbCheckResult.Size = new System.Drawing.Size(96, 16);
            this.cbCheckResult.TabIndex = 4;
            this.cbCheckResult.Text = "판독결과확인";
            this.cbCheckResult.UseVisualStyleBackColor = true;
            // 
            // cbReturnUID
            // 
            this.cbReturnUID.AutoSize = true;
            this.cbReturnUID.Checked = true;
            this.cbReturnUID.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbReturnUID.Location = new System.Drawing.Point(256, 28);
            this.cbReturnUID.Name = "cbReturnUID";
            this.cbReturnUID.Size = new System.Drawing.Size(96, 16);
            this.cbReturnUID.TabIndex = 3;
            this.cbReturnUID.Text = "전송완료처리";
            this.cbReturnUID.UseVisualStyleBackColor = true;
            // 
            // cbTransmitSendList
            // 
            this.cbTransmitSendList.AutoSize = true;
            this.cbTransmitSendList.Checked = true;
            this.cbTransmitSendList.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbTransmitSendList.Location = new System.Drawing.Point(178, 28);
            this.cbTransmitSendList.Name = "cbTransmitSendList";
            this.cbTransmitSendList.Size = new System.Drawing.Size(72, 16);
            this.cbTransmitSendList.TabIndex = 2;
            this.cbTransmitSendList.Text = "자료전송";
            this.cbTransmitSendList.UseVisualStyleBackColor = true;
            // 
            // cbLoadSendList
            // 
            this.cbLoadSendList.AutoSize = true;
            this.cbLoadSendList.Checked = true;
            this.cbLoadSendList.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbLoadSendList.Location = new System.Drawing.Point(76, 28);
            this.cbLoadSendList.Name = "cbLoadSendList";
            this.cbLoadSendList.Size = new System.Drawing.Size(96, 16);
            this.cbLoadSendList.TabIndex = 1;
            this.cbLoadSendList.Text = "보낼자료검색";
            this.cbLoadSendList.UseVisualStyleBackColor = true;
            // 
            // cbRun
            // 
            this.cbRun.Appearance = System.Windows.Forms.Appearance.Button;
            this.cbRun.ContextMenuStrip = this.cmnuUnit;
            this.cbRun.Location = new System.Drawing.Point(8, 22);
            this.cbRun.Name = "cbRun";
            this.cbRun.Size = new System.Drawing.Size(62, 27);
            this.cbRun.TabIndex = 0;
            this.cbRun.Text = "대기중";
            this.cbRun.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.cbRun.UseVisualStyleBackColor = true;
            this.cbRun.CheckedChanged += new System.EventHandler(this.cbRun_CheckedChanged);
            // 
            // cmnuUnit
            // 
            this.cmnuUnit.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.cmnuUnit.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmnubLoadSendList});
            this.cmnuUnit.Name = "cmnuUnit";
            this.cmnuUnit.Size = new System.Drawing.Size(147, 26);
            // 
            // cmnubLoadSendList
            // 
            this.cmnubLoadSendList.Name = "cmnubLoadSendList";
            this.cmnubLoadSendList.Size = new System.Drawing.Size(146, 22);
            this.cmnubLoadSendList.Tag = "LOAD_SENDLIST";
            this.cmnubLoadSendList.Text = "보낼정보조회";
            this.cmnubLoadSendList.Click += new System.EventHandler(this.ToolstripItem_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(383, 58);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(115, 23);
            this.button1.TabIndex = 5;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Visible = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(this.button1);
            groupBox2.Controls.Add(this.rtbRunTime);
            groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
            groupBox2.Location = new System.Drawing.Point(0, 111);
            groupBox2.Name = "groupBox2";
            groupBox2.Padding = new System.Windows.Forms.Padding(5);
            groupBox2.Size = new System.Drawing.Size(583, 122);
            groupBox2.TabIndex = 1;
            groupBox2.TabStop = false;
            groupBox2.Text = "연동";
            // 
            // rtbRunTime
            // 
            this.rtbRunTime.BackColor = System.Drawing.SystemColors.Info;
            this.rtbRunTime.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtbRunTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rtbRunTime.Location = new System.Drawing.Point(5, 19);
            this.rtbRunTime.Name = "rtbRunTime";
            this.rtbRunTime.ReadOnly = true;
            this.rtbRunTime.Size = new System.Drawing.Size(573, 98);
            this.rtbRunTime.TabIndex = 0;
            this.rtbRunTime.Text = "";
            // 
            // groupBox3
            // 
            groupBox3.Controls.Add(this.tbSendListMsg);
            groupBox3.Dock = System.Windows.Forms.DockStyle.Top;
            groupBox3.Location = new System.Drawing.Point(0, 233);
            groupBox3.Name = "groupBox3";
            groupBox3.Padding = new System.Windows.Forms.Padding(5);
            groupBox3.Size = new System.Drawing.Size(583, 52);
            groupBox3.TabIndex = 2;
            groupBox3.TabStop = false;
            groupBox3.Text = "보낼 자료";
            // 
            // tbSendListMsg
            // 
            this.tbSendListMsg.BackColor = System.Drawing.SystemColors.Info;
            this.tbSendListMsg.Dock = System.Windows.Forms.DockStyle.Top;
            this.tbSendListMsg.ForeColor = System.Drawing.SystemColors.InfoText;
            this.tbSendListMsg.Location = new System.Drawing.Point(5, 19);
            this.tbSendListMsg.Name = "tbSendListMsg";
            this.tbSendListMsg.ReadOnly = true;
            this.tbSendListMsg.Size = new System.Drawing.Size(573, 21);
            this.tbSendListMsg.TabIndex = 0;
            // 
            // groupBox4
            // 
            groupBox4.Controls.Add(this.tbReceiveListMsg);
            groupBox4.Dock = System.Windows.Forms.DockStyle.Top;
            groupBox4.Location = new System.Drawing.Point(0, 285);
            groupBox4.Name = "groupBox4";
            groupBox4.Padding = new System.Windows.Forms.Padding(5);
            groupBox4.Size = new System.Drawing.Size(583, 49);
            groupBox4.TabIndex = 3;
            groupBox4.TabStop = false;
            groupBox4.Text = "받은 결과";
            // 
            // tbReceiveListMsg
            // 
            this.tbReceiveListMsg.BackColor = System.Drawing.SystemColors.Info;
            this.tbReceiveListMsg.Dock = System.Windows.Forms.DockStyle.Top;
            this.tbReceiveListMsg.ForeColor = System.Drawing.SystemColors.InfoText;
            this.tbReceiveListMsg.Location = new System.Drawing.Point(5, 19);
            this.tbReceiveListMsg.Name = "tbReceiveListMsg";
            this.tbReceiveListMsg.ReadOnly = true;
            this.tbReceiveListMsg.Size = new System.Drawing.Size(573, 21);
            this.tbReceiveListMsg.TabIndex = 1;
            // 
            // timLoop
            // 
            this.timLoop.Interval = 1000;
            this.timLoop.Tick += new System.EventHandler(this.timLoop_Tick);
            // 
            // gbError
            // 
            gbError.Controls.Add(this.tbError);
            gbError.Dock = System.Windows.Forms.DockStyle.Top;
            gbError.ForeColor = System.Drawing.Color.Red;
            gbError.Location = new System.Drawing.Point(0, 0);
            gbError.Name = "gbError";
            gbError.Padding = new System.Windows.Forms.Padding(5);
            gbError.Size = new System.Drawing.Size(583, 49);
            gbError.TabIndex = 4;
            gbError.TabStop = false;
            gbError.Text = "오류";
            gbError.Visible = false;
            // 
            // tbError
            // 
            this.tbError.BackColor = System.Drawing.Color.Honeydew;
            this.tbError.Dock = System.Windows.Forms.DockStyle.Top;
            this.tbError.ForeColor = System.Drawing.Color.Red;
            this.tbError.Location = new System.Drawing.Point(5, 19);
            this.tbError.Name = "tbError";
            this.tbError.ReadOnly = true;
            this.tbError.Size = new System.Drawing.Size(573, 21);
            this.tbError.TabIndex = 1;
            // 
            // timStart
            // 
            this.timStart.Tick += new System.EventHandler(this.timStart_Tick);
            // 
            // fsw_dicom
            // 
            this.fsw_dicom.EnableRaisingEvents = true;
            this.fsw_dicom.Filter = "*.dcm";
            this.fsw_dicom.NotifyFilter = System.IO.NotifyFilters.FileName;
            this.fsw_dicom.SynchronizingObject = this;
            // 
            // ucInterwork
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(groupBox4);
            this.Controls.Add(groupBox3);
            this.Controls.Add(groupBox2);
            this.Controls.Add(groupBox1);
            this.Controls.Add(gbError);
            this.Name = "ucInterwork";
            this.Size = new System.Drawing.Size(583, 360);
            this.Load += new System.EventHandler(this.ucInterwork_Load);
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            this.cmnuUnit.ResumeLayout(false);
            groupBox2.ResumeLayout(false);
            groupBox3.ResumeLayout(false);
            groupBox3.PerformLayout();
            groupBox4.ResumeLayout(false);
            groupBox4.PerformLayout();
            gbError.ResumeLayout(false);
            gbError.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fsw_dicom)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
