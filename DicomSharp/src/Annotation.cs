/*
 * Holds one annotation's name, coordinates and text together with the pen, font and brush used to
 * draw it, which start as black and a 10-point generic monospace font. The instance owns its three
 * drawing objects, and Dispose releases whichever ones are current.
 */
using System;
using System.Drawing;

namespace DicomSharp {
    internal class Annotation :IDisposable {
        private Brush brush = new SolidBrush(Color.Black);
        public string Coordinates = "";
        private Font font = new Font(FontFamily.GenericMonospace, 10);
        public string Name = "";
        private Pen pen = new Pen(Color.Black);
        public string Text = "";
        //---------------------------------------------------------------------------
        public void Dispose() {
            pen.Dispose();
            font.Dispose();
            brush.Dispose();
        }

        /// <summary>
        /// A null assignment is ignored. Any other value disposes the brush held so far and takes
        /// its place, so ownership passes to this object and the getter returns that same instance.
        /// Font and Pen below follow the same rule.
        /// </summary>
        public Brush Brush {
            set {
                if (value != null) {
                    brush.Dispose();
                    brush = value;
                }
            }
            get {
                return brush;
            }
        }

        public Font Font {
            set {
                if (value != null) {
                    font.Dispose();
                    font = value;
                }
            }
            get {
                return font;
            }
        }

        public Pen Pen {
            set {
                if (value != null) {
                    pen.Dispose();
                    pen = value;
                }
            }
            get {
                return pen;
            }
        }
    }
}
