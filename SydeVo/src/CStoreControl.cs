/*
 * A user control that starts and stops a listening server from the Run toggle, using the folder,
 * port and AE title fields, and shows connected clients in a tree. Saved settings fill the fields
 * at construction. A successful start saves the port and AE title and locks the fields until Stop.
 * Connect and disconnect events may come from other threads, so they are moved onto the UI thread
 * before the tree is changed, with each node keyed by client id so a disconnect can find it.
 * Disposal stops the server if Run is still checked.
 */
using DicomSharp;
using DORVEVIA.Cysania;
using SydeVo.Properties;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SydeVo
{
    public class CStoreControl : UserControl
    {
        private GroupBox groupBox1;
        private CheckBox cbRun;
        private GaugeControl gauge1;
        private GroupBox gbCondition;
        private TextBox tbAETitle;
        private TextBox tbDowoloadFolder;
        private Button btnDowoloadFolder;
        private Label label2;
        private Label label1;
        private NumericUpDown nudPort;
        private GroupBox groupBox2;
        private TreeView tvwClient;

        private IContainer components = null;

        /// <summary>
        /// Owned by this control for its whole life; its two events are hooked once in
        /// InitializeMember.
        /// </summary>
        private CStoreServerClass CStoreServer { get; set; } = new CStoreServerClass();

        public CStoreControl()
        {
            InitializeComponent();

            // Must follow InitializeComponent, because it writes into controls that method
            // creates.
            InitializeMember();
        }

        private void InitializeMember()
        {
            // NumericUpDown throws if the saved port lies outside its 0–65535 range.
            nudPort.Value = Settings.Default.GatewayPort;
            tbAETitle.Text = Settings.Default.GatewayAETitle;

            // The folder box is read-only, so after this only the Select button changes it.
            tbDowoloadFolder.Text = Settings.Default.StudyFolder;

            CStoreServer.OnClientConnect += CStoreServer_OnClientConnect;
            CStoreServer.OnClientDisconnect += CStoreServer_OnClientDisconnect;
        }

        private void btnDowoloadFolder_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();

            // Cancelling the dialog leaves the current folder unchanged.
            if (dialog.ShowDialog(this) == DialogResult.OK) { tbDowoloadFolder.Text = dialog.SelectedPath; }

            dialog.Dispose(); dialog = null;
        }

        private void CStoreServer_OnClientConnect(string sClientId, string sDownloadFolder) { AddClient(sClientId, sDownloadFolder); }
        private void CStoreServer_OnClientDisconnect(string sClientId, string sDownloadFolder) { DeleteClient(sClientId, sDownloadFolder); }

        private delegate void AddClientCallback(string sClientId, string sDownloadFolder);
        private void AddClient(string sClientId, string sDownloadFolder)
        {
            // When called from a server thread, Invoke runs this same method synchronously on the
            // UI thread, where InvokeRequired is false and the else branch does the work.
            if (tvwClient.InvokeRequired)
            {
                AddClientCallback callback = new AddClientCallback(AddClient);

                Invoke(callback, new object[] { sClientId, sDownloadFolder });
            }
            else
            {
                // The id must contain an underscore, or asIdParts[1] throws; the text after the
                // first underscore is shown, so "abc_12" appears as "Client[12]".
                string[] asIdParts = sClientId.Split('_');

                // The node key is the full id, which is what RemoveByKey matches on disconnect.
                TreeNode oNode = tvwClient.Nodes.Add(sClientId, string.Format("Client[{0}]", asIdParts[1]));

                oNode.Nodes.Add(string.Format("Folder:{0}", sDownloadFolder));

                oNode.ExpandAll();
            }
        }

        private delegate void DeleteClientCallback(string sClientId, string sDownloadFolder);
        private void DeleteClient(string sClientId, string sDownloadFolder)
        {
            if (tvwClient.InvokeRequired)
            {
                DeleteClientCallback callback = new DeleteClientCallback(DeleteClient);

                Invoke(callback, new object[] { sClientId, sDownloadFolder });
            }
            else
            {
                // If no node has this key, RemoveByKey leaves the tree unchanged.
                tvwClient.Nodes.RemoveByKey(sClientId);
            }
        }

        private void cbRun_CheckedChanged(object sender, EventArgs e)
        {
            CResult oResult = new CResult();

            if (cbRun.Checked == true)
            {
                // The AE title is not passed to Start; it is only saved below.
                oResult = CStoreServer.Start("127.0.0.1", (int)nudPort.Value, tbDowoloadFolder.Text);

                if (oResult.IsSucceed == true)
                {
                    Settings.Default.GatewayPort = (int)nudPort.Value;
                    Settings.Default.GatewayAETitle = tbAETitle.Text;

                    Settings.Default.Save();

                    gbCondition.Enabled = false;
                }
                else
                {
                    // Unchecking raises CheckedChanged again, so this handler re-enters through
                    // the else branch, calls Stop and re-enables the fields before the outer call
                    // shows its own failure.
                    cbRun.Checked = false; // nothing listens, so Run must not stay on
                }
            }
            else
            {
                oResult = CStoreServer.Stop();

                gbCondition.Enabled = true;
            }

            // Reports a failure from either Start or Stop; a successful result is disposed without
            // being shown.
            if (oResult.IsFailed == true) { oResult.Show(); }

            oResult.Dispose(); oResult = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing && cbRun.Checked) { CStoreServer.Stop(); } // a closed tab would keep the port
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.groupBox1 = new GroupBox();
            this.gauge1 = new GaugeControl();
            this.cbRun = new CheckBox();
            this.gbCondition = new GroupBox();
            this.nudPort = new NumericUpDown();
            this.label2 = new Label();
            this.label1 = new Label();
            this.tbAETitle = new TextBox();
            this.tbDowoloadFolder = new TextBox();
            this.btnDowoloadFolder = new Button();
            this.groupBox2 = new GroupBox();
            this.tvwClient = new TreeView();
            this.groupBox1.SuspendLayout();
            this.gbCondition.SuspendLayout();
            ((ISupportInitialize)(this.nudPort)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.gauge1);
            this.groupBox1.Controls.Add(this.cbRun);
            this.groupBox1.Dock = DockStyle.Top;
            this.groupBox1.Location = new Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(691, 54);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // gauge1
            // 
            this.gauge1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.gauge1.BorderStyle = BorderStyle.FixedSingle;
            this.gauge1.Location = new Point(75, 20);
            this.gauge1.Name = "gauge1";
            this.gauge1.Size = new Size(610, 24);
            this.gauge1.TabIndex = 1;
            // 
            // cbRun
            // 
            this.cbRun.Appearance = Appearance.Button;
            this.cbRun.Location = new Point(6, 20);
            this.cbRun.Name = "cbRun";
            this.cbRun.Size = new Size(63, 24);
            this.cbRun.TabIndex = 0;
            this.cbRun.Text = "Run";
            this.cbRun.TextAlign = ContentAlignment.MiddleCenter;
            this.cbRun.UseVisualStyleBackColor = true;
            this.cbRun.CheckedChanged += new EventHandler(this.cbRun_CheckedChanged);
            // 
            // gbCondition
            // 
            this.gbCondition.Controls.Add(this.nudPort);
            this.gbCondition.Controls.Add(this.label2);
            this.gbCondition.Controls.Add(this.label1);
            this.gbCondition.Controls.Add(this.tbAETitle);
            this.gbCondition.Controls.Add(this.tbDowoloadFolder);
            this.gbCondition.Controls.Add(this.btnDowoloadFolder);
            this.gbCondition.Dock = DockStyle.Top;
            this.gbCondition.Location = new Point(0, 54);
            this.gbCondition.Name = "gbCondition";
            this.gbCondition.Size = new Size(691, 81);
            this.gbCondition.TabIndex = 1;
            this.gbCondition.TabStop = false;
            // 
            // nudPort
            // 
            this.nudPort.Location = new Point(274, 48);
            this.nudPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.nudPort.Name = "nudPort";
            this.nudPort.Size = new Size(100, 21);
            this.nudPort.TabIndex = 8;
            this.nudPort.ThousandsSeparator = true;
            this.nudPort.Value = new decimal(new int[] { 1000, 0, 0, 0 });
            // 
            // label2
            // 
            this.label2.BorderStyle = BorderStyle.FixedSingle;
            this.label2.Location = new Point(205, 48);
            this.label2.Name = "label2";
            this.label2.Size = new Size(63, 21);
            this.label2.TabIndex = 7;
            this.label2.Text = "Port";
            this.label2.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // label1
            // 
            this.label1.BorderStyle = BorderStyle.FixedSingle;
            this.label1.Location = new Point(6, 48);
            this.label1.Name = "label1";
            this.label1.Size = new Size(63, 21);
            this.label1.TabIndex = 6;
            this.label1.Text = "AETITLE";
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // tbAETitle
            // 
            this.tbAETitle.CharacterCasing = CharacterCasing.Upper;
            this.tbAETitle.Location = new Point(75, 48);
            this.tbAETitle.Name = "tbAETitle";
            this.tbAETitle.Size = new Size(100, 21);
            this.tbAETitle.TabIndex = 3;
            // 
            // tbDowoloadFolder
            // 
            this.tbDowoloadFolder.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.tbDowoloadFolder.BackColor = SystemColors.Window;
            this.tbDowoloadFolder.ForeColor = SystemColors.WindowText;
            this.tbDowoloadFolder.Location = new Point(75, 21);
            this.tbDowoloadFolder.Name = "tbDowoloadFolder";
            this.tbDowoloadFolder.ReadOnly = true;
            this.tbDowoloadFolder.Size = new Size(610, 21);
            this.tbDowoloadFolder.TabIndex = 1;
            // 
            // btnDowoloadFolder
            // 
            this.btnDowoloadFolder.Location = new Point(6, 20);
            this.btnDowoloadFolder.Name = "btnDowoloadFolder";
            this.btnDowoloadFolder.Size = new Size(63, 23);
            this.btnDowoloadFolder.TabIndex = 0;
            this.btnDowoloadFolder.Text = "Select";
            this.btnDowoloadFolder.UseVisualStyleBackColor = true;
            this.btnDowoloadFolder.Click += new EventHandler(this.btnDowoloadFolder_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.tvwClient);
            this.groupBox2.Dock = DockStyle.Fill;
            this.groupBox2.Location = new Point(0, 135);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(691, 308);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Connection";
            // 
            // tvwClient
            // 
            this.tvwClient.BorderStyle = BorderStyle.None;
            this.tvwClient.Dock = DockStyle.Fill;
            this.tvwClient.Location = new Point(3, 17);
            this.tvwClient.Name = "tvwClient";
            this.tvwClient.Size = new Size(685, 288);
            this.tvwClient.TabIndex = 0;
            // 
            // CStoreControl
            // 
            this.AutoScaleDimensions = new SizeF(7F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.gbCondition);
            this.Controls.Add(this.groupBox1);
            this.Name = "CStoreControl";
            this.Size = new Size(691, 443);
            this.groupBox1.ResumeLayout(false);
            this.gbCondition.ResumeLayout(false);
            this.gbCondition.PerformLayout();
            ((ISupportInitialize)(this.nudPort)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
