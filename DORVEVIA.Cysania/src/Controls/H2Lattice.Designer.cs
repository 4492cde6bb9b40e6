namespace DORVEVIA.Cysania.Controls
{
    partial class H2Lattice
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "H2Lattice";
            this.Size = new System.Drawing.Size(267, 235);
            this.ResumeLayout(false);
        }
    }
}
