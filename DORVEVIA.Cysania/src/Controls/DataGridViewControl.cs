/*
 * Subclasses the grid view to turn on double buffering and to keep its own component container,
 * which is disposed along with the grid; the constructor taking a container also registers the
 * grid in that container.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace DORVEVIA.Cysania.Controls
{
    public class DataGridViewControl : DataGridView
    {
        private IContainer components = null;

        public DataGridViewControl()
        {
            this.DoubleBuffered = true;
            InitializeComponent();
        }

        public DataGridViewControl(IContainer container)
        {
            // A null container throws here, before any setup runs.
            container.Add(this);
            this.DoubleBuffered = true;
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);

        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
