/*
 * Lists every application setting in a grid with its current value and type name, sorted by name,
 * and lets one setting be edited. Picking a row copies its name and value to the label and text
 * box. Save converts the text to the setting's type, stores it, saves all settings and patches
 * that one grid row. Reload rebuilds the table from the live settings. The outcome of each save is
 * passed to JobAssist.ShowResult.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using RemoteClass;

namespace SydeVo
{
    /*=======================================================================*/
    /*  Configuration tab: shows and edits the program's settings            */
    /*-----------------------------------------------------------------------*/
    public class ucConfiguration : UserControl
    {
        private SplitContainer splitContainer1;
        private DataGridView dgvSettings;
        private TextBox tbValue;
        private Panel pnlButtons;
        private Label lblName;
        private Button btnReload;
        private Button btnSave;

        /// <summary>
        /// The table bound to the grid. LoadSettings rebuilds it, and btnSave_Click patches one row
        /// of it after a successful save.
        /// </summary>
        private DataTable m_dtSettings = new DataTable();

        private IContainer components = null;

        public ucConfiguration()
        {
            InitializeComponent();

            InitializeMember();
        }

        private void InitializeMember()
        {
            if (Properties.Settings.Default.Language.Equals(LANGUAGE.English))
            {
                btnReload.Text = "Reload";
                btnSave.Text = "Save";
            }

            // The columns must exist before LoadSettings adds rows, because each row is given
            // three values in this order.
            m_dtSettings.Columns.Add("NAME");
            m_dtSettings.Columns.Add("VALUE");
            m_dtSettings.Columns.Add("TYPE");

            LoadSettings();
        }

        // 설정 목록 읽기
        private void LoadSettings()
        {
            m_dtSettings.Rows.Clear();

            // Cast is needed because the settings property collection is non-generic. Sorting by
            // name keeps the row order the same on every load.
            foreach (SettingsProperty property in Properties.Settings.Default.Properties.Cast<SettingsProperty>().OrderBy(x => x.Name))
            {
                object oValue = Properties.Settings.Default[property.Name];
                // A null value is shown as empty text. TYPE holds the short type name, such as
                // String or Int32.
                m_dtSettings.Rows.Add(new object[] { property.Name, oValue == null ? "" : oValue.ToString(), property.PropertyType.Name });
            }
            m_dtSettings.AcceptChanges();

            dgvSettings.DataSource = m_dtSettings;
        }

        /// <summary>
        /// Text -> the setting's type, as frmMain_Load reads Agent_Setting.ini: enums by name, other
        /// types through Convert.ChangeType.
        /// </summary>
        private static object ConvertValue(Type type, string sValue)
        {
            // Enum.Parse matches member names case-sensitively by default, so "English" parses as
            // a LANGUAGE value but "english" throws. btnSave_Click's catch then reports the error.
            if (type.IsEnum)
                return Enum.Parse(type, sValue);

            return Convert.ChangeType(sValue, type);
        }

        private void dgvSettings_CurrentCellChanged(object sender, EventArgs e)
        {
            if (dgvSettings.CurrentRow != null)
            {
                DataRowView row = dgvSettings.CurrentRow.DataBoundItem as DataRowView;
                if (row != null)
                {
                    lblName.Text = row["NAME"].ToString();
                    tbValue.Text = row["VALUE"].ToString();
                }
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            CResult cr = new CResult();

            string sName = lblName.Text;
            // lblName holds the name of the last selected row. When it names no known setting,
            // nothing is stored and ShowResult receives an empty result.
            SettingsProperty property = Properties.Settings.Default.Properties[sName];
            if (property != null)
            {
                try
                {
                    // A failed conversion throws here, before anything is stored or saved.
                    Properties.Settings.Default[sName] = ConvertValue(property.PropertyType, tbValue.Text);
                    Properties.Settings.Default.Save();

                    // Only the edited row is refreshed, using the text of the value as it was
                    // stored, instead of reloading the whole table.
                    DataRow row = m_dtSettings.Select(string.Format("NAME = '{0}'", sName)).First();
                    row["VALUE"] = Properties.Settings.Default[sName].ToString();
                    m_dtSettings.AcceptChanges();

                    cr.AddInformation("설정 저장", sName);
                }
                catch (Exception ex)
                {
                    cr.AddError("설정 저장 오류 : " + sName, ex.Message);
                }
            }

            JobAssist.ShowResult(cr);
        }

        private void btnReload_Click(object sender, EventArgs e)
        {
            LoadSettings();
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
            this.dgvSettings = new DataGridView();
            this.tbValue = new TextBox();
            this.pnlButtons = new Panel();
            this.lblName = new Label();
            this.btnReload = new Button();
            this.btnSave = new Button();
            ((ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((ISupportInitialize)(this.dgvSettings)).BeginInit();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Location = new Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.dgvSettings);
            this.splitContainer1.Panel2.Controls.Add(this.tbValue);
            this.splitContainer1.Panel2.Controls.Add(this.pnlButtons);
            this.splitContainer1.Size = new Size(608, 452);
            this.splitContainer1.SplitterDistance = 300;
            this.splitContainer1.TabIndex = 0;
            // 
            // dgvSettings
            // 
            this.dgvSettings.AllowUserToAddRows = false;
            this.dgvSettings.AllowUserToDeleteRows = false;
            this.dgvSettings.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvSettings.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvSettings.Dock = DockStyle.Fill;
            this.dgvSettings.Location = new Point(0, 0);
            this.dgvSettings.MultiSelect = false;
            this.dgvSettings.Name = "dgvSettings";
            this.dgvSettings.ReadOnly = true;
            this.dgvSettings.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvSettings.Size = new Size(608, 300);
            this.dgvSettings.TabIndex = 0;
            this.dgvSettings.CurrentCellChanged += new EventHandler(this.dgvSettings_CurrentCellChanged);
            // 
            // tbValue
            // 
            this.tbValue.Dock = DockStyle.Fill;
            this.tbValue.Location = new Point(0, 32);
            this.tbValue.Multiline = true;
            this.tbValue.Name = "tbValue";
            this.tbValue.ScrollBars = ScrollBars.Both;
            this.tbValue.Size = new Size(608, 116);
            this.tbValue.TabIndex = 1;
            this.tbValue.WordWrap = false;
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.lblName);
            this.pnlButtons.Controls.Add(this.btnReload);
            this.pnlButtons.Controls.Add(this.btnSave);
            this.pnlButtons.Dock = DockStyle.Top;
            this.pnlButtons.Location = new Point(0, 0);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new Size(608, 32);
            this.pnlButtons.TabIndex = 0;
            // 
            // lblName
            // 
            this.lblName.Location = new Point(4, 4);
            this.lblName.Name = "lblName";
            this.lblName.Size = new Size(300, 24);
            this.lblName.TabIndex = 0;
            this.lblName.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // btnReload
            // 
            this.btnReload.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnReload.Location = new Point(416, 2);
            this.btnReload.Name = "btnReload";
            this.btnReload.Size = new Size(90, 28);
            this.btnReload.TabIndex = 1;
            this.btnReload.Text = "다시읽기";
            this.btnReload.UseVisualStyleBackColor = true;
            this.btnReload.Click += new EventHandler(this.btnReload_Click);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnSave.Location = new Point(512, 2);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(90, 28);
            this.btnSave.TabIndex = 2;
            this.btnSave.Text = "저장";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // ucConfiguration
            // 
            this.AutoScaleDimensions = new SizeF(7F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "ucConfiguration";
            this.Size = new Size(608, 452);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((ISupportInitialize)(this.dgvSettings)).EndInit();
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
