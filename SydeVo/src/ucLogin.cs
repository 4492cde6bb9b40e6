/*
 * Shows the login form prefilled from the saved login settings. It passes the typed ID, the
 * password and both checkbox states to whatever subscribes to OnLogin, and stores nothing itself.
 * Pressing Enter in the password box acts like clicking the button. On load, focus goes to the ID
 * box when it is empty and to the password box otherwise.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SydeVo
{
    /*=======================================================================*/
    /*  Login tab: raises OnLogin with what the user typed                   */
    /*-----------------------------------------------------------------------*/
    public class ucLogin : UserControl
    {
        private GroupBox groupBox1;
        private Label lblID;
        private Label lblPwd;
        private TextBox tbID;
        private TextBox tbPwd;
        private CheckBox cbAuto;
        private CheckBox cbRemember;
        private Button btnLogin;

        private IContainer components = null;

        public delegate void OnLoginEventHandler(string sID, string sPwd, bool bAuto, bool bRemember);
        /// <summary>
        /// Raised only from btnLogin_Click. When nothing is subscribed, a click does nothing.
        /// </summary>
        public event OnLoginEventHandler OnLogin;

        public ucLogin()
        {
            InitializeComponent();

            InitializeMember();
        }

        // 저장된 로그인 설정으로 채운다
        private void InitializeMember()
        {
            if (Properties.Settings.Default.Language.Equals(LANGUAGE.English))
            {
                groupBox1.Text = "Login";
                lblID.Text = "ID";
                lblPwd.Text = "Password";
                cbAuto.Text = "Auto login";
                cbRemember.Text = "Remember ID";
                btnLogin.Text = "Login";
            }

            cbRemember.Checked = Properties.Settings.Default.Login_Remember;
            cbAuto.Checked = Properties.Settings.Default.Login_Auto;

            // The saved ID is filled in only when remembering is on. The password box always
            // starts empty.
            if (cbRemember.Checked)
            {
                tbID.Text = Properties.Settings.Default.Login_ID;
            }
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            if (OnLogin != null)
            {
                OnLogin(tbID.Text, tbPwd.Text, cbAuto.Checked, cbRemember.Checked);
            }
        }

        private void tbPwd_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // PerformClick runs the button's Click handler, so Enter and a mouse click raise
                // OnLogin in the same way.
                btnLogin.PerformClick();
            }
        }

        private void ucLogin_Load(object sender, EventArgs e)
        {
            // This runs at Load, after the constructor may already have filled tbID, so a
            // remembered ID sends focus straight to the password box.
            if (tbID.Text.Equals("")) tbID.Focus();
            else tbPwd.Focus();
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
            this.groupBox1 = new GroupBox();
            this.lblID = new Label();
            this.lblPwd = new Label();
            this.tbID = new TextBox();
            this.tbPwd = new TextBox();
            this.cbAuto = new CheckBox();
            this.cbRemember = new CheckBox();
            this.btnLogin = new Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lblID);
            this.groupBox1.Controls.Add(this.tbID);
            this.groupBox1.Controls.Add(this.lblPwd);
            this.groupBox1.Controls.Add(this.tbPwd);
            this.groupBox1.Controls.Add(this.cbAuto);
            this.groupBox1.Controls.Add(this.cbRemember);
            this.groupBox1.Controls.Add(this.btnLogin);
            this.groupBox1.Location = new Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(330, 150);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "로그인";
            // 
            // lblID
            // 
            this.lblID.Location = new Point(12, 28);
            this.lblID.Name = "lblID";
            this.lblID.Size = new Size(80, 21);
            this.lblID.TabIndex = 0;
            this.lblID.Text = "아이디";
            this.lblID.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // tbID
            // 
            this.tbID.Location = new Point(98, 28);
            this.tbID.Name = "tbID";
            this.tbID.Size = new Size(220, 21);
            this.tbID.TabIndex = 1;
            // 
            // lblPwd
            // 
            this.lblPwd.Location = new Point(12, 56);
            this.lblPwd.Name = "lblPwd";
            this.lblPwd.Size = new Size(80, 21);
            this.lblPwd.TabIndex = 2;
            this.lblPwd.Text = "비밀번호";
            this.lblPwd.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // tbPwd
            // 
            this.tbPwd.Location = new Point(98, 56);
            this.tbPwd.Name = "tbPwd";
            this.tbPwd.PasswordChar = '*';
            this.tbPwd.Size = new Size(220, 21);
            this.tbPwd.TabIndex = 3;
            this.tbPwd.KeyDown += new KeyEventHandler(this.tbPwd_KeyDown);
            // 
            // cbAuto
            // 
            this.cbAuto.AutoSize = true;
            this.cbAuto.Location = new Point(98, 86);
            this.cbAuto.Name = "cbAuto";
            this.cbAuto.TabIndex = 4;
            this.cbAuto.Text = "자동 로그인";
            this.cbAuto.UseVisualStyleBackColor = true;
            // 
            // cbRemember
            // 
            this.cbRemember.AutoSize = true;
            this.cbRemember.Location = new Point(208, 86);
            this.cbRemember.Name = "cbRemember";
            this.cbRemember.TabIndex = 5;
            this.cbRemember.Text = "아이디 저장";
            this.cbRemember.UseVisualStyleBackColor = true;
            // 
            // btnLogin
            // 
            this.btnLogin.Location = new Point(218, 112);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new Size(100, 28);
            this.btnLogin.TabIndex = 6;
            this.btnLogin.Text = "로그인";
            this.btnLogin.UseVisualStyleBackColor = true;
            this.btnLogin.Click += new EventHandler(this.btnLogin_Click);
            // 
            // ucLogin
            // 
            this.AutoScaleDimensions = new SizeF(7F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "ucLogin";
            this.Size = new Size(608, 452);
            this.Load += new EventHandler(this.ucLogin_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
