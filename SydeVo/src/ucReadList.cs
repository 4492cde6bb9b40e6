/*
 * Searches the server for approved readings in a date range and shows them. btnSearch_Click calls
 * LoadReadList, which asks JobAssist.GetServerValue for URL_OPINION with the session token and
 * both bounds converted by JobAssist.GetUtcMilliseconds. LoadReadList turns the returned JSON
 * array into a DataTable and stores it in the CResult. The grid is then bound to that table, and
 * selecting a row writes that row's finding, conclusion and recommendation into the text box
 * below.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Newtonsoft.Json.Linq;
using RemoteClass;

namespace SydeVo
{
    /*=======================================================================*/
    /*  Read list tab: the readings the server holds for a date range        */
    /*-----------------------------------------------------------------------*/
    public class ucReadList : UserControl
    {
        private SplitContainer splitContainer1;
        private Panel pnlSearch;
        private DateTimePicker dttpFrom;
        private Label lblTo;
        private DateTimePicker dttpTo;
        private Button btnSearch;
        private Label lblCount;
        private DataGridView dgvReadList;
        private TextBox tbReport;

        private IContainer components = null;

        public ucReadList()
        {
            InitializeComponent();

            if (Properties.Settings.Default.Language.Equals(LANGUAGE.English))
            {
                btnSearch.Text = "Search";
            }

            // Both pickers start at today, so a first search covers the whole current day.
            dttpFrom.Value = DateTime.Today;
            dttpTo.Value = DateTime.Today;
        }

        /// <summary>
        /// The server's readings approved between the start of dtFrom and the end of dtTo
        /// (URL_OPINION, as the interwork loop reads them), one row per request with its last opinion.
        /// </summary>
        public CResult LoadReadList(DateTime dtFrom, DateTime dtTo)
        {
            NameValueCollection nvc = new NameValueCollection();
            nvc.Add("token", JobAssist.ServerToken);
            nvc.Add("starttime", JobAssist.GetUtcMilliseconds(dtFrom.Date));
            // This is the last millisecond of the end day: for a dtTo on day D at any hour, the
            // bound is D at 23:59:59.999, so the whole day is included.
            nvc.Add("endtime", JobAssist.GetUtcMilliseconds(dtTo.Date.AddDays(1).AddMilliseconds(-1)));

            CResult cr = JobAssist.GetServerValue("URL_OPINION", nvc);
            // On failure no table is built, and the result is returned as GetServerValue gave it.
            if (cr.IsSucceed)
            {
                DataTable dt = new DataTable();
                dt.Columns.Add("REQUESTID");
                dt.Columns.Add("APPROVETIME");
                dt.Columns.Add("APPROVER");
                dt.Columns.Add("APPROVERLICENSENO");
                dt.Columns.Add("FINDING");
                dt.Columns.Add("CONCLUSION");
                dt.Columns.Add("RECOMMENDATION");

                // A response whose data is not a JSON array still produces an empty table with the
                // seven columns.
                JArray ja = cr.Data as JArray;
                if (ja != null)
                {
                    try
                    {
                        foreach (JObject jo in ja)
                        {
                            JArray jaOpinion = jo["opinionList"] as JArray;
                            // Requests without any opinion are left out. For the rest, only the
                            // final opinion supplies the approver and the report texts, while the
                            // license number comes from the request itself.
                            if (jaOpinion == null || jaOpinion.Count == 0) continue;

                            JObject joLast = jaOpinion[jaOpinion.Count - 1] as JObject; // 최종 판독
                            // approveTime must parse as a long count of milliseconds. A missing or
                            // non-numeric value throws here.
                            DateTime dtApprove = JobAssist.ConvertMilliseconds(long.Parse(jo.GetValue("approveTime").ToString()));

                            dt.Rows.Add(new object[] {
                                jo.GetValue("requestId").ToString(),
                                dtApprove.ToString("yyyy-MM-dd HH:mm:ss"),
                                joLast.GetValue("approver").ToString(),
                                jo.GetValue("approverLicenseNo").ToString(),
                                joLast.GetValue("finding").ToString(),
                                joLast.GetValue("conclusion").ToString(),
                                joLast.GetValue("recommendation").ToString() });
                        }
                    }
                    catch (Exception ex)
                    {
                        // The try surrounds the whole loop, so the first bad entry stops the
                        // conversion. Rows added before it are kept, and the result carries both
                        // this error and the partial table.
                        cr.AddError("판독리스트 변환 오류", ex.Message);
                    }
                }
                dt.AcceptChanges();

                // The table replaces the server data in the result, and btnSearch_Click reads it
                // from there.
                cr.SetData(CResult.enDataStyle.DataTable, dt);
            }

            return cr;
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            CResult cr = LoadReadList(dttpFrom.Value, dttpTo.Value);

            DataTable dt = cr.Data as DataTable;
            tbReport.Text = "";
            dgvReadList.DataSource = dt;
            // With no table, the count label is blanked instead of showing zero.
            lblCount.Text = dt == null ? "" : string.Format("Count : {0}", dt.Rows.Count);

            JobAssist.ShowResult(cr);
        }

        private void dgvReadList_CurrentCellChanged(object sender, EventArgs e)
        {
            if (dgvReadList.CurrentRow != null)
            {
                DataRowView row = dgvReadList.CurrentRow.DataBoundItem as DataRowView;
                if (row != null)
                {
                    // Each section is a bracketed heading with its text on the following line, and
                    // the sections are separated by a blank line.
                    tbReport.Text = string.Format("[finding]\r\n{0}\r\n\r\n[conclusion]\r\n{1}\r\n\r\n[recommendation]\r\n{2}",
                        row["FINDING"], row["CONCLUSION"], row["RECOMMENDATION"]);
                }
            }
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
            this.pnlSearch = new Panel();
            this.dttpFrom = new DateTimePicker();
            this.lblTo = new Label();
            this.dttpTo = new DateTimePicker();
            this.btnSearch = new Button();
            this.lblCount = new Label();
            this.dgvReadList = new DataGridView();
            this.tbReport = new TextBox();
            ((ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.pnlSearch.SuspendLayout();
            ((ISupportInitialize)(this.dgvReadList)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlSearch
            // 
            this.pnlSearch.Controls.Add(this.dttpFrom);
            this.pnlSearch.Controls.Add(this.lblTo);
            this.pnlSearch.Controls.Add(this.dttpTo);
            this.pnlSearch.Controls.Add(this.btnSearch);
            this.pnlSearch.Controls.Add(this.lblCount);
            this.pnlSearch.Dock = DockStyle.Top;
            this.pnlSearch.Location = new Point(0, 0);
            this.pnlSearch.Name = "pnlSearch";
            this.pnlSearch.Size = new Size(608, 32);
            this.pnlSearch.TabIndex = 0;
            // 
            // dttpFrom
            // 
            this.dttpFrom.Format = DateTimePickerFormat.Short;
            this.dttpFrom.Location = new Point(4, 5);
            this.dttpFrom.Name = "dttpFrom";
            this.dttpFrom.Size = new Size(110, 21);
            this.dttpFrom.TabIndex = 0;
            // 
            // lblTo
            // 
            this.lblTo.Location = new Point(116, 5);
            this.lblTo.Name = "lblTo";
            this.lblTo.Size = new Size(16, 21);
            this.lblTo.TabIndex = 1;
            this.lblTo.Text = "~";
            this.lblTo.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // dttpTo
            // 
            this.dttpTo.Format = DateTimePickerFormat.Short;
            this.dttpTo.Location = new Point(134, 5);
            this.dttpTo.Name = "dttpTo";
            this.dttpTo.Size = new Size(110, 21);
            this.dttpTo.TabIndex = 2;
            // 
            // btnSearch
            // 
            this.btnSearch.Location = new Point(252, 2);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new Size(90, 28);
            this.btnSearch.TabIndex = 3;
            this.btnSearch.Text = "조회";
            this.btnSearch.UseVisualStyleBackColor = true;
            this.btnSearch.Click += new EventHandler(this.btnSearch_Click);
            // 
            // lblCount
            // 
            this.lblCount.Location = new Point(350, 5);
            this.lblCount.Name = "lblCount";
            this.lblCount.Size = new Size(200, 21);
            this.lblCount.TabIndex = 4;
            this.lblCount.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Location = new Point(0, 32);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.dgvReadList);
            this.splitContainer1.Panel2.Controls.Add(this.tbReport);
            this.splitContainer1.Size = new Size(608, 420);
            this.splitContainer1.SplitterDistance = 260;
            this.splitContainer1.TabIndex = 1;
            // 
            // dgvReadList
            // 
            this.dgvReadList.AllowUserToAddRows = false;
            this.dgvReadList.AllowUserToDeleteRows = false;
            this.dgvReadList.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvReadList.Dock = DockStyle.Fill;
            this.dgvReadList.Location = new Point(0, 0);
            this.dgvReadList.MultiSelect = false;
            this.dgvReadList.Name = "dgvReadList";
            this.dgvReadList.ReadOnly = true;
            this.dgvReadList.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvReadList.Size = new Size(608, 260);
            this.dgvReadList.TabIndex = 0;
            this.dgvReadList.CurrentCellChanged += new EventHandler(this.dgvReadList_CurrentCellChanged);
            // 
            // tbReport
            // 
            this.tbReport.Dock = DockStyle.Fill;
            this.tbReport.Location = new Point(0, 0);
            this.tbReport.Multiline = true;
            this.tbReport.Name = "tbReport";
            this.tbReport.ReadOnly = true;
            this.tbReport.ScrollBars = ScrollBars.Vertical;
            this.tbReport.Size = new Size(608, 156);
            this.tbReport.TabIndex = 0;
            // 
            // ucReadList
            // 
            this.AutoScaleDimensions = new SizeF(7F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.pnlSearch);
            this.Name = "ucReadList";
            this.Size = new Size(608, 452);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.pnlSearch.ResumeLayout(false);
            ((ISupportInitialize)(this.dgvReadList)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
