/*
 * Draws a horizontal progress bar itself. Setting Maximum or Value clamps the number and
 * invalidates the control, and OnPaint then fills the bar's share of the width and centres the
 * percent text over it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SydeVo
{
    /// <summary>
    /// A drawn gauge (CStoreControl's gauge1): a bar filled to Value of Maximum with the percent
    /// written in the middle.
    /// </summary>
    public class GaugeControl : UserControl
    {
        private int m_nValue = 0;
        private int m_nMaximum = 100;

        public GaugeControl()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public int Maximum
        {
            get { return m_nMaximum; }
            // Maximum is kept at 1 or more, so both divisions in OnPaint never divide by zero.
            set { m_nMaximum = Math.Max(1, value); Invalidate(); }
        }

        public int Value
        {
            get { return m_nValue; }
            set { m_nValue = Math.Max(0, Math.Min(value, m_nMaximum)); Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle rect = ClientRectangle;

            g.Clear(BackColor);

            // The fill width is rounded but the percent text is truncated. For example, Value 2 of
            // Maximum 3 on a 301-pixel bar fills 201 pixels (200.67 rounded) and shows 66%.
            int nFill = (int)Math.Round((double)m_nValue / m_nMaximum * rect.Width);
            if (nFill > 0)
            {
                g.FillRectangle(SystemBrushes.Highlight, rect.X, rect.Y, nFill, rect.Height);
            }

            string sText = string.Format("{0}%", m_nValue * 100 / m_nMaximum);
            TextRenderer.DrawText(g, sText, Font, rect, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
