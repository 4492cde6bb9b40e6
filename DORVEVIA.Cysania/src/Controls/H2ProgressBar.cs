/*
 * A WinForms progress bar that paints itself. Each repaint clears to the back or border color and
 * fills an inset rectangle with system-styled chunks in proportion to Value/Maximum. It can then
 * draw a caption made from the title, a value/maximum pair or a whole-number percentage. The
 * properties only steer the next OnPaint, since setting them triggers no repaint here. The
 * constructor's style flags send all drawing through OnPaint with double buffering.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace DORVEVIA.Cysania.Controls
{
    public class H2ProgressBar : ProgressBar
    {
        [DefaultValue(2)]
        public int BorderWidth { get; set; } = 2;
        public Color BorderColor { get; set; } = Color.Transparent;

        public enum enTextStyle
        {
            None,
            Value,
            Percent,
            Title,
            TitleValue,
            TitlePercent,
        }


        public H2ProgressBar()
        {
            // UserPaint stops the native progress bar from drawing, so OnPaint owns every pixel,
            // and ResizeRedraw repaints the whole control whenever it is resized.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            InitializeComponent();

            this.ForeColor = SystemColors.ControlText;
            // This runs after InitializeComponent, so 100 by 23 replaces the 819 by 366 set there.
            this.Size = new Size(100, 23);
        }

        [DefaultValue(enTextStyle.None)]
        public enTextStyle TextStyle { get; set; } = enTextStyle.None;
        public Font PercentFont { get; set; } = new Font(FontFamily.GenericSerif, 10);

        public string Title { get; set; } = "";
        [DefaultValue(HorizontalAlignment.Center)]
        public HorizontalAlignment TextAlign { get; set; } = HorizontalAlignment.Center;
        [DefaultValue(false)]
        public bool RightTitle { get; set; } = false;


        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle rect = this.ClientRectangle;
            // Shrinks the client area by BorderWidth on every side; for example, a 100x23 control
            // with width 2 yields a 96x19 rectangle at (2,2).
            rect.Inflate(BorderWidth * -1, BorderWidth * -1);

            if (BorderWidth > 0)
            {
                // With a transparent border the frame is simply back color, so one clear covers
                // it.
                if (BorderColor == Color.Transparent)
                {
                    g.Clear(this.BackColor);
                }
                else
                {
                    // The whole surface takes the border color, then the inner rectangle is
                    // repainted with the back color, leaving a frame BorderWidth thick.
                    g.Clear(BorderColor);
                    SolidBrush brush = new SolidBrush(this.BackColor);
                    g.FillRectangle(brush, rect);
                    brush.Dispose();
                    brush = null;
                }
            }
            else
            {
                g.Clear(this.BackColor);
            }

            // At a Value of zero only the background is drawn, with no chunks and no caption.
            if (this.Value > 0)
            {
                // Width scales the inner width by Value/Maximum, ignoring Minimum; Value 30,
                // Maximum 100 and an inner width of 96 give round(28.8) = 29 pixels.
                Rectangle fillRect = new Rectangle(rect.X, rect.Y, Convert.ToInt32(Math.Round(((float)Value / (float)Maximum) * rect.Width)), rect.Height);
                ProgressBarRenderer.DrawHorizontalChunks(g, fillRect);

                if (TextStyle.Equals(enTextStyle.None) == false)
                {
                    string percent = "";
                    SolidBrush fontBrush = new SolidBrush(ForeColor);

                    if (TextStyle.Equals(enTextStyle.Percent))
                    {
                        // The cast truncates, so two thirds of the way shows 66%, not 67%.
                        percent = string.Format("{0}%", (int)((float)Value / (float)Maximum * 100));
                    }
                    else if (TextStyle.Equals(enTextStyle.Value))
                    {
                        // The group separator comes from the current culture; 1234 of 5000 shows
                        // as 1,234/5,000.
                        percent = string.Format("{0:#,##0}/{1:#,##0}", Value, Maximum);
                    }
                    else if (TextStyle.Equals(enTextStyle.Title))
                    {
                        percent = Title;
                    }
                    else if (TextStyle.Equals(enTextStyle.TitleValue))
                    {
                        if (RightTitle)
                        {
                            // With RightTitle the numbers come first and the title follows with no
                            // space between, as in "30/100Done".
                            percent = string.Format("{1}{0}", Title, String.Format("{0:#,##0}/{1:#,##0}", Value, Maximum));
                        }
                        else
                        {
                            percent = string.Format("{0}{1}", Title, String.Format("{0:#,##0}/{1:#,##0}", Value, Maximum));
                        }
                    }
                    else if (TextStyle.Equals(enTextStyle.TitlePercent))
                    {
                        if (RightTitle)
                        {
                            percent = string.Format("{1}{0}", Title, (int)((float)Value / (float)Maximum * 100) + "%");
                        }
                        else
                        {
                            percent = string.Format("{0}{1}", Title, (int)((float)Value / (float)Maximum * 100) + "%");
                        }
                    }

                    SizeF sz = g.MeasureString(percent, PercentFont);
                    // Horizontal centering uses the inset width, while vertical centering uses the
                    // full control height.
                    Point pos = new Point(Convert.ToInt32((rect.Width / 2) - (sz.Width / 2)), Convert.ToInt32((this.Height / 2) - (sz.Height / 2)));

                    if (TextAlign.Equals(HorizontalAlignment.Left))
                    {
                        pos.X = BorderWidth;
                    }
                    else if (TextAlign.Equals(HorizontalAlignment.Right))
                    {
                        // The measured width is truncated to whole pixels before the text is
                        // pulled in from the right edge by BorderWidth.
                        pos.X = rect.Width - sz.ToSize().Width - BorderWidth;
                    }

                    g.DrawString(percent, PercentFont, fontBrush, pos);
                    fontBrush.Dispose();
                    fontBrush = null;
                }
            }
        }


        /// <summary> 
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary> 
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
        /// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
        protected override void Dispose(bool disposing)
        {
            // The container is only released on an explicit Dispose call, not from the finalizer
            // path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary> 
        /// 디자이너 지원에 필요한 메서드입니다. 
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ProgressBarControl
            // 
            this.Name = "ProgressBarControl";
            this.Size = new System.Drawing.Size(819, 366);
            this.ResumeLayout(false);

        }
    }
}
