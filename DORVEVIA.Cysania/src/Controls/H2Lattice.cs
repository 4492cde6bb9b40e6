/*
 * Draws a grid of XLength columns by YLength rows of equal boxes inside a border, and lets the
 * user choose a block of them with the pointer. SetXYLength divides the client area into box
 * rectangles, and it runs again whenever the size, a border width or a grid length changes. Mouse
 * movement turns the pointer position into a 1-based column and row count held in ActivedXY.
 * OnPaint fills every box up to that point and draws the count as large outlined text. A click
 * runs the same hit test and reports the counts through OnXbyX.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DORVEVIA.Cysania.Controls
{
    public partial class H2Lattice : UserControl
    {
        /// <summary>
        /// Raised when a click lands inside the grid; OnMouseClick passes the row count as the
        /// first argument and the column count as the second.
        /// </summary>
        public delegate void XByXEventHandler(int x, int y);
        public event XByXEventHandler OnXbyX;

        int m_nXLength = 3;
        int m_nYLength = 3;
        /// <summary>
        /// The outer border is the margin around the whole grid and the inner border is the gap
        /// between neighbouring boxes, both in pixels. Both show BorderColor because OnPaint clears
        /// to that colour.
        /// </summary>
        int m_nOutBorderWidth = 3;
        int m_nInBorderWidth = 2;
        Color m_clrBorderColor = Color.FromArgb(16, 16, 16);
        Color m_clrActivedBackColor = Color.FromArgb(0, 0, 0);
        /// <summary>
        /// Indexed [row, column]. SetXYLength replaces it whenever the grid is rebuilt, and the 3x3
        /// starting size matches the default lengths.
        /// </summary>
        Rectangle[,] m_rcBoxBounds = new Rectangle[3, 3];

        /// <summary>
        /// Holds the column and row counts of the highlighted block, both 1-based. (0,0) means no
        /// highlight, so IsEmpty serves as the "nothing active" test.
        /// </summary>
        Point m_ptActivedXY = new Point(0, 0);
        /// <summary>
        /// Bounds of the single box the pointer was in when the highlight was set; leaving that box
        /// forces a new hit test.
        /// </summary>
        Rectangle m_rcActived = Rectangle.Empty;

        public enum enStartPosition
        {
            Left, Right
        }
        enStartPosition m_eStartPosition = enStartPosition.Left;


        public H2Lattice()
        {
            // Double buffering, with all painting done in WM_PAINT, avoids flicker while the
            // highlight repaints on every mouse move.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.FixedHeight | ControlStyles.FixedWidth | ControlStyles.UserMouse | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            InitializeComponent();
            // Runs after InitializeComponent so the first grid is computed from the designer size.
            InitializeMember();
        }

        public void InitializeMember()
        {
            SetXYLength(XLength, YLength);
        }

        #region 属性
        public int OutBorderWidth
        {
            get { return m_nOutBorderWidth; }
            set
            {
                // Border widths change the space left for the boxes, so the grid is rebuilt rather
                // than only repainted.
                if (OutBorderWidth != value)
                {
                    m_nOutBorderWidth = value;
                    SetXYLength(XLength, YLength);
                }
            }
        }

        public int InBorderWidth
        {
            get { return m_nInBorderWidth; }
            set
            {
                if (m_nInBorderWidth != value)
                {
                    m_nInBorderWidth = value;
                    SetXYLength(XLength, YLength);
                }
            }
        }

        public Color BorderColor
        {
            get { return m_clrBorderColor; }
            set
            {
                // Colours only affect painting, so a repaint is enough.
                if (BorderColor != value)
                {
                    m_clrBorderColor = value;
                    Invalidate();
                }
            }
        }

        public Color ActivedBackColor
        {
            get { return m_clrActivedBackColor; }
            set
            {
                if (ActivedBackColor != value)
                {
                    m_clrActivedBackColor = value;
                    Invalidate();
                }
            }
        }

        private Point ActivedXY
        {
            get { return m_ptActivedXY; }
            set { m_ptActivedXY = value; }
        }

        private Rectangle ActivedBounds
        {
            get { return m_rcActived; }
            set { m_rcActived = value; }
        }

        public enStartPosition StartPosition
        {
            get { return m_eStartPosition; }
            set { m_eStartPosition = value; }
        }

        private Rectangle[,] BoxBounds
        {
            get { return m_rcBoxBounds; }
            set { m_rcBoxBounds = value; }
        }

        public int XLength
        {
            get { return m_nXLength; }
            set
            {
                // The equality check also ends the recursion: SetXYLength assigns XLength and
                // YLength, and those setters call back into SetXYLength only while a value
                // differs.
                if (XLength != value)
                {
                    m_nXLength = value;
                    SetXYLength(XLength, YLength);
                }
            }
        }

        public int YLength
        {
            get { return m_nYLength; }
            set
            {
                if (YLength != value)
                {
                    m_nYLength = value;
                    SetXYLength(XLength, YLength);
                }
            }
        }
        #endregion

        #region 方法
        public void SetXYLength(int nX, int nY)
        {
            XLength = nX;
            YLength = nY;

            int nWidth = Width;
            int nHeight = Height;
            // Example at 267x235 with borders 3 and 2 and a 3x3 grid: 267 - (6 + 4) = 257 pixels
            // wide and 235 - 10 = 225 pixels high are left for the boxes.
            int nTotalWidth = nWidth - (OutBorderWidth * 2 + InBorderWidth * (XLength - 1));
            int nTotalHeight = nHeight - (OutBorderWidth * 2 + InBorderWidth * (YLength - 1));
            // Both lengths must be nonzero here because they are divisors. Integer division gives
            // 85x75 boxes in the example, and the leftover pixels stay in border colour at the
            // right and bottom edges.
            int nBoxWidth = nTotalWidth / XLength;
            int nBoxHeight = nTotalHeight / YLength;

            int nRemainderWidth = nTotalWidth % XLength;
            int nRemainderHeight = nTotalHeight % YLength;

            BoxBounds = new Rectangle[YLength, XLength];
            for (int y = 0; y < YLength; y++)
            {
                for (int x = 0; x < XLength; x++)
                {
                    Rectangle rcBox = Rectangle.Empty;
                    // Each box starts after the outer border plus x boxes and x gaps. With
                    // 85-pixel boxes, column 2 starts at 3 + 170 + 4 = 177.
                    rcBox.X = OutBorderWidth + nBoxWidth * x + InBorderWidth * x;
                    rcBox.Y = OutBorderWidth + nBoxHeight * y + InBorderWidth * y;
                    rcBox.Width = nBoxWidth;
                    rcBox.Height = nBoxHeight;
                    BoxBounds[y, x] = rcBox;
                }
            }
            Invalidate();
        }

        public Size RemainderSize { get; set; }

        /// <summary>
        /// Resets ActivedXY to (0,0) so that the next mouse move runs the hit test again.
        /// </summary>
        private void ClearActived()
        {
            ActivedBounds = Rectangle.Empty;
            ActivedXY = Point.Empty;
            Invalidate();
        }
        #endregion

        #region  系统事件
        protected override void OnPaint(PaintEventArgs e)
        {
            var gh = e.Graphics;
            // Clearing to the border colour first makes the outer border and the gaps appear,
            // since only the box rectangles are filled afterwards.
            gh.Clear(BorderColor);
            // Skips painting when either length is zero or negative, which would leave no boxes to
            // draw.
            if (YLength > 0 && XLength > 0)
            {
                SolidBrush bBack = new SolidBrush(BackColor);
                SolidBrush bActived = new SolidBrush(ActivedBackColor);
                Pen pLine = new Pen(Color.LightSlateGray, 1F);
                Point ptStart = Point.Empty;
                if (StartPosition.Equals(enStartPosition.Left))
                {
                    ptStart = ActivedXY;
                }
                else if (StartPosition.Equals(enStartPosition.Right))
                {
                    ptStart = new Point(XLength - ptStart.X, YLength - ptStart.Y);
                }
                for (int y = 0; y < YLength; y++)
                {
                    for (int x = 0; x < XLength; x++)
                    {
                        Rectangle rcBox = BoxBounds[y, x];
                        // Both start positions paint the boxes alike: the hit test and the label
                        // count from the top-left box.
                        if (StartPosition.Equals(enStartPosition.Left) || StartPosition.Equals(enStartPosition.Right))
                        {
                            Boolean isFillActivedBrush = false;
                            if (!ActivedXY.IsEmpty)
                            {
                                // ActivedXY holds counts, so a box is inside the block when both
                                // of its zero-based indexes are below them. With ActivedXY (2,2),
                                // the four top-left boxes are filled.
                                if (ActivedXY.X > x && ActivedXY.Y > y)
                                {
                                    isFillActivedBrush = true;
                                }
                            }
                            if (isFillActivedBrush)
                            {
                                gh.FillRectangle(bActived, rcBox);
                            }
                            else
                            {
                                gh.FillRectangle(bBack, rcBox);
                            }
                        }
                    }
                }
                bBack.Dispose(); bBack = null;
                bActived.Dispose(); bActived = null;
                pLine.Dispose(); pLine = null;
                // The size label is drawn only while a block is highlighted.
                if (ActivedXY.X > 0 && ActivedXY.Y > 0)
                {
                    gh.SmoothingMode = SmoothingMode.AntiAlias;
                    // The label puts rows first, so a block 2 rows high and 3 columns wide reads
                    // "2x3".
                    String strXY = String.Format("{0}x{1}", ActivedXY.Y, ActivedXY.X);
                    var viewRect = new Rectangle(Point.Empty, Size);
                    StringFormat format = new StringFormat();
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Center;
                    var pen = new Pen(Color.FromArgb(200, ForeColor), 3);
                    GraphicsPath path = new GraphicsPath();
                    // The text becomes a path drawn only as an outline, centred over the whole
                    // control, so the boxes stay visible through it.
                    path.AddString(strXY, FontFamily.GenericSansSerif, (int)FontStyle.Regular, 80, viewRect, format);
                    gh.DrawPath(pen, path);
                    path.Dispose();
                    pen.Dispose();
                }
            }

            base.OnPaint(e);
        }

        protected override void OnResize(EventArgs e)
        {
            // Keeps the box rectangles fitted to the new client size.
            SetXYLength(XLength, YLength);
            base.OnResize(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            SetXYLength(XLength, YLength);
            base.OnSizeChanged(e);
        }


        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            // A double-click resets the grid to 9 by 9 boxes.
            SetXYLength(9,9);
            base.OnMouseDoubleClick(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!ActivedXY.IsEmpty)
            {
                // While a block is active, nothing is recomputed until the pointer leaves the one
                // box it was found in, including a move into a gap.
                if (!ActivedBounds.Contains(e.Location))
                {
                    ClearActived();
                }
            }
            if (ActivedXY.IsEmpty)
            {
                int nX = 0;
                int nY = 0;
                // Scanning columns from the right, the first box whose left edge is at or before
                // the pointer gives the column. A pointer in a gap or past the right edge
                // therefore counts as the box to its left, and a pointer left of the first box
                // gives 0.
                for (int x = XLength - 1; x >= 0; x--)
                {
                    // Row 0 is enough because every row shares the same column edges.
                    Rectangle rcBox = BoxBounds[0, x];
                    if (e.X >= rcBox.X)
                    {
                        nX = x + 1;
                        break;
                    }
                }
                if (nX > 0)
                {
                    // Rows are found the same way, using column 0's top edges.
                    for (int y = YLength - 1; y >= 0; y--)
                    {
                        Rectangle rcBox = BoxBounds[y, 0];
                        if (e.Y >= rcBox.Y)
                        {
                            nY = y + 1;
                            break;
                        }
                    }
                }
                if (nX > 0 && nY > 0)
                {
                    // Example: a pointer at (100, 90) with columns starting at 3, 90 and 177 and
                    // rows at 3, 80 and 157 gives (2, 2), and the box at [1, 1] becomes the bounds
                    // to watch.
                    ActivedXY = new Point(nX, nY);
                    ActivedBounds = BoxBounds[nY - 1, nX - 1];
                    Invalidate();
                }
            }

            base.OnMouseMove(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            int nX = 0;
            int nY = 0;
            // Same hit test as OnMouseMove, run fresh, so a click works even without an earlier
            // hover.
            for (int x = XLength - 1; x >= 0; x--)
            {
                Rectangle rcBox = BoxBounds[0, x];
                if (e.X >= rcBox.X)
                {
                    nX = x + 1;
                    break;
                }
            }
            if (nX > 0)
            {
                for (int y = YLength - 1; y >= 0; y--)
                {
                    Rectangle rcBox = BoxBounds[y, 0];
                    if (e.Y >= rcBox.Y)
                    {
                        nY = y + 1;
                        break;
                    }
                }
            }
            if (nX > 0 && nY > 0)
            {
                Invalidate();
                if (OnXbyX != null)
                    OnXbyX.Invoke(nY, nX);
            }
            base.OnMouseClick(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // Removes the highlight and label once the pointer leaves the control.
            ClearActived();
            base.OnMouseLeave(e);
        }
        #endregion
    }
}
