/*
 * Holds one presentation context: an ID byte, a result byte, an abstract syntax string and a
 * transfer syntax list that the constructor starts empty.
 */
using System.Collections;
using System.Windows.Forms;

namespace DicomSharp
{
    class PresentationContext
    {
        public string AbstractSyntax;
        public byte ID;
        public byte Result;
        public ArrayList TransferSyntaxes;

        public PresentationContext(byte id, byte result, string uid)
        {
            this.ID = id;
            this.Result = result;
            this.AbstractSyntax = uid;
            this.TransferSyntaxes = new ArrayList();
        }
    }
}
