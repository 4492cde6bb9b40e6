/*
 * A toggle button that runs an HTTP log server on a background thread at the port typed in the box
 * and stops it on the next click. Whether m_Thread is null is the running flag. An optional
 * Log.htm beside the executable is handed to the server as its page. Disposal stops a server that
 * is still running.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Threading;

namespace SydeVo
{
    /*=======================================================================*/
    /*  Implement LogServer                                                  */
    /*-----------------------------------------------------------------------*/
    public class ucLogServer : UserControl
    {
        private GroupBox groupBox1;
        private TextBox tbHostPort;
        private Button btnHost;

        /// <summary>
        /// Set and cleared together with m_Thread; both are non-null only while the server runs.
        /// </summary>
        private CHttpServer m_LogServer = null;
        private Thread m_Thread = null;

        private IContainer components = null;

        /*=======================================================================*/
        /*  Public Body                                                          */
        /*-----------------------------------------------------------------------*/

        //---------------------------------------------------------------
        // 생성자
        //---------------------------------------------------------------
        public ucLogServer() { InitializeComponent(); }

        private void btnHost_Click(object sender, EventArgs e)
        {
            // Runs on every click, for both start and stop.
            CLogFile.GetTransferLog();

            if (m_Thread == null)
            {
                // The port box stays locked while the server runs, and unlocks on stop.
                tbHostPort.Enabled = false;

                int nPort = 0;

                // Empty or non-numeric text falls back to 8112, so "abc" gives 8112. A number
                // outside the port range is passed on unchanged.
                if (int.TryParse(tbHostPort.Text, out nPort) == false) { nPort = 8112; }

                m_LogServer = new CHttpServerLog(nPort);

                string sLogPath = string.Format("{0}\\Log.htm", Application.StartupPath);

                // With no Log.htm present, SetHtml is never called.
                if (File.Exists(sLogPath) == true) { m_LogServer.SetHtml(File.ReadAllText(sLogPath)); }

                // Listen runs on its own thread rather than on the UI thread.
                m_Thread = new Thread(new ThreadStart(m_LogServer.Listen));
                m_Thread.Start();
            }
            else
            {
                tbHostPort.Enabled = true;

                // Only Stop is asked of the server; the thread is not joined, and its reference is
                // simply dropped.
                m_LogServer.Stop();
                m_Thread = null;
                m_LogServer = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing && m_LogServer != null) { m_LogServer.Stop(); } // the listener thread would keep the program alive
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.groupBox1 = new GroupBox();
            this.tbHostPort = new TextBox();
            this.btnHost = new Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tbHostPort);
            this.groupBox1.Controls.Add(this.btnHost);
            this.groupBox1.Dock = DockStyle.Top;
            this.groupBox1.Location = new Point(0, 0);
            this.groupBox1.Margin = new Padding(3, 4, 3, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new Padding(3, 4, 3, 4);
            this.groupBox1.Size = new Size(608, 68);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "HTTP Server";
            // 
            // tbHostPort
            // 
            this.tbHostPort.Location = new Point(99, 28);
            this.tbHostPort.Margin = new Padding(3, 4, 3, 4);
            this.tbHostPort.Name = "tbHostPort";
            this.tbHostPort.Size = new Size(92, 25);
            this.tbHostPort.TabIndex = 1;
            this.tbHostPort.Text = "8112";
            // 
            // btnHost
            // 
            this.btnHost.Location = new Point(7, 25);
            this.btnHost.Margin = new Padding(3, 4, 3, 4);
            this.btnHost.Name = "btnHost";
            this.btnHost.Size = new Size(86, 29);
            this.btnHost.TabIndex = 0;
            this.btnHost.Text = "가동";
            this.btnHost.UseVisualStyleBackColor = true;
            this.btnHost.Click += new EventHandler(this.btnHost_Click);
            // 
            // ucLogServer
            // 
            this.AutoScaleDimensions = new SizeF(8F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Margin = new Padding(3, 4, 3, 4);
            this.Name = "ucLogServer";
            this.Size = new Size(608, 452);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
