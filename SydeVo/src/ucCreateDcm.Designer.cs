namespace SydeVo
{
    partial class ucCreateDcm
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucCreateDcm));
            this.btnRequest = new System.Windows.Forms.Button();
            this.btnFileOpen = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnClear = new System.Windows.Forms.Button();
            this.gbInfo = new System.Windows.Forms.GroupBox();
            this.rdPatientSexWoman = new System.Windows.Forms.RadioButton();
            this.rdPatientSexMan = new System.Windows.Forms.RadioButton();
            this.tbPatientBirthDate = new System.Windows.Forms.MaskedTextBox();
            this.tbPatientName = new System.Windows.Forms.TextBox();
            this.tbPatientID = new System.Windows.Forms.TextBox();
            this.lPatientSex = new System.Windows.Forms.Label();
            this.lPatientBirthDay = new System.Windows.Forms.Label();
            this.lPatientName = new System.Windows.Forms.Label();
            this.lPatientID = new System.Windows.Forms.Label();
            this.gbOtherInfo = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cboStudyDesc = new System.Windows.Forms.ComboBox();
            this.tbStudyDate = new System.Windows.Forms.MaskedTextBox();
            this.lChiefComplaint = new System.Windows.Forms.Label();
            this.lStudyDate = new System.Windows.Forms.Label();
            this.tbChiefComplaint = new System.Windows.Forms.TextBox();
            this.pictureBoxStatus = new System.Windows.Forms.PictureBox();
            this.timerConfirmAgent = new System.Windows.Forms.Timer(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.pnlPatient = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.panel5 = new System.Windows.Forms.Panel();
            this.listFiles = new System.Windows.Forms.ListView();
            this.panel2 = new System.Windows.Forms.Panel();
            this.pn_right = new System.Windows.Forms.Panel();
            this.lv_attach = new System.Windows.Forms.ListView();
            this.pn_left = new System.Windows.Forms.Panel();
            this.gbInfo.SuspendLayout();
            this.gbOtherInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxStatus)).BeginInit();
            this.panel1.SuspendLayout();
            this.pnlPatient.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panel2.SuspendLayout();
            this.pn_right.SuspendLayout();
            this.pn_left.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnRequest
            // 
            this.btnRequest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRequest.Location = new System.Drawing.Point(568, 7);
            this.btnRequest.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.btnRequest.Name = "btnRequest";
            this.btnRequest.Size = new System.Drawing.Size(70, 24);
            this.btnRequest.TabIndex = 0;
            this.btnRequest.Text = "Request";
            this.btnRequest.UseVisualStyleBackColor = true;
            this.btnRequest.Click += new System.EventHandler(this.btnRequest_Click);
            // 
            // btnFileOpen
            // 
            this.btnFileOpen.Location = new System.Drawing.Point(6, 5);
            this.btnFileOpen.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.btnFileOpen.Name = "btnFileOpen";
            this.btnFileOpen.Size = new System.Drawing.Size(70, 24);
            this.btnFileOpen.TabIndex = 0;
            this.btnFileOpen.Text = "Open";
            this.btnFileOpen.UseVisualStyleBackColor = true;
            this.btnFileOpen.Click += new System.EventHandler(this.btnFileOpen_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDelete.Location = new System.Drawing.Point(492, 5);
            this.btnDelete.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(70, 24);
            this.btnDelete.TabIndex = 1;
            this.btnDelete.Text = "Delete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnClear
            // 
            this.btnClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClear.Location = new System.Drawing.Point(568, 5);
            this.btnClear.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(70, 24);
            this.btnClear.TabIndex = 2;
            this.btnClear.Text = "Clear";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // gbInfo
            // 
            this.gbInfo.Controls.Add(this.rdPatientSexWoman);
            this.gbInfo.Controls.Add(this.rdPatientSexMan);
            this.gbInfo.Controls.Add(this.tbPatientBirthDate);
            this.gbInfo.Controls.Add(this.tbPatientName);
            this.gbInfo.Controls.Add(this.tbPatientID);
            this.gbInfo.Controls.Add(this.lPatientSex);
            this.gbInfo.Controls.Add(this.lPatientBirthDay);
            this.gbInfo.Controls.Add(this.lPatientName);
            this.gbInfo.Controls.Add(this.lPatientID);
            this.gbInfo.Dock = System.Windows.Forms.DockStyle.Left;
            this.gbInfo.Location = new System.Drawing.Point(3, 3);
            this.gbInfo.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.gbInfo.Name = "gbInfo";
            this.gbInfo.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.gbInfo.Size = new System.Drawing.Size(215, 134);
            this.gbInfo.TabIndex = 0;
            this.gbInfo.TabStop = false;
            this.gbInfo.Text = "Patient Information";
            // 
            // rdPatientSexWoman
            // 
            this.rdPatientSexWoman.AutoSize = true;
            this.rdPatientSexWoman.Location = new System.Drawing.Point(126, 105);
            this.rdPatientSexWoman.Name = "rdPatientSexWoman";
            this.rdPatientSexWoman.Size = new System.Drawing.Size(65, 16);
            this.rdPatientSexWoman.TabIndex = 4;
            this.rdPatientSexWoman.TabStop = true;
            this.rdPatientSexWoman.Text = "Woman";
            this.rdPatientSexWoman.UseVisualStyleBackColor = true;
            // 
            // rdPatientSexMan
            // 
            this.rdPatientSexMan.AutoSize = true;
            this.rdPatientSexMan.Location = new System.Drawing.Point(72, 105);
            this.rdPatientSexMan.Name = "rdPatientSexMan";
            this.rdPatientSexMan.Size = new System.Drawing.Size(48, 16);
            this.rdPatientSexMan.TabIndex = 3;
            this.rdPatientSexMan.TabStop = true;
            this.rdPatientSexMan.Text = "Man";
            this.rdPatientSexMan.UseVisualStyleBackColor = true;
            // 
            // tbPatientBirthDate
            // 
            this.tbPatientBirthDate.Location = new System.Drawing.Point(72, 77);
            this.tbPatientBirthDate.Mask = "0000-00-00";
            this.tbPatientBirthDate.Name = "tbPatientBirthDate";
            this.tbPatientBirthDate.Size = new System.Drawing.Size(132, 21);
            this.tbPatientBirthDate.TabIndex = 2;
            this.tbPatientBirthDate.ValidatingType = typeof(System.DateTime);
            // 
            // tbPatientName
            // 
            this.tbPatientName.Location = new System.Drawing.Point(72, 50);
            this.tbPatientName.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tbPatientName.Name = "tbPatientName";
            this.tbPatientName.Size = new System.Drawing.Size(132, 21);
            this.tbPatientName.TabIndex = 1;
            // 
            // tbPatientID
            // 
            this.tbPatientID.Location = new System.Drawing.Point(72, 23);
            this.tbPatientID.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tbPatientID.Name = "tbPatientID";
            this.tbPatientID.Size = new System.Drawing.Size(132, 21);
            this.tbPatientID.TabIndex = 0;
            // 
            // lPatientSex
            // 
            this.lPatientSex.AutoSize = true;
            this.lPatientSex.Location = new System.Drawing.Point(5, 107);
            this.lPatientSex.Name = "lPatientSex";
            this.lPatientSex.Size = new System.Drawing.Size(27, 12);
            this.lPatientSex.TabIndex = 0;
            this.lPatientSex.Text = "Sex";
            // 
            // lPatientBirthDay
            // 
            this.lPatientBirthDay.AutoSize = true;
            this.lPatientBirthDay.Location = new System.Drawing.Point(5, 80);
            this.lPatientBirthDay.Name = "lPatientBirthDay";
            this.lPatientBirthDay.Size = new System.Drawing.Size(51, 12);
            this.lPatientBirthDay.TabIndex = 0;
            this.lPatientBirthDay.Text = "Birthday";
            // 
            // lPatientName
            // 
            this.lPatientName.AutoSize = true;
            this.lPatientName.Location = new System.Drawing.Point(5, 53);
            this.lPatientName.Name = "lPatientName";
            this.lPatientName.Size = new System.Drawing.Size(39, 12);
            this.lPatientName.TabIndex = 0;
            this.lPatientName.Text = "Name";
            // 
            // lPatientID
            // 
            this.lPatientID.AutoSize = true;
            this.lPatientID.Location = new System.Drawing.Point(5, 26);
            this.lPatientID.Name = "lPatientID";
            this.lPatientID.Size = new System.Drawing.Size(16, 12);
            this.lPatientID.TabIndex = 0;
            this.lPatientID.Text = "ID";
            // 
            // gbOtherInfo
            // 
            this.gbOtherInfo.Controls.Add(this.label1);
            this.gbOtherInfo.Controls.Add(this.cboStudyDesc);
            this.gbOtherInfo.Controls.Add(this.tbStudyDate);
            this.gbOtherInfo.Controls.Add(this.lChiefComplaint);
            this.gbOtherInfo.Controls.Add(this.lStudyDate);
            this.gbOtherInfo.Controls.Add(this.tbChiefComplaint);
            this.gbOtherInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbOtherInfo.Location = new System.Drawing.Point(222, 3);
            this.gbOtherInfo.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.gbOtherInfo.Name = "gbOtherInfo";
            this.gbOtherInfo.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.gbOtherInfo.Size = new System.Drawing.Size(419, 134);
            this.gbOtherInfo.TabIndex = 7;
            this.gbOtherInfo.TabStop = false;
            this.gbOtherInfo.Text = "Other Information";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(210, 26);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(70, 12);
            this.label1.TabIndex = 13;
            this.label1.Text = "Study Desc";
            // 
            // cboStudyDesc
            // 
            this.cboStudyDesc.FormattingEnabled = true;
            this.cboStudyDesc.Items.AddRange(new object[] {
            "CT",
            "INTRAORAL",
            "PANORAMA",
            "기타"});
            this.cboStudyDesc.Location = new System.Drawing.Point(282, 23);
            this.cboStudyDesc.Name = "cboStudyDesc";
            this.cboStudyDesc.Size = new System.Drawing.Size(130, 20);
            this.cboStudyDesc.TabIndex = 1;
            // 
            // tbStudyDate
            // 
            this.tbStudyDate.Location = new System.Drawing.Point(77, 23);
            this.tbStudyDate.Mask = "0000-00-00 00:00";
            this.tbStudyDate.Name = "tbStudyDate";
            this.tbStudyDate.Size = new System.Drawing.Size(111, 21);
            this.tbStudyDate.TabIndex = 0;
            this.tbStudyDate.ValidatingType = typeof(System.DateTime);
            // 
            // lChiefComplaint
            // 
            this.lChiefComplaint.AutoSize = true;
            this.lChiefComplaint.Location = new System.Drawing.Point(5, 53);
            this.lChiefComplaint.Name = "lChiefComplaint";
            this.lChiefComplaint.Size = new System.Drawing.Size(113, 12);
            this.lChiefComplaint.TabIndex = 0;
            this.lChiefComplaint.Text = "Clinical Information";
            // 
            // lStudyDate
            // 
            this.lStudyDate.AutoSize = true;
            this.lStudyDate.Location = new System.Drawing.Point(5, 26);
            this.lStudyDate.Name = "lStudyDate";
            this.lStudyDate.Size = new System.Drawing.Size(66, 12);
            this.lStudyDate.TabIndex = 0;
            this.lStudyDate.Text = "Study Date";
            // 
            // tbChiefComplaint
            // 
            this.tbChiefComplaint.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tbChiefComplaint.Location = new System.Drawing.Point(5, 74);
            this.tbChiefComplaint.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tbChiefComplaint.Multiline = true;
            this.tbChiefComplaint.Name = "tbChiefComplaint";
            this.tbChiefComplaint.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbChiefComplaint.Size = new System.Drawing.Size(407, 52);
            this.tbChiefComplaint.TabIndex = 2;
            // 
            // pictureBoxStatus
            // 
            this.pictureBoxStatus.BackColor = System.Drawing.Color.Transparent;
            this.pictureBoxStatus.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxStatus.Image")));
            this.pictureBoxStatus.Location = new System.Drawing.Point(3, 2);
            this.pictureBoxStatus.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.pictureBoxStatus.Name = "pictureBoxStatus";
            this.pictureBoxStatus.Size = new System.Drawing.Size(36, 36);
            this.pictureBoxStatus.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBoxStatus.TabIndex = 8;
            this.pictureBoxStatus.TabStop = false;
            this.pictureBoxStatus.Visible = false;
            // 
            // timerConfirmAgent
            // 
            this.timerConfirmAgent.Interval = 1000;
            this.timerConfirmAgent.Tick += new System.EventHandler(this.timerConfirmAgent_Tick);
            // 
            // panel1
            // 
            this.panel1.AllowDrop = true;
            this.panel1.Controls.Add(this.btnFileOpen);
            this.panel1.Controls.Add(this.btnDelete);
            this.panel1.Controls.Add(this.btnClear);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(3);
            this.panel1.Size = new System.Drawing.Size(644, 33);
            this.panel1.TabIndex = 0;
            this.panel1.DragDrop += new System.Windows.Forms.DragEventHandler(this.listFiles_DragDrop);
            this.panel1.DragEnter += new System.Windows.Forms.DragEventHandler(this.listFiles_DragEnter);
            // 
            // pnlPatient
            // 
            this.pnlPatient.Controls.Add(this.gbOtherInfo);
            this.pnlPatient.Controls.Add(this.panel4);
            this.pnlPatient.Controls.Add(this.gbInfo);
            this.pnlPatient.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlPatient.Location = new System.Drawing.Point(0, 291);
            this.pnlPatient.Name = "pnlPatient";
            this.pnlPatient.Padding = new System.Windows.Forms.Padding(3);
            this.pnlPatient.Size = new System.Drawing.Size(644, 140);
            this.pnlPatient.TabIndex = 11;
            // 
            // panel4
            // 
            this.panel4.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel4.Location = new System.Drawing.Point(218, 3);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(4, 134);
            this.panel4.TabIndex = 8;
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.pictureBoxStatus);
            this.panel5.Controls.Add(this.btnRequest);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel5.Location = new System.Drawing.Point(0, 431);
            this.panel5.Name = "panel5";
            this.panel5.Padding = new System.Windows.Forms.Padding(3);
            this.panel5.Size = new System.Drawing.Size(644, 40);
            this.panel5.TabIndex = 12;
            // 
            // listFiles
            // 
            this.listFiles.AllowDrop = true;
            this.listFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listFiles.FullRowSelect = true;
            this.listFiles.GridLines = true;
            this.listFiles.Location = new System.Drawing.Point(3, 3);
            this.listFiles.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.listFiles.Name = "listFiles";
            this.listFiles.Size = new System.Drawing.Size(296, 242);
            this.listFiles.TabIndex = 0;
            this.listFiles.UseCompatibleStateImageBehavior = false;
            this.listFiles.View = System.Windows.Forms.View.List;
            this.listFiles.DragDrop += new System.Windows.Forms.DragEventHandler(this.listFiles_DragDrop);
            this.listFiles.DragEnter += new System.Windows.Forms.DragEventHandler(this.listFiles_DragEnter);
            this.listFiles.Enter += new System.EventHandler(this.listFiles_Enter);
            this.listFiles.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listFiles_KeyDown);
            this.listFiles.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listFiles_KeyUp);
            this.listFiles.Leave += new System.EventHandler(this.listFiles_Leave);
            // 
            // panel2
            // 
            this.panel2.AllowDrop = true;
            this.panel2.Controls.Add(this.pn_right);
            this.panel2.Controls.Add(this.pn_left);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 33);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new System.Windows.Forms.Padding(3);
            this.panel2.Size = new System.Drawing.Size(644, 258);
            this.panel2.TabIndex = 10;
            // 
            // pn_right
            // 
            this.pn_right.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pn_right.Controls.Add(this.lv_attach);
            this.pn_right.Location = new System.Drawing.Point(315, 3);
            this.pn_right.Name = "pn_right";
            this.pn_right.Padding = new System.Windows.Forms.Padding(3);
            this.pn_right.Size = new System.Drawing.Size(326, 251);
            this.pn_right.TabIndex = 2;
            // 
            // lv_attach
            // 
            this.lv_attach.AllowDrop = true;
            this.lv_attach.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lv_attach.FullRowSelect = true;
            this.lv_attach.GridLines = true;
            this.lv_attach.Location = new System.Drawing.Point(3, 3);
            this.lv_attach.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.lv_attach.Name = "lv_attach";
            this.lv_attach.Size = new System.Drawing.Size(316, 241);
            this.lv_attach.TabIndex = 1;
            this.lv_attach.UseCompatibleStateImageBehavior = false;
            this.lv_attach.View = System.Windows.Forms.View.List;
            this.lv_attach.DragDrop += new System.Windows.Forms.DragEventHandler(this.lv_attach_DragDrop);
            this.lv_attach.DragEnter += new System.Windows.Forms.DragEventHandler(this.lv_attach_DragEnter);
            this.lv_attach.Enter += new System.EventHandler(this.lv_attach_Enter);
            this.lv_attach.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lv_attach_KeyDown);
            this.lv_attach.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lv_attach_KeyUp);
            this.lv_attach.Leave += new System.EventHandler(this.lv_attach_Leave);
            // 
            // pn_left
            // 
            this.pn_left.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pn_left.Controls.Add(this.listFiles);
            this.pn_left.Dock = System.Windows.Forms.DockStyle.Left;
            this.pn_left.Location = new System.Drawing.Point(3, 3);
            this.pn_left.Name = "pn_left";
            this.pn_left.Padding = new System.Windows.Forms.Padding(3);
            this.pn_left.Size = new System.Drawing.Size(306, 252);
            this.pn_left.TabIndex = 1;
            // 
            // ucCreateDcm
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pnlPatient);
            this.Controls.Add(this.panel5);
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "ucCreateDcm";
            this.Size = new System.Drawing.Size(644, 471);
            this.Load += new System.EventHandler(this.ucCreateDcm_Load);
            this.Resize += new System.EventHandler(this.ucCreateDcm_Resize);
            this.gbInfo.ResumeLayout(false);
            this.gbInfo.PerformLayout();
            this.gbOtherInfo.ResumeLayout(false);
            this.gbOtherInfo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxStatus)).EndInit();
            this.panel1.ResumeLayout(false);
            this.pnlPatient.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.pn_right.ResumeLayout(false);
            this.pn_left.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnRequest;
        private System.Windows.Forms.Button btnFileOpen;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Button btnClear;
        private System.Windows.Forms.GroupBox gbInfo;
        private System.Windows.Forms.TextBox tbPatientName;
        private System.Windows.Forms.TextBox tbPatientID;
        private System.Windows.Forms.Label lPatientSex;
        private System.Windows.Forms.Label lPatientBirthDay;
        private System.Windows.Forms.Label lPatientName;
        private System.Windows.Forms.Label lPatientID;
        private System.Windows.Forms.GroupBox gbOtherInfo;
        private System.Windows.Forms.Label lChiefComplaint;
        private System.Windows.Forms.Label lStudyDate;
        private System.Windows.Forms.TextBox tbChiefComplaint;
        private System.Windows.Forms.PictureBox pictureBoxStatus;
        private System.Windows.Forms.Timer timerConfirmAgent;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel pnlPatient;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.RadioButton rdPatientSexWoman;
        private System.Windows.Forms.RadioButton rdPatientSexMan;
        private System.Windows.Forms.MaskedTextBox tbPatientBirthDate;
        private System.Windows.Forms.MaskedTextBox tbStudyDate;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cboStudyDesc;
        private System.Windows.Forms.ListView listFiles;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel pn_right;
        private System.Windows.Forms.ListView lv_attach;
        private System.Windows.Forms.Panel pn_left;
    }
}
