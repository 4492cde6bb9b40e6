/*
 * Runs SQL typed by the user through JobAssist and shows the outcome. Select sends the text to
 * GetData2 and binds the returned DataTable to the grid, with its row count. Execute sends the
 * text to SetData2, unbinds the grid and shows the result's Data as the affected count. Each
 * handler ignores blank text and ends by passing the CResult to JobAssist.ShowResult.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using RemoteClass;

namespace SydeVo
{
    /*=======================================================================*/
    /*  SQL view tab: runs SQL text on the target's database (JobAssist)     */
    /*-----------------------------------------------------------------------*/
    public class ucSqlView : UserControl
    {
        private SplitContainer splitContainer1;
        private TextBox tbSql;
        private Panel pnlButtons;
        private Button btnSelect;
        private Button btnExecute;
        private Label lblResult;
        private DataGridView dgvResult;

        private IContainer components = null;

        public ucSqlView()
        {
            InitializeComponent();

            if (Properties.Settings.Default.Language.Equals(LANGUAGE.English))
            {
                btnSelect.Text = "Select";
                btnExecute.Text = "Execute";
            }
        }

        // 조회 : 결과 표를 보인다
        private void btnSelect_Click(object sender, EventArgs e)
        {
            if (tbSql.Text.Trim().Equals("")) return;

            CResult cr = JobAssist.GetData2(tbSql.Text);

            // The as cast yields null when Data is not a DataTable, so the grid is unbound and the
            // label blanked instead of anything throwing.
            DataTable dt = cr.Data as DataTable;
            dgvResult.DataSource = dt;
            lblResult.Text = dt == null ? "" : string.Format("Rows : {0}", dt.Rows.Count);

            JobAssist.ShowResult(cr);
        }

        // 실행 : 처리된 행 수를 보인다
        private void btnExecute_Click(object sender, EventArgs e)
        {
            if (tbSql.Text.Trim().Equals("")) return;

            CResult cr = JobAssist.SetData2(tbSql.Text);

            // Unbinding drops any table left by an earlier Select, so the grid shows no rows
            // unrelated to this statement.
            dgvResult.DataSource = null;
            lblResult.Text = cr.Data == null ? "" : string.Format("Affected : {0}", cr.Data);

            JobAssist.ShowResult(cr);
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
            this.tbSql = new TextBox();
            this.pnlButtons = new Panel();
            this.btnSelect = new Button();
            this.btnExecute = new Button();
            this.lblResult = new Label();
            this.dgvResult = new DataGridView();
            ((ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            ((ISupportInitialize)(this.dgvResult)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Location = new Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.tbSql);
            this.splitContainer1.Panel1.Controls.Add(this.pnlButtons);
            this.splitContainer1.Panel2.Controls.Add(this.dgvResult);
            this.splitContainer1.Size = new Size(608, 452);
            this.splitContainer1.SplitterDistance = 160;
            this.splitContainer1.TabIndex = 0;
            // 
            // tbSql
            // 
            this.tbSql.Dock = DockStyle.Fill;
            this.tbSql.Font = new Font(FontFamily.GenericMonospace, 10F);
            this.tbSql.Location = new Point(0, 32);
            this.tbSql.Multiline = true;
            this.tbSql.Name = "tbSql";
            this.tbSql.ScrollBars = ScrollBars.Both;
            this.tbSql.Size = new Size(608, 128);
            this.tbSql.TabIndex = 1;
            this.tbSql.WordWrap = false;
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnSelect);
            this.pnlButtons.Controls.Add(this.btnExecute);
            this.pnlButtons.Controls.Add(this.lblResult);
            this.pnlButtons.Dock = DockStyle.Top;
            this.pnlButtons.Location = new Point(0, 0);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new Size(608, 32);
            this.pnlButtons.TabIndex = 0;
            // 
            // btnSelect
            // 
            this.btnSelect.Location = new Point(4, 2);
            this.btnSelect.Name = "btnSelect";
            this.btnSelect.Size = new Size(90, 28);
            this.btnSelect.TabIndex = 0;
            this.btnSelect.Text = "조회";
            this.btnSelect.UseVisualStyleBackColor = true;
            this.btnSelect.Click += new EventHandler(this.btnSelect_Click);
            // 
            // btnExecute
            // 
            this.btnExecute.Location = new Point(100, 2);
            this.btnExecute.Name = "btnExecute";
            this.btnExecute.Size = new Size(90, 28);
            this.btnExecute.TabIndex = 1;
            this.btnExecute.Text = "실행";
            this.btnExecute.UseVisualStyleBackColor = true;
            this.btnExecute.Click += new EventHandler(this.btnExecute_Click);
            // 
            // lblResult
            // 
            this.lblResult.Location = new Point(200, 4);
            this.lblResult.Name = "lblResult";
            this.lblResult.Size = new Size(300, 24);
            this.lblResult.TabIndex = 2;
            this.lblResult.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // dgvResult
            // 
            this.dgvResult.AllowUserToAddRows = false;
            this.dgvResult.AllowUserToDeleteRows = false;
            this.dgvResult.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvResult.Dock = DockStyle.Fill;
            this.dgvResult.Location = new Point(0, 0);
            this.dgvResult.Name = "dgvResult";
            this.dgvResult.ReadOnly = true;
            this.dgvResult.Size = new Size(608, 288);
            this.dgvResult.TabIndex = 0;
            // 
            // ucSqlView
            // 
            this.AutoScaleDimensions = new SizeF(7F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "ucSqlView";
            this.Size = new Size(608, 452);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.pnlButtons.ResumeLayout(false);
            ((ISupportInitialize)(this.dgvResult)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
