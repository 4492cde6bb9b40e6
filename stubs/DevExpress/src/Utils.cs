// Stand-in for DevExpress.Utils (appearance settings): applies the colour and image to the plain control that owns it.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public class AppearanceOptions
    {
        public bool UseImage { get; set; }
        public bool UseImageAlign { get; set; }
        public bool UseBackColor { get; set; }
    }

    public class AppearanceObject
    {
        private readonly Control m_Owner;

        public AppearanceObject(Control owner)
        {
            m_Owner = owner;
        }

        public AppearanceOptions Options { get; } = new AppearanceOptions();

        public Color BackColor
        {
            get { return m_Owner.BackColor; }
            set { m_Owner.BackColor = value; }
        }

        public Image Image
        {
            get { return (m_Owner as Label)?.Image; }
            // Owners other than Label drop the image and read back null here; DevExpress keeps it.
            set { if (m_Owner is Label lbl) lbl.Image = value; }
        }

        public ContentAlignment ImageAlign
        {
            get { return (m_Owner as Label)?.ImageAlign ?? ContentAlignment.MiddleCenter; }
            set { if (m_Owner is Label lbl) lbl.ImageAlign = value; }
        }
    }
}
