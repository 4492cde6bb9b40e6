/*
 * Provides a static logging hook whose WriteLog returns without using the message.
 */
using System.Windows.Forms;


namespace DicomSharp
{
    public class ProcLog
    {
        public ProcLog()
        {
        }

        public static void WriteLog(string sMsg)
        {
            return;
        }
    }
}
