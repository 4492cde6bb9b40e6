/*
 * Keeps one running copy of the application by counting processes that share this process's name.
 * The first copy opens the main form. A later copy passes its first argument to the window titled
 * with the process name through JobAssist.TransmitData, then exits without showing a form.
 */
using System;



using System.Windows.Forms;

using System.Diagnostics;

namespace SydeVo
{
    static class Program
    {

        /// <summary>

        /// The main entry point for the application.

        /// </summary>

        [STAThread]

        static private void Main(string[] args)
        {
            string strCode = "";

            if (args.Length != 0)
            {
                strCode = args[0];
            }

            // Disposed at the end, with the matches, once both branches finish.
            Process CurrProcess = Process.GetCurrentProcess();

            // The result includes this process, so a count of exactly one means no other copy is
            // running.
            Process[] ProcessArray = Process.GetProcessesByName(CurrProcess.ProcessName);



            if (ProcessArray.Length.Equals(1))
            {
                Application.EnableVisualStyles();

                Application.SetCompatibleTextRenderingDefault(false);
                // Run blocks until the main form closes, and only then does disposal below run.
                Application.Run(new frmMain());
                
            }
            if (ProcessArray.Length > 1)
            {
                // A missing or blank argument sends nothing, so the extra copy simply exits.
                if (args.Length != 0 && args[0].Trim() != "")
                {
                    for (int intIndex = 0; intIndex < ProcessArray.Length; intIndex++)
                    {
                        if (!ProcessArray[intIndex].Id.Equals(CurrProcess.Id))
                        {
                           
                            // The target window is found by a title equal to the process name, not
                            // by the matched process Id.
                            IntPtr ptrWindow = JobAssist.FindWindow(null, CurrProcess.ProcessName);
                           JobAssist.TransmitData(ptrWindow, false, args[0]);
                        }
                    }
                }
                Application.Exit();
            }
            CurrProcess.Dispose();
            foreach (Process oProcess in ProcessArray) { oProcess.Dispose(); }
        }
    }
};
