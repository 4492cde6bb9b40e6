/*
 * Shows JobAssist.SendList in a grid that edits it in place, with buttons to refresh the view or
 * remove every row. ShowSendList runs at construction and after each button; it rebinds the grid
 * and shows JobAssist.SendListCount.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SydeVo
{
    /*=======================================================================*/
    /*  Test table tab: shows and edits the send list (JobAssist.SendList)   */
    /*-----------------------------------------------------------------------*/
    public class ucTestTable : UserControl
    {
        private Panel pnlButtons;
        private Button btnRefresh;
        private Button btnClear;
        private Label lblCount;
        private DataGridView dgvSendList;

        private IContainer components = null;

        public ucTestTable()
        {
            InitializeComponent();

            if (Properties.Settings.Default.Language.Equals(LANGUAGE.English))
            {
                btnRefresh.Text = "Refresh";
                btnClear.Text = "Clear";
            }

            ShowSendList();
        }

        // 전송대기 리스트 표시 (행을 추가, 수정, 삭제하면 전송 리스트에 바로 반영된다)
        private void ShowSendList()
        {
            // Clearing DataSource first makes the next assignment a real change, so the grid
            // rebuilds its columns and rows even when SendList is the same object as before.
            dgvSendList.DataSource = null;
            dgvSendList.DataSource = JobAssist.SendList;
            lblCount.Text = string.Format("Count : {0}", JobAssist.SendListCount);
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            ShowSendList();
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            // Only the rows are removed; the table keeps its columns, so the grid still shows its
            // headers after the rebind.
            JobAssist.SendList.Rows.Clear();
            ShowSendList();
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
            this.pnlButtons = new Panel();
            this.btnRefresh = new Button();
            this.btnClear = new Button();
            this.lblCount = new Label();
            this.dgvSendList = new DataGridView();
            this.pnlButtons.SuspendLayout();
            ((ISupportInitialize)(this.dgvSendList)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnRefresh);
            this.pnlButtons.Controls.Add(this.btnClear);
            this.pnlButtons.Controls.Add(this.lblCount);
            this.pnlButtons.Dock = DockStyle.Top;
            this.pnlButtons.Location = new Point(0, 0);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new Size(608, 32);
            this.pnlButtons.TabIndex = 0;
            // 
            // btnRefresh
            // 
            this.btnRefresh.Location = new Point(4, 2);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new Size(90, 28);
            this.btnRefresh.TabIndex = 0;
            this.btnRefresh.Text = "새로고침";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new EventHandler(this.btnRefresh_Click);
            // 
            // btnClear
            // 
            this.btnClear.Location = new Point(100, 2);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new Size(90, 28);
            this.btnClear.TabIndex = 1;
            this.btnClear.Text = "비우기";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new EventHandler(this.btnClear_Click);
            // 
            // lblCount
            // 
            this.lblCount.Location = new Point(200, 4);
            this.lblCount.Name = "lblCount";
            this.lblCount.Size = new Size(200, 24);
            this.lblCount.TabIndex = 2;
            this.lblCount.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // dgvSendList
            // 
            this.dgvSendList.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvSendList.Dock = DockStyle.Fill;
            this.dgvSendList.Location = new Point(0, 32);
            this.dgvSendList.Name = "dgvSendList";
            this.dgvSendList.Size = new Size(608, 420);
            this.dgvSendList.TabIndex = 1;
            // 
            // ucTestTable
            // 
            this.AutoScaleDimensions = new SizeF(7F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.dgvSendList);
            this.Controls.Add(this.pnlButtons);
            this.Name = "ucTestTable";
            this.Size = new Size(608, 452);
            this.pnlButtons.ResumeLayout(false);
            ((ISupportInitialize)(this.dgvSendList)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
