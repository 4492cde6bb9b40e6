using System;
using System.Windows.Forms;
using System.Collections.Specialized;

using Newtonsoft.Json.Linq;
using RemoteClass;
using SydeVo.Properties;
using System.Data;
using System.ComponentModel;
using System.Drawing;

namespace SydeVo
{
    /// <summary>
    /// Lists receivers loaded from the server and sends the current study to the selected one,
    /// posting the report text as an approved opinion.
    /// </summary>
    public class ucSelectScu : UserControl
    {
        private SplitContainer splitContainer1;
        private Button btn_send;
        private Button btn_refresh;
        private Label lbl_status;
        private TextBox tb_studyinfo;
        private SplitContainer splitContainer2;
        private SplitContainer splitContainer3;
        private DataGridView dgv_scu;
        private TextBox tb_report;
        private TextBox tb_result;
        private TextBox tb_rFacility;

        /// <summary>
        /// True while no request is pending; set false when a request starts and back to true when
        /// it completes.
        /// </summary>
        bool m_bComplete = true;
        /// <summary>
        /// Server ID from the MANAGER column of the selected row; empty until a row is chosen.
        /// </summary>
        string m_str_send = "";
        frmMain m_mainfrm = null;

        private IContainer components = null;

        public ucSelectScu()
        {
            InitializeComponent();
        }

        #region 속성

        public string StudyInfo
        {
            get
            {
                return tb_studyinfo.Text;
            }

            set
            {
                tb_studyinfo.Text = value;
            }
        }

        public Object IsStudySend
        {
            get
            {
                return btn_send.Tag;
            }
            set
            {
                btn_send.Tag = value;
            }
        }

        public bool Completed
        {
            get
            {
                return m_bComplete;
            }
        }
        #endregion 속성

        private void btn_send_Click(object sender, EventArgs e)
        {
            // Nothing happens while no study is shown.
            if (tb_studyinfo.Text.CompareTo("").Equals(0)) return;

            // Any value set through IsStudySend is replaced here by the selected server ID.
            btn_send.Tag = m_str_send;
            string str_id = btn_send.Tag.ToString();        // 서버 ID

            // The worker starts only after a successful login; the result is shown in either case.
            CResult cResult = m_mainfrm.SetLogin(str_id, Properties.Settings.Default.SelectScu_PWD, true, true);
            if (cResult.IsSucceed)
            {
                m_bComplete = false;
                btn_send.Enabled = false;

                lbl_status.Text = "Requesting study";

                var bgw_request = new BackgroundWorker();
                bgw_request.DoWork += Bgw_request_DoWork;
                bgw_request.RunWorkerCompleted += Bgw_request_RunWorkerCompleted;
                bgw_request.RunWorkerAsync();
            }
            JobAssist.ShowResult(cResult);
        }

        /// <summary>
        /// Uses the first SendReturns entry: "X" means the DICOM parse failed; any other value is
        /// used as the request ID, and the opinion is posted under the "id" the server returns for
        /// it.
        /// </summary>
        private void Bgw_request_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var result = new CResult();

            if (!JobAssist.SendReturns.Count.Equals(0))
            {
                string str_returns = JobAssist.SendReturns[0];

                if (!str_returns.CompareTo("X").Equals(0))
                {
                    var values = new System.Collections.Specialized.NameValueCollection();
                    values.Add("token", JobAssist.ServerToken2);
                    values.Add("reqid", str_returns);
                    result = JobAssist.GetServerValue("URL_REQUEST", values);
                    if (result.IsSucceed)
                    {
                        JObject json_data = result.Data as JObject;
                        string reqId = json_data.GetValue("id").ToString();

                        JObject postobj = new JObject();
                        postobj.Add("caseId", reqId);
                        postobj.Add("finding", "");
                        postobj.Add("recommendation", "");
                        postobj.Add("conclusion", tb_report.Text);
                        postobj.Add("memo", "");
                        postobj.Add("comment", "");

                        JObject post = new JObject();
                        post.Add("token", JobAssist.ServerToken2);
                        post.Add("isApproved", "true");
                        post.Add("opinion", postobj);

                        string url = Resources.ResourceManager.GetString("URL_OPINION");
                        string str_return = "";

                        result = JobAssist.GetValueFromServer(post, ref str_return, url, "post");
                    }
                }
                else
                    result.AddError("SelectScu", "Error occurred by parsing DICOM files");
            }
            else
                result.AddError("SelectScu", "interrupt by abnormal quitting.");

            // Resets state on every outcome and drops the consumed entry, so the next request
            // waits for a new one.
            tb_studyinfo.Text = "";
            lbl_status.Text = "Waiting";
            m_bComplete = true;

            JobAssist.SendID.Clear();
            // Guarded because the list is empty on the interrupted path.
            if (JobAssist.SendReturns.Count > 0) JobAssist.SendReturns.RemoveAt(0);
            JobAssist.ShowResult(result);
        }

        private void Bgw_request_DoWork(object sender, DoWorkEventArgs e)
        {
            // Returns only once some other code adds to SendReturns; the loop has no other exit.
            while (JobAssist.SendReturns.Count.Equals(0)) { }
        }

        /// <summary>
        /// Loads the receiver list; NAME is shown, and MANAGER holds the server ID that is later
        /// sent as the login ID.
        /// </summary>
        private void init()
        {
            var values = new System.Collections.Specialized.NameValueCollection();
            values.Add("token", JobAssist.ServerToken);

            var result = JobAssist.GetServerValue("URL_SELECT_SCU", values);
            if (result.IsSucceed)
            {
                JArray json_users = result.Data as JArray;

                DataTable dt = new DataTable();
                dt.Columns.Add("NAME");
                dt.Columns.Add("MANAGER");  // 수신된 서버의 ID 값을 넣어준다.

                // Each item must carry both "name" and "id".
                foreach (JObject item in json_users)
                {
                    dt.Rows.Add(new object[] { item["name"].ToString(), item["id"].ToString() });
                }

                dgv_scu.DataSource = dt;

            }
            JobAssist.ShowResult(result);
        }

        
        private void dgv_scu_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // The column exists only after binding, so it is hidden again after each load.
            dgv_scu.Columns["MANAGER"].Visible = false;
        }
        private void btn_refresh_Click(object sender, EventArgs e)
        {
            init();
        }

        /// <summary>
        /// Keeps the header aligned with the grid, for example with the grid's right edge at 194
        /// and a 77-wide button, Left = 117 and the study box width = 117 - 5 - 6 = 106.
        /// </summary>
        private void ucSelectScu_Resize(object sender, EventArgs e)
        {
            btn_refresh.Left = dgv_scu.Right - btn_refresh.Width;
            lbl_status.Left = this.splitContainer3.SplitterDistance + this.splitContainer3.SplitterWidth;
            tb_studyinfo.Width = btn_refresh.Left - 5 - tb_studyinfo.Left;
            tb_rFacility.Width = dgv_scu.Width;

            tb_result.Left = this.splitContainer3.SplitterDistance + this.splitContainer3.SplitterWidth;
            tb_result.Width = tb_report.Width;
        }

        private void dgv_scu_CurrentCellChanged(object sender, EventArgs e)
        {
            if (dgv_scu.CurrentCell != null)
            {
                // The selected row's server ID; sending also needs a study to be shown.
                m_str_send = dgv_scu.CurrentCell.OwningRow.Cells["MANAGER"].Value.ToString();
                if (!tb_studyinfo.Text.CompareTo("").Equals(0))
                    btn_send.Enabled = true;
            }
        }

        private void tb_studyinfo_TextChanged(object sender, EventArgs e)
        {
            // Enables sending only when both a study and a receiver are present.
            if (!tb_studyinfo.Text.CompareTo("").Equals(0) && !m_str_send.CompareTo("").Equals(0))
            {
                btn_send.Enabled = true;
            }
        }

        /// <summary>
        /// Walks up to the nearest ancestor named "frmMain"; m_mainfrm is null if the topmost
        /// control is not a frmMain.
        /// </summary>
        private void ucSelectScu_Load(object sender, EventArgs e)
        {
            Control parent = this;
            while (parent.Parent != null)
            {
                parent = parent.Parent;
                if (parent.Name.CompareTo("frmMain").Equals(0))
                {
                    break;
                }
            }

            m_mainfrm = parent as frmMain;
        }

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
            this.splitContainer1 = new SplitContainer();
            this.tb_studyinfo = new TextBox();
            this.lbl_status = new Label();
            this.btn_refresh = new Button();
            this.btn_send = new Button();
            this.splitContainer2 = new SplitContainer();
            this.splitContainer3 = new SplitContainer();
            this.dgv_scu = new DataGridView();
            this.tb_report = new TextBox();
            this.tb_rFacility = new TextBox();
            this.tb_result = new TextBox();
            ((ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            ((ISupportInitialize)(this.splitContainer3)).BeginInit();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            ((ISupportInitialize)(this.dgv_scu)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.FixedPanel = FixedPanel.Panel1;
            this.splitContainer1.Location = new Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.tb_studyinfo);
            this.splitContainer1.Panel1.Controls.Add(this.lbl_status);
            this.splitContainer1.Panel1.Controls.Add(this.btn_refresh);
            this.splitContainer1.Panel1.Controls.Add(this.btn_send);
            this.splitContainer1.Panel1MinSize = 41;
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Size = new Size(583, 360);
            this.splitContainer1.SplitterDistance = 41;
            this.splitContainer1.TabIndex = 0;
            // 
            // tb_studyinfo
            // 
            this.tb_studyinfo.Font = new Font("굴림", 14F);
            this.tb_studyinfo.Location = new Point(6, 8);
            this.tb_studyinfo.Name = "tb_studyinfo";
            this.tb_studyinfo.ReadOnly = true;
            this.tb_studyinfo.Size = new Size(108, 29);
            this.tb_studyinfo.TabIndex = 4;
            this.tb_studyinfo.TextChanged += new EventHandler(this.tb_studyinfo_TextChanged);
            // 
            // lbl_status
            // 
            this.lbl_status.AutoSize = true;
            this.lbl_status.Location = new Point(210, 17);
            this.lbl_status.Name = "lbl_status";
            this.lbl_status.Size = new Size(45, 12);
            this.lbl_status.TabIndex = 3;
            this.lbl_status.Text = "Waiting";
            // 
            // btn_refresh
            // 
            this.btn_refresh.Location = new Point(117, 8);
            this.btn_refresh.Name = "btn_refresh";
            this.btn_refresh.Size = new Size(77, 30);
            this.btn_refresh.TabIndex = 1;
            this.btn_refresh.Text = "Load";
            this.btn_refresh.UseVisualStyleBackColor = true;
            this.btn_refresh.Click += new EventHandler(this.btn_refresh_Click);
            // 
            // btn_send
            // 
            this.btn_send.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btn_send.Enabled = false;
            this.btn_send.Location = new Point(465, 8);
            this.btn_send.Name = "btn_send";
            this.btn_send.Size = new Size(104, 30);
            this.btn_send.TabIndex = 0;
            this.btn_send.Text = "Send Request";
            this.btn_send.UseVisualStyleBackColor = true;
            this.btn_send.Click += new EventHandler(this.btn_send_Click);
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = DockStyle.Fill;
            this.splitContainer2.Location = new Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = Orientation.Horizontal;
            this.splitContainer2.Panel1.Controls.Add(this.tb_result);
            this.splitContainer2.Panel1.Controls.Add(this.tb_rFacility);
            this.splitContainer2.Panel2.Controls.Add(this.splitContainer3);
            this.splitContainer2.Size = new Size(583, 315);
            this.splitContainer2.SplitterDistance = 28;
            this.splitContainer2.TabIndex = 0;
            // 
            // splitContainer3
            // 
            this.splitContainer3.Dock = DockStyle.Fill;
            this.splitContainer3.FixedPanel = FixedPanel.Panel2;
            this.splitContainer3.Location = new Point(0, 0);
            this.splitContainer3.Name = "splitContainer3";
            this.splitContainer3.Panel1.Controls.Add(this.dgv_scu);
            this.splitContainer3.Panel1MinSize = 194;
            this.splitContainer3.Panel2.Controls.Add(this.tb_report);
            this.splitContainer3.Panel2MinSize = 385;
            this.splitContainer3.Size = new Size(583, 283);
            this.splitContainer3.SplitterDistance = 194;
            this.splitContainer3.TabIndex = 2;
            // 
            // dgv_scu
            // 
            this.dgv_scu.AllowUserToAddRows = false;
            this.dgv_scu.AllowUserToDeleteRows = false;
            this.dgv_scu.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dgv_scu.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_scu.Dock = DockStyle.Fill;
            this.dgv_scu.Location = new Point(0, 0);
            this.dgv_scu.Name = "dgv_scu";
            this.dgv_scu.ReadOnly = true;
            this.dgv_scu.RowTemplate.Height = 23;
            this.dgv_scu.Size = new Size(194, 283);
            this.dgv_scu.TabIndex = 0;
            this.dgv_scu.CurrentCellChanged += new EventHandler(this.dgv_scu_CurrentCellChanged);
            this.dgv_scu.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(this.dgv_scu_DataBindingComplete);
            // 
            // tb_report
            // 
            this.tb_report.Dock = DockStyle.Fill;
            this.tb_report.Location = new Point(0, 0);
            this.tb_report.Multiline = true;
            this.tb_report.Name = "tb_report";
            this.tb_report.ScrollBars = ScrollBars.Vertical;
            this.tb_report.Size = new Size(385, 283);
            this.tb_report.TabIndex = 0;
            // 
            // tb_rFacility
            // 
            this.tb_rFacility.Location = new Point(0, 3);
            this.tb_rFacility.Name = "tb_rFacility";
            this.tb_rFacility.ReadOnly = true;
            this.tb_rFacility.Size = new Size(194, 21);
            this.tb_rFacility.TabIndex = 0;
            this.tb_rFacility.Text = "Facility";
            this.tb_rFacility.TextAlign = HorizontalAlignment.Center;
            // 
            // tb_result
            // 
            this.tb_result.Location = new Point(198, 3);
            this.tb_result.Name = "tb_result";
            this.tb_result.ReadOnly = true;
            this.tb_result.Size = new Size(382, 21);
            this.tb_result.TabIndex = 1;
            this.tb_result.Text = "Opinion";
            this.tb_result.TextAlign = HorizontalAlignment.Center;
            // 
            // ucSelectScu
            // 
            this.AutoScaleDimensions = new SizeF(7F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "ucSelectScu";
            this.Size = new Size(583, 360);
            this.Load += new EventHandler(this.ucSelectScu_Load);
            this.Resize += new EventHandler(this.ucSelectScu_Resize);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel1.PerformLayout();
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel2.ResumeLayout(false);
            this.splitContainer3.Panel2.PerformLayout();
            ((ISupportInitialize)(this.splitContainer3)).EndInit();
            this.splitContainer3.ResumeLayout(false);
            ((ISupportInitialize)(this.dgv_scu)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
