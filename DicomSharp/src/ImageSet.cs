/*
 * Turns a parsed DICOM dataset, or any image file GDI+ can open, into a list of System.Drawing
 * bitmaps with one entry per frame. FromDicomSet makes one pass over the dataset's rows: it copies
 * image attributes into the public fields, expands nested sequences in place, and collects the
 * rows that hold pixel bytes. The indexer builds frames only when they are asked for. For each
 * frame, GetRawData decodes that frame's bytes according to TransferSyntax and can burn in an
 * overlay, and the indexer then turns those bytes into a bitmap according to
 * PhotometricInterpretation. Monochrome frames go through GetPixelData and ResetGray, which apply
 * windowing into an 8-bit grey palette. Every method shares the public fields, and decoding can
 * rewrite PhotometricInterpretation, PlanarConfiguration, Invert and the overlay size, so later
 * frames see those changes.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.IO;

namespace DicomSharp
{
    /// <summary>
    /// Frames are kept as Bitmap objects in CollectionBase.List, and the list position equals the
    /// frame number. The indexer treats an entry 4 pixels wide or narrower as not yet built and
    /// decodes that frame again.
    /// </summary>
    internal class ImageSet : System.Collections.CollectionBase
    {
        /// <summary>
        /// Native decoder for the compressed transfer syntaxes. It takes the address and length of
        /// the encoded bytes and returns a pointer to the decoded pixels, or IntPtr.Zero when
        /// nothing was produced.
        /// </summary>
        [DllImport("jpeg2raw.dll", SetLastError = false)]
        public static extern IntPtr GetRawData(IntPtr pb, uint dwLen);

        [DllImport("jpeg2raw.dll", SetLastError = false)]
        public static extern IntPtr MemAlloc(uint size);

        /// <summary>
        /// GetRawData(int) releases the native decoder's output through this call, and releases its
        /// own input buffer through Marshal.FreeHGlobal.
        /// </summary>
        [DllImport("jpeg2raw.dll", SetLastError = false)]
        public static extern void MemFree(IntPtr pb);

        /// <summary>
        /// Bytes per sample are computed everywhere as (BitsAllocated + 7) / 8, so 8 gives 1 byte
        /// and 12 or 16 give 2 bytes.
        /// </summary>
        public ushort BitsAllocated = 8;
        /// <summary>
        /// FromDicomSet rounds any stored value above 12 up to 16.
        /// </summary>
        public ushort BitsStored = 8;
        /// <summary>
        /// Raw lookup-table bytes taken from the dataset. The indexer reads them in pairs and uses
        /// the even byte of each pair as the 8-bit colour entry.
        /// </summary>
        public byte[] BluePalette = null;
        public ushort Columns = 0;
        /// <summary>
        /// The source dataset, returned by GetDicomSet. FromDicomSet inserts rows into this same
        /// object when it expands sequences, so callers see the expanded form.
        /// </summary>
        DicomSet dicomSet = null;
        /// <summary>
        /// Applied after the pixels are written: inside ResetGray for monochrome frames and in the
        /// indexer for colour frames.
        /// </summary>
        public bool FlipX = false;
        public bool FlipY = false;
        public double FrameDelay = 0;
        /// <summary>
        /// Tag number assembled from four bytes of the 0x280009 element, with group in the high 16
        /// bits and element in the low 16 bits.
        /// </summary>
        public uint FrameIncrementPointer = 0;
        /// <summary>
        /// Keeps 33.3 only when the element is absent or empty. double.TryParse stores 0 when the
        /// text does not parse.
        /// </summary>
        public double FrameTime = 33.3;
        public double[] FrameTimeVector = null;
        public byte[] GreenPalette = null;
        /// <summary>
        /// Position of the sign bit for signed pixels in GetPixelData, and the base of the default
        /// window in FromDicomSet. Values above 11 are raised to 15.
        /// </summary>
        public ushort HighBit = 7;
        public double[] ImageOrientation = null;
        public double[] ImagePosition = null;
        /// <summary>
        /// One-shot request: the indexer swaps MONOCHROME1 and MONOCHROME2 when it next builds a
        /// monochrome frame, then clears this flag.
        /// </summary>
        public bool Invert = false;
        /// <summary>
        /// ResetGray uses this pair only when no usable window is set, and only if the two values
        /// differ. For signed pixels it reads them as Int16.
        /// </summary>
        public ushort LargestImagePixelValue = 0;
        /// <summary>
        /// Upper bound for the indexer. When it is 1 and there are several fragments, the fragments
        /// are joined and decoded as one frame.
        /// </summary>
        public int NumberOfFrames = 1;
        /// <summary>
        /// Bit stride between overlay pixels in OverlayData. The burn-in loop in GetRawData
        /// multiplies each pixel position by this value.
        /// </summary>
        public ushort OverlayBitsAllocated = 1;
        public ushort OverlayColumns = 0;
        /// <summary>
        /// Once this is set, FromDicomSet ignores any later group-60xx rows. Only the first overlay
        /// plane's bits are kept, along with the overlay attributes read before them.
        /// </summary>
        public byte[] OverlayData = null;
        /// <summary>
        /// One-based offsets. GetRawData uses the first value as the column offset and the second
        /// as the row offset, so (1,1) places the overlay at the top-left pixel.
        /// </summary>
        public ushort[] OverlayOrigin = null;
        public ushort OverlayRows = 0;
        /// <summary>
        /// Chooses the conversion branch in the indexer. The JPEG decoding branches of GetRawData
        /// overwrite it with "BGR" because their output is interleaved BGR.
        /// </summary>
        public string PhotometricInterpretation = "MONOCHROME2";
        /// <summary>
        /// Rows that carry pixel bytes. Native data is a single row sliced per frame, while
        /// encapsulated data has one row per fragment, stored in order.
        /// </summary>
        DicomSet pixelData = new DicomSet();
        public short PixelPaddingValue = 0;
        /// <summary>
        /// A value of 1 makes GetPixelData read pixels as two's complement, with HighBit as the
        /// sign bit.
        /// </summary>
        public ushort PixelRepresentation = 0;
        /// <summary>
        /// From 0x280030 or 0x181164, the first text value goes to index 1 and the second to index
        /// 0. From the region sequence, the doubles are scaled by 10.
        /// </summary>
        public double[] PixelSpacing = null;
        /// <summary>
        /// A value of 1 means each sample is stored as a separate plane, as the RGB and BGR
        /// branches of the indexer read it. RLE decoding forces it to 1.
        /// </summary>
        public ushort PlanarConfiguration = 0;
        public ushort Planes = 1;
        public byte[] RedPalette = null;
        public double RescaleIntercept = 0;
        public double RescaleSlope = 1;
        /// <summary>
        /// Only 90, 180 and 270 have any effect. Any other value leaves the frame unrotated.
        /// </summary>
        public int Rotate = 0;
        public ushort Rows = 0;
        public ushort SamplesPerPixel = 1;
        public ushort SmallestImagePixelValue = 0;
        /// <summary>
        /// Selects the decoding branch in GetRawData. FromDicomSet replaces this default with the
        /// dataset's own transfer syntax.
        /// </summary>
        public string TransferSyntax = "1.2.840.10008.1.2";
        /// <summary>
        /// ResetGray uses only the first entry of this array and of WindowWidth. FromDicomSet fills
        /// in a default for monochrome images when the dataset gives none.
        /// </summary>
        public double[] WindowCenter = null;
        public double[] WindowWidth = null;

        /// <summary>
        /// Stores a copy made by new Bitmap(image), so the caller keeps ownership of the original.
        /// Returns the new frame index.
        /// </summary>
        public int AddImage(Image image)
        {
            return List.Add(new Bitmap(image));
        }

        /// <summary>
        /// Reads the rows in order with one pass. The local sequence variable is a small state
        /// machine: 0 means top level, a positive value is the nesting depth, and 0x7FE00010, -1
        /// and -2 track encapsulated pixel fragments. Returns null when no pixel row was collected.
        /// </summary>
        public static ImageSet FromDicomSet(DicomSet ds)
        {
            ImageSet image = new ImageSet();

            // While this is not 0, only the ultrasound region tags below are looked at. Any
            // top-level attribute tags met inside a sequence are skipped.
            int sequence = 0;
            // These hold the most recent 0x186024 and 0x186026 values seen inside a sequence. The
            // region physical deltas are taken only when both equal 3.
            ushort groupLength = 0;
            ushort elementLength = 0;

            image.dicomSet = ds;
            image.TransferSyntax = ds.TransferSyntaxUID;
            // Flag passed unchanged to DicomRow.GetValue and DicomSet.FromStream: 0 for the
            // "1.2.840.10008.1.2" syntax, 2 for "1.2.840.10008.1.2.2", and 1 for anything else.
            int endian = 1;
            if (ds.TransferSyntaxUID == "1.2.840.10008.1.2") endian = 0;
            else if (ds.TransferSyntaxUID == "1.2.840.10008.1.2.2") endian = 2;

            // ds.Count is read again on every pass because the sequence expansion below inserts
            // rows right after n, and those rows are visited next.
            for (int n = 0; n < ds.Count; n++)
            {
                DicomRow dr = ds[n];
                if (sequence != 0)
                {
                    if (dr.Tag == 0x186024)
                    {
                        groupLength = dr.ToUInt16();
                    }
                    else if (dr.Tag == 0x186026)
                    {
                        elementLength = dr.ToUInt16();
                    }
                    else if (dr.Tag == 0x18602C && groupLength == 3 && elementLength == 3)
                    {
                        image.PixelSpacing = new double[2];
                        // GetValue is called with the endian flag and its 8 bytes are then read as
                        // a double by BinaryReader, which always reads little-endian.
                        BinaryReader br = new BinaryReader(new MemoryStream(dr.GetValue(0, 8, endian)));
                        // Both axes take the first delta, so a region without a second delta still
                        // gets square spacing.
                        image.PixelSpacing[0] = image.PixelSpacing[1] = br.ReadDouble() * 10;
                        br.Close();
                    }
                    else if (dr.Tag == 0x18602E && image.PixelSpacing != null && groupLength == 3 && elementLength == 3)
                    {
                        BinaryReader br = new BinaryReader(new MemoryStream(dr.GetValue(0, 8, endian)));
                        image.PixelSpacing[1] = br.ReadDouble() * 10;
                        br.Close();
                    }
                }
                else
                {
                    switch (dr.Tag)
                    {
                        case 0x280002: image.SamplesPerPixel = dr.ToUInt16(); break;
                        case 0x280004: image.PhotometricInterpretation = dr.ToString(); break;
                        case 0x280006: image.PlanarConfiguration = dr.ToUInt16(); break;
                        // int.Parse throws on text that is not a whole number. Empty text keeps
                        // the default of 1.
                        case 0x280008: if (dr.ToString() != "") image.NumberOfFrames = int.Parse(dr.ToString()); break;
                        // Values shorter than 4 bytes leave FrameIncrementPointer at 0.
                        case 0x280009:
                            if (dr.Length >= 4)
                            {
                                byte[] ft = dr.GetValue(0, 4);
                                // For "1.2.840.10008.1.2.2" the bytes are used in the order
                                // stored. Otherwise each 16-bit half is swapped: bytes 18 00 63 10
                                // give 0x00181063.
                                if (image.GetDicomSet().TransferSyntaxUID == "1.2.840.10008.1.2.2")
                                    image.FrameIncrementPointer = (uint)(ft[0] * 0x1000000 + ft[1] * 0x10000 + ft[2] * 0x100 + ft[3]);
                                else
                                    image.FrameIncrementPointer = (uint)(ft[1] * 0x1000000 + ft[0] * 0x10000 + ft[3] * 0x100 + ft[2]);
                            }
                            break;
                        case 0x200037:
                            // Values are split on backslash. Anything other than exactly six
                            // values leaves ImageOrientation null, and a value that fails to parse
                            // becomes 0.
                            string[] ims = dr.ToString().Split('\\');
                            if (ims.Length == 6)
                            {
                                image.ImageOrientation = new double[6];
                                double.TryParse(ims[0], out image.ImageOrientation[0]);
                                double.TryParse(ims[1], out image.ImageOrientation[1]);
                                double.TryParse(ims[2], out image.ImageOrientation[2]);
                                double.TryParse(ims[3], out image.ImageOrientation[3]);
                                double.TryParse(ims[4], out image.ImageOrientation[4]);
                                double.TryParse(ims[5], out image.ImageOrientation[5]);
                            }
                            break;
                        case 0x200032:
                            // Exactly three values are required, otherwise ImagePosition stays
                            // null.
                            string[] imp = dr.ToString().Split('\\');
                            if (imp.Length == 3)
                            {
                                image.ImagePosition = new double[3];
                                double.TryParse(imp[0], out image.ImagePosition[0]);
                                double.TryParse(imp[1], out image.ImagePosition[1]);
                                double.TryParse(imp[2], out image.ImagePosition[2]);
                            }
                            break;
                        case 0x181063: if (dr.ToString() != "") double.TryParse(dr.ToString(), out image.FrameTime); break;
                        case 0x181065:
                            if (dr.ToString() != "")
                            {
                                string[] ft = dr.ToString().Split('\\');
                                // The array size follows the number of backslash-separated values.
                                // An unparsable entry becomes 0.
                                image.FrameTimeVector = new double[ft.Length];
                                for (int i = 0; i < ft.Length; i++)
                                    double.TryParse(ft[i], out image.FrameTimeVector[i]);
                            }
                            break;
                        case 0x181066: if (dr.ToString() != "") double.TryParse(dr.ToString(), out image.FrameDelay); break;
                        // Both tags set spacing the same way. The order is reversed, so "0.5\0.25"
                        // gives PixelSpacing[0] = 0.25 and PixelSpacing[1] = 0.5.
                        case 0x181164:
                        case 0x280030:
                            if (dr.ToString() != "")
                            {
                                ims = dr.ToString().Split('\\');
                                if (ims.Length == 2)
                                {
                                    image.PixelSpacing = new double[2];
                                    double.TryParse(ims[1], out image.PixelSpacing[0]);
                                    double.TryParse(ims[0], out image.PixelSpacing[1]);
                                }
                            }
                            break;
                        // A defined-length element under this tag is relabelled as SQ, so the
                        // expansion step further down parses its bytes into rows.
                        case 0x186011:
                            if (dr.Length > 0 && dr.Length < uint.MaxValue && dr.VR != "SQ")
                                dr.VR = "SQ";
                            break;
                        case 0x280010: image.Rows = dr.ToUInt16(); break;
                        case 0x280011: image.Columns = dr.ToUInt16(); break;
                        case 0x280012: image.Planes = dr.ToUInt16(); break;
                        case 0x280100: image.BitsAllocated = dr.ToUInt16(); break;
                        // Rounding up means a stored value of 14 becomes 16. GetPixelData relies
                        // on HighBit, not on this field.
                        case 0x280101:
                            image.BitsStored = dr.ToUInt16();
                            if (image.BitsStored > 12)
                                image.BitsStored = 16;
                            break;
                        case 0x280102:
                            image.HighBit = dr.ToUInt16();
                            if (image.HighBit > 11)
                                image.HighBit = 15;
                            break;
                        case 0x280103: image.PixelRepresentation = dr.ToUInt16(); break;
                        case 0x280106: image.SmallestImagePixelValue = dr.ToUInt16(); break;
                        case 0x280107: image.LargestImagePixelValue = dr.ToUInt16(); break;
                        // Each table takes the element's whole length. The indexer expects at
                        // least 512 bytes per table, since it reads pairs for 256 entries.
                        case 0x281201: image.RedPalette = dr.GetValue(0, (int)dr.Length); break;
                        case 0x281202: image.GreenPalette = dr.GetValue(0, (int)dr.Length); break;
                        case 0x281203: image.BluePalette = dr.GetValue(0, (int)dr.Length); break;
                        // An undefined length (uint.MaxValue) means fragments follow, so the state
                        // machine is started. A defined non-zero length means the row itself holds
                        // all frames.
                        case 0x7FE00010:
                            if (dr.Length == uint.MaxValue) sequence = 0x7FE00010;
                            else if (dr.Length != 0)
                                image.pixelData.Add(dr);
                            break;
                        case 0x281050:
                            if (dr.ToString() != "")
                            {
                                string[] ics = dr.ToString().Split('\\');
                                image.WindowCenter = new double[ics.Length];
                                for (int i = 0; i < ics.Length; i++)
                                    double.TryParse(ics[i], out image.WindowCenter[i]);
                            }
                            break;
                        case 0x281051:
                            if (dr.ToString() != "")
                            {
                                string[] ics = dr.ToString().Split('\\');
                                image.WindowWidth = new double[ics.Length];
                                for (int i = 0; i < ics.Length; i++)
                                    double.TryParse(ics[i], out image.WindowWidth[i]);
                            }
                            break;
                        case 0x281052: if (dr.ToString() != "") double.TryParse(dr.ToString(), out image.RescaleIntercept); break;
                        case 0x281053: if (dr.ToString() != "") double.TryParse(dr.ToString(), out image.RescaleSlope); break;
                        case 0x280120: image.PixelPaddingValue = dr.ToInt16(); break;
                    }

                    // GroupNumber >> 8 == 0x60 matches the overlay groups 0x6000 to 0x60FF.
                    if (dr.GroupNumber >> 8 == 0x60 && image.OverlayData == null)
                    {
                        switch (dr.ElementNumber)
                        {
                            case 0x100: image.OverlayBitsAllocated = dr.ToUInt16(); break;
                            case 0x3000: image.OverlayData = dr.GetValue(0, (int)dr.Length); break;
                            case 0x10: image.OverlayRows = dr.ToUInt16(); break;
                            case 0x11: image.OverlayColumns = dr.ToUInt16(); break;
                            case 0x50:
                                // The array is created even when the length is not 4, leaving both
                                // offsets at 0, which GetRawData turns into -1.
                                image.OverlayOrigin = new ushort[2];
                                if (dr.Length == 4)
                                {
                                    byte[] buffer = dr.GetValue(0, 4);
                                    // Read as little-endian 16-bit pairs. For
                                    // "1.2.840.10008.1.2.2" the bytes are swapped back after the
                                    // loop.
                                    image.OverlayOrigin[0] = (ushort)(buffer[0] + buffer[1] * 256);
                                    image.OverlayOrigin[1] = (ushort)(buffer[2] + buffer[3] * 256);
                                }
                                break;
                        }
                    }
                }

                // A defined-length item whose contents were kept as raw bytes is parsed into rows.
                // The rows are inserted right after it, the item becomes an undefined-length item
                // row, and a closing 0xFFFEE00D row follows the contents. The depth counting below
                // then treats every nesting the same way. sequence >= 0 keeps pixel fragments from
                // being parsed.
                if (sequence >= 0 && dr.Tag == 0xFFFEE000 && dr.Length > 0 && dr.Length < uint.MaxValue)
                {
                    DicomSet items = DicomSet.FromStream(new MemoryStream(dr.GetValue(0, (int)dr.Length, endian)), endian);
                    // When parsing fails the row is left as it was and no depth change follows
                    // from it.
                    if (items != null)
                    {
                        for (int i = 0; i < items.Count; i++)
                            ds.Insert(n + i + 1, items[i]);
                        // dr is reassigned here, so the depth step below sees uint.MaxValue and
                        // increases the depth before the inserted rows are read.
                        ds[n] = dr = new DicomRow(0xFFFEE000, "", 0xFFFFFFFF);
                        ds.Insert(n + items.Count + 1, new DicomRow(0xFFFEE00D, "", 0));
                    }
                }
                else if (dr.VR == "SQ" && dr.Length > 0 && dr.Length < uint.MaxValue)
                {
                    DicomSet items = DicomSet.FromStream(new MemoryStream(dr.GetValue(0, (int)dr.Length, endian)), endian);
                    if (items != null)
                    {
                        for (int i = 0; i < items.Count; i++)
                            ds.Insert(n + i + 1, items[i]);
                        ds[n] = dr = new DicomRow(dr.Tag, "SQ", 0xFFFFFFFF);
                        ds.Insert(n + items.Count + 1, new DicomRow(0xFFFEE0DD, "", 0));
                    }
                }

                // The pixel header was seen on this same pass. The next item row is skipped as the
                // offset table, and each later non-empty item is stored as a fragment. The first
                // other row ends the pixel data and returns to top level.
                if (sequence == 0x7FE00010)
                {
                    sequence = -1;
                }
                else if (sequence == -1 && dr.Tag == 0xFFFEE000)
                {
                    sequence = -2;
                }
                else if (sequence == -2 && dr.Tag == 0xFFFEE000 && dr.Length > 0 && dr.Length < uint.MaxValue)
                {
                    image.pixelData.Add(dr);
                }
                else if (sequence == -2)
                {
                    sequence = 0;
                }
                else if (dr.Tag == 0xFFFEE00D || dr.Tag == 0xFFFEE0DD)
                {
                    sequence--;
                }
                else if (sequence >= 0 && dr.Length == uint.MaxValue)
                {
                    sequence++;
                }
            }

            // These values were read as if little-endian, so each is byte-swapped for
            // "1.2.840.10008.1.2.2": 0x0100 becomes 0x0001.
            if (image.OverlayData != null && image.TransferSyntax == "1.2.840.10008.1.2.2")
            {
                image.OverlayRows = (ushort)((image.OverlayRows << 8) + (image.OverlayRows >> 8));
                image.OverlayColumns = (ushort)((image.OverlayColumns << 8) + (image.OverlayColumns >> 8));
                image.OverlayOrigin[0] = (ushort)((image.OverlayOrigin[0] << 8) + (image.OverlayOrigin[0] >> 8));
                image.OverlayOrigin[1] = (ushort)((image.OverlayOrigin[1] << 8) + (image.OverlayOrigin[1] >> 8));
                image.OverlayBitsAllocated = (ushort)((image.OverlayBitsAllocated << 8) + (image.OverlayBitsAllocated >> 8));
            }
            // The default window covers 0 to twice the value of the sign bit. With HighBit 11 that
            // is center 2048 and width 4096, and with 15 it is 32768 and 65536.
            if (image.PhotometricInterpretation.StartsWith("MONOCHROME") && image.WindowCenter == null)
            {
                image.WindowCenter = new double[] { 1 << image.HighBit };
                image.WindowWidth = new double[] { image.WindowCenter[0] * 2 };
            }
            // A dataset without any stored pixel row gives null instead of an empty set.
            if (image.pixelData.Count > 0)
                return image;
            return null;
        }

        /// <summary>
        /// GDI+ is tried first, and any exception means the file is handed to the DICOM parser
        /// instead. The collection initializer adds the opened bitmap to List as frame 0.
        /// </summary>
        public static ImageSet FromFile(String path)
        {
            Bitmap bitmap;
            try { bitmap = new Bitmap(path); }
            catch { bitmap = null; }
            if (bitmap != null)
                return new ImageSet() { List = { bitmap } };

            DicomSet ds = DicomSet.FromFile(path);
            if (ds != null) return FromDicomSet(ds);
            return null;
        }

        public DicomSet GetDicomSet()
        {
            return dicomSet;
        }

        /// <summary>
        /// Decodes the frame and converts it in one step. Any overlay is already burned into the
        /// raw bytes.
        /// </summary>
        public int[] GetPixelData(int index)
        {
            byte[] rawData = GetRawData(index);
            return GetPixelData(index, rawData);
        }

        /// <summary>
        /// Returns null for images that are not monochrome, for a null buffer, and for an index at
        /// or beyond Count. The frame's bitmap must therefore already be in List, which the indexer
        /// does before it calls ResetGray.
        /// </summary>
        public int[] GetPixelData(int index, byte[] rawData)
        {
            if (!PhotometricInterpretation.StartsWith("MONOCHROME") || index >= Count || rawData == null) return null;

            int i, j, k;
            // The row length is rounded up to a multiple of 4 to match the 8bpp bitmap stride: 510
            // columns give 512. Padding entries stay 0 until rescale.
            int step = (Columns * SamplesPerPixel + 3) & ~3;
            int[] pixels = new int[step * Rows];

            // Samples over 8 bits are read as two bytes with the low byte first, and the high byte
            // is shifted left by 8.
            if (BitsAllocated > 8)
            {
                for (j = 0; j < Rows; j++)
                    for (i = 0; i < Columns; i++)
                        pixels[j * step + i] = rawData[(j * Columns + i) * 2] + (rawData[(j * Columns + i) * 2 + 1] << 8);
            }
            else
            {
                for (j = 0; j < Rows; j++)
                    for (i = 0; i < Columns; i++)
                        pixels[j * step + i] = rawData[j * Columns + i];
            }
            // When bit HighBit is set, the value is sign-extended. With HighBit 11, 0xFFF becomes
            // -((0xFFF ^ 0xFFF) + 1) = -1, and 0x800 becomes -2048.
            if (PixelRepresentation == 1)
            {
                for (k = 0; k < pixels.Length; k++)
                    if ((pixels[k] & (1 << HighBit)) != 0)
                        pixels[k] = -((pixels[k] ^ ((1 << (HighBit + 1)) - 1)) + 1);
            }
            // Uses slope × value + intercept, truncated toward zero. With slope 1 and intercept
            // -1024, 1000 becomes -24. Padding entries also become the intercept.
            if (RescaleIntercept != 0 || RescaleSlope != 1)
            {
                for (k = 0; k < pixels.Length; k++)
                    pixels[k] = (int)(pixels[k] * RescaleSlope + RescaleIntercept);
            }
            return pixels;
        }

        /// <summary>
        /// Returns one frame's bytes in the layout the indexer expects. It can change
        /// PhotometricInterpretation, PlanarConfiguration and the overlay size fields as a side
        /// effect.
        /// </summary>
        public byte[] GetRawData(int index)
        {
            int i, j, k;
            // Native frame length: for 512×512, one sample and 2 bytes, each frame is 524288
            // bytes, so frame 3 starts at offset 1572864.
            int size = Rows * Columns * SamplesPerPixel * ((BitsAllocated + 7) / 8);
            int step = (Columns * SamplesPerPixel + 3) & ~3;
            byte[] data = null;

            // Native syntaxes slice the single pixel row. The endian flag given to GetValue
            // matches the flag FromDicomSet used for the same syntax.
            if (TransferSyntax == "1.2.840.10008.1.2")
                data = pixelData[0].GetValue(index * size, size);
            else if (TransferSyntax == "1.2.840.10008.1.2.1")
                data = pixelData[0].GetValue(index * size, size, 1);
            else if (TransferSyntax == "1.2.840.10008.1.2.2")
                data = pixelData[0].GetValue(index * size, size, 2);
            else if (TransferSyntax == "1.2.840.10008.1.2.4.50")
            {
                // Normally fragment index is frame index. When there is one frame but several
                // fragments, the loop below joins all of them, including fragment 0, and replaces
                // this value.
                data = pixelData[index].GetValue(0, (int)pixelData[index].Length, 1);
                if (NumberOfFrames == 1 && pixelData.Count > 1)
                {   // A single frame may come in several fragments
                    MemoryStream ms = new MemoryStream();
                    for (i = 0; i < pixelData.Count; i++)
                    {
                        data = pixelData[i].GetValue(0, (int)pixelData[i].Length, 1);
                        ms.Write(data, 0, data.Length);
                    }
                    data = ms.ToArray();
                    ms.Close();
                }
                // GDI+ decodes the byte stream. Locking as Format24bppRgb gives B, G, R bytes per
                // pixel, with each row padded to a multiple of 4.
                Bitmap bitmap = new Bitmap(new MemoryStream(data));
                BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, (int)Columns, (int)Rows), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

                data = new byte[bitmapData.Stride * Rows];
                System.Runtime.InteropServices.Marshal.Copy(bitmapData.Scan0, data, 0, data.Length);

                bitmap.UnlockBits(bitmapData);
                // Changing the field makes this frame, and every later frame and call, take the
                // BGR branch of the indexer. GetPixelData then returns null for this set.
                PhotometricInterpretation = "BGR";
                bitmap.Dispose();
            }
            else if (TransferSyntax == "1.2.840.10008.1.2.4.51" || TransferSyntax == "1.2.840.10008.1.2.4.57" || TransferSyntax == "1.2.840.10008.1.2.4.70"
                || TransferSyntax == "1.2.840.10008.1.2.4.90" || TransferSyntax == "1.2.840.10008.1.2.4.91" || TransferSyntax == "1.2.840.10008.1.2.4.92" || TransferSyntax == "1.2.840.10008.1.2.4.93" || TransferSyntax == "1.2.840.10008.1.2.4.94" || TransferSyntax == "1.2.840.10008.1.2.4.95")
            {
                // Same fragment rule as the branch above: the first fragment is written first and
                // the rest are appended in order.
                data = pixelData[index].GetValue(0, (int)pixelData[index].Length, 1);
                if (NumberOfFrames == 1 && pixelData.Count > 1)
                {
                    MemoryStream ms = new MemoryStream();
                    ms.Write(data, 0, data.Length);
                    for (i = 1; i < pixelData.Count; i++)
                    {
                        data = pixelData[i].GetValue(0, (int)pixelData[i].Length, 1);
                        ms.Write(data, 0, data.Length);
                    }
                    data = ms.ToArray();
                    ms.Close();
                }

                // The native decoder needs unmanaged memory, so the bytes are copied into an
                // HGlobal block and freed once the output has been copied back.
                IntPtr pb_in = System.Runtime.InteropServices.Marshal.AllocHGlobal(data.Length);
                System.Runtime.InteropServices.Marshal.Copy(data, 0, pb_in, data.Length);
                IntPtr pb_out = GetRawData(pb_in, (uint)data.Length);
                // Three-sample output is expected with padded rows (step per row). Otherwise rows
                // are packed. If the decoder returns zero, the buffer stays all zeros.
                if (SamplesPerPixel == 3) data = new byte[step * Rows];
                else data = new byte[Columns * Rows * ((BitsAllocated + 7) / 8)];
                if (pb_out != System.IntPtr.Zero)
                    System.Runtime.InteropServices.Marshal.Copy(pb_out, data, 0, data.Length);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(pb_in);
                MemFree(pb_out);

                // Rows are reversed top to bottom by swapping row i with row Rows-1-i through a
                // one-row buffer. When Rows is odd, the middle row stays in place.
                if (SamplesPerPixel == 3)
                {
                    byte[] buffer = new byte[step];
                    for (i = 0; i < Rows / 2; i++)
                    {
                        Array.Copy(data, step * i, buffer, 0, step);
                        Array.Copy(data, step * (Rows - i - 1), data, step * i, step);
                        buffer.CopyTo(data, step * (Rows - i - 1));
                    }
                    PhotometricInterpretation = "BGR";
                }
            }
            else if (TransferSyntax == "1.2.840.10008.1.2.5")
            {
                // One segment per byte of each sample, most significant first; samples stay in planes.
                int bytes = (BitsAllocated + 7) / 8;
                // Output is planar, with each sample plane holding Columns×Rows samples of `bytes`
                // bytes each.
                data = new byte[Columns * Rows * SamplesPerPixel * bytes];
                byte[] buffer = pixelData[index].GetValue(0, (int)pixelData[index].Length, 1);
                for (i = 0; i < SamplesPerPixel * bytes; i++)
                {
                    // The header holds 32-bit little-endian values, and segment i's offset is at
                    // byte (i + 1) × 4. With 16-bit data, segment 0 fills byte 1 of each sample
                    // and segment 1 fills byte 0. For 8-bit RGB, segment 2 fills the plane
                    // starting at 2×Columns×Rows.
                    j = BitConverter.ToInt32(buffer, (i + 1) * 4);
                    for (k = 0; j < buffer.Length && k < Columns * Rows; j++)
                    {
                        // Count 0 to 127 copies the next count + 1 bytes literally, so 2 copies 3
                        // bytes. Count -1 to -127 repeats the next byte 1 - count times, so -3
                        // writes 4 copies. -128 is skipped. A segment stops at the end of the
                        // buffer or once it has filled Columns×Rows samples.
                        sbyte count = (sbyte)buffer[j];
                        if (count >= 0 && count <= 127)
                        {
                            while (count-- >= 0)
                                data[((i / bytes) * Columns * Rows + k++) * bytes + bytes - 1 - i % bytes] = buffer[++j];
                        }
                        else if (count >= -127 && count <= -1)
                        {
                            j++;
                            while (count++ <= 0)
                                data[((i / bytes) * Columns * Rows + k++) * bytes + bytes - 1 - i % bytes] = buffer[j];
                        }
                    }
                }
                // Marks the decoded data as planar so the RGB and BGR branches of the indexer read
                // it plane by plane.
                PlanarConfiguration = 1;
            }
            if (OverlayData != null)
            {
                // A zero overlay size falls back to the image size, and this fallback is written
                // back to the fields.
                if (OverlayRows == 0) OverlayRows = Rows;
                if (OverlayColumns == 0) OverlayColumns = Columns;

                int hOrigin = 0;
                int vOrigin = 0;
                if (OverlayOrigin != null)
                {
                    hOrigin = OverlayOrigin[0] - 1;
                    vOrigin = OverlayOrigin[1] - 1;
                }
                // Every byte of a marked pixel is set to 255, so a 16-bit monochrome pixel becomes
                // 65535.
                int overlayStep = SamplesPerPixel * ((BitsAllocated + 7) / 8);
                for (j = 0; j < OverlayRows; j++)
                {
                    for (i = 0; i < OverlayColumns; i++)
                    {
                        // Overlay bits are numbered from the least significant bit of each byte.
                        // With one bit per pixel, row 0 column 10 is bit 2 of byte 1.
                        int location = (j * OverlayColumns + i) * OverlayBitsAllocated;
                        Byte bit = (Byte)(OverlayData[location / 8] >> location % 8);
                        if ((bit & 1) == 1)
                        {
                            location = ((vOrigin + j) * Columns + hOrigin + i) * overlayStep;
                            // Writing stops at the end of data, so an overlay extending past the
                            // image is cut off instead of raising an error.
                            for (k = 0; k++ < overlayStep && location < data.Length; )
                                data[location++] = 255;
                        }
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Does nothing when GetPixelData returns null, which covers images that are not
        /// monochrome.
        /// </summary>
        public void ResetGray(int index, byte[] rawData)
        {
            int[] pixelData = GetPixelData(index, rawData);

            if (pixelData != null)
                ResetGray(index, pixelData);
        }

        /// <summary>
        /// The grey range is chosen in this order: an explicit window with a positive width, then a
        /// differing stored minimum and maximum, then a scan of the data itself.
        /// </summary>
        public void ResetGray(int index, int[] data)
        {
            int low, high, i;
            byte[] toColorBuffer = new byte[data.Length];
            if (WindowCenter != null && WindowWidth != null && WindowWidth[0] > 0)
            {
                // Center 40 and width 400 give a range of -160 to 240.
                low = (int)(WindowCenter[0] - WindowWidth[0] / 2);
                high = (int)(WindowCenter[0] + WindowWidth[0] / 2);
            }
            else if (LargestImagePixelValue != SmallestImagePixelValue)
            {
                if (PixelRepresentation == 0)
                {
                    low = SmallestImagePixelValue;
                    high = LargestImagePixelValue;
                }
                else
                {
                    // For signed pixels the stored ushort bit patterns are read as Int16, so
                    // 0xFC18 becomes -1000.
                    low = (Int16)SmallestImagePixelValue;
                    high = (Int16)LargestImagePixelValue;
                }
            }
            else
            {
                // The scan starts with low at 65535 and high at -65535. Padding entries in each
                // row take part in the scan.
                low = System.UInt16.MaxValue;
                high = -System.UInt16.MaxValue;
                for (i = 0; i < data.Length; i++)
                {
                    if (data[i] < low) low = data[i];
                    if (data[i] > high) high = data[i];
                }
            }

            // Bitmap.Palette returns a copy, so the edited palette has to be assigned back for it
            // to take effect. MONOCHROME2 ramps from black to white, and every other
            // interpretation ramps from white to black.
            ColorPalette cp = this[index].Palette;
            if (PhotometricInterpretation == "MONOCHROME2")
            {
                for (i = 0; i < 256; i++)
                    cp.Entries[i] = Color.FromArgb(i, i, i);
            }
            else
            {
                for (i = 0; i < 256; i++)
                    cp.Entries[i] = Color.FromArgb(255 - i, 255 - i, 255 - i);
            }
            this[index].Palette = cp;

            // A bitmap whose width and height do not match Columns and Rows, as after an earlier
            // 90-degree turn, is rotated by 90 degrees so the lock rectangle fits.
            if (this[index].Width != Columns || this[index].Height != Rows)
                this[index].RotateFlip(RotateFlipType.Rotate90FlipNone);

            BitmapData bpp = this[index].LockBits(new System.Drawing.Rectangle(0, 0, (int)Columns, (int)Rows), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
            // The buffer has one byte per entry of data, step × Rows in total, which matches the
            // 8bpp stride. With the range -160 to 240, the value 40 maps to 200 × 256 / 400 = 128.
            for (i = 0; i < toColorBuffer.Length; i++)
            {
                if (data[i] <= low)
                    toColorBuffer[i] = 0;
                else if (data[i] >= high)
                    toColorBuffer[i] = 255;
                else
                    toColorBuffer[i] = (byte)((data[i] - low) * 256 / (high - low));
            }
            Marshal.Copy(toColorBuffer, 0, bpp.Scan0, toColorBuffer.Length);
            this[index].UnlockBits(bpp);

            if (FlipX) this[index].RotateFlip(RotateFlipType.RotateNoneFlipX);
            // Rotate180FlipX gives the same result as a vertical flip.
            if (FlipY) this[index].RotateFlip(RotateFlipType.Rotate180FlipX);
            if (Rotate == 90) this[index].RotateFlip(RotateFlipType.Rotate90FlipNone);
            else if (Rotate == 180) this[index].RotateFlip(RotateFlipType.Rotate180FlipNone);
            else if (Rotate == 270) this[index].RotateFlip(RotateFlipType.Rotate270FlipNone);
        }

        /// <summary>
        /// this[index] can decode and build the frame. Coordinates are split on ',' or ';', and
        /// Int32.Parse throws on a value that is not a whole number. LINE takes x1,y1,x2,y2.
        /// RECTANGLE and ELLIPSE take x,y,width,height. ARC and PIE add a start angle and a sweep
        /// angle. STRING takes x,y.
        /// </summary>
        public void SetAnnotation(int index, Annotation ann)
        {
            Image image = this[index];
            String[] coordinates;
            int i;
            Graphics graphics;
            if (image != null)
            {
                coordinates = ann.Coordinates.Split(',', ';');
                graphics = Graphics.FromImage(image);
                switch (ann.Name.ToUpper())
                {
                    case "LINE":
                        if (coordinates.Length >= 4)
                            graphics.DrawLine(ann.Pen, new Point(Int32.Parse(coordinates[0]), Int32.Parse(coordinates[1])), new Point(Int32.Parse(coordinates[2]), Int32.Parse(coordinates[3])));
                        break;
                    case "LINES":
                        if (coordinates.Length >= 4)
                        {
                            // Coordinates are paired in order, and a trailing odd value is ignored
                            // because of Length / 2.
                            Point[] points = new Point[coordinates.Length / 2];
                            for (i = 0; i < points.Length; i++)
                                points[i] = new Point(Int32.Parse(coordinates[i * 2]), Int32.Parse(coordinates[i * 2 + 1]));
                            graphics.DrawLines(ann.Pen, points);
                        }
                        break;
                    case "RECTANGLE":
                        if (coordinates.Length >= 4)
                            graphics.DrawRectangle(ann.Pen, Int32.Parse(coordinates[0]), Int32.Parse(coordinates[1]), Int32.Parse(coordinates[2]), Int32.Parse(coordinates[3]));
                        break;
                    case "POLYGON":
                        if (coordinates.Length >= 4)
                        {
                            Point[] points = new Point[coordinates.Length / 2];
                            for (i = 0; i < points.Length; i++)
                                points[i] = new Point(Int32.Parse(coordinates[i * 2]), Int32.Parse(coordinates[i * 2 + 1]));
                            graphics.DrawPolygon(ann.Pen, points);
                        }
                        break;
                    case "ELLIPSE":
                        if (coordinates.Length >= 4)
                            graphics.DrawEllipse(ann.Pen, Int32.Parse(coordinates[0]), Int32.Parse(coordinates[1]), Int32.Parse(coordinates[2]), Int32.Parse(coordinates[3]));
                        break;
                    case "ARC":
                        if (coordinates.Length >= 6)
                            graphics.DrawArc(ann.Pen, Int32.Parse(coordinates[0]), Int32.Parse(coordinates[1]), Int32.Parse(coordinates[2]), Int32.Parse(coordinates[3]), Int32.Parse(coordinates[4]), Int32.Parse(coordinates[5]));
                        break;
                    case "PIE":
                        if (coordinates.Length >= 6)
                            graphics.DrawPie(ann.Pen, Int32.Parse(coordinates[0]), Int32.Parse(coordinates[1]), Int32.Parse(coordinates[2]), Int32.Parse(coordinates[3]), Int32.Parse(coordinates[4]), Int32.Parse(coordinates[5]));
                        break;
                    case "STRING":
                        if (coordinates.Length >= 2)
                            graphics.DrawString(ann.Text, ann.Font, ann.Brush, Single.Parse(coordinates[0]), Single.Parse(coordinates[1]));
                        break;
                }
                graphics.Dispose();
            }
        }

        public void SetAnnotation(int index, String path)
        {
            // Reads a loose tag file using the system's default encoding, then draws each shape
            // element found inside an ANNOTATION element onto the frame.
            StreamReader reader = new StreamReader(path, System.Text.Encoding.Default);
            String xml = reader.ReadToEnd();
            reader.Close();

            Annotation ann = new Annotation();
            String name = null;
            String value = null;
            String buffer = "";
            Char[] parser = { ',', ';', ' ', '\t', '\r', '\n' };
            int sequence = 0;
            String[] attributes;
            int i = 0;
            // A tag's text is gathered until '>' and becomes name. The text after it is gathered
            // until the next '<' and becomes value. With "<LINE>10,10,50,50</LINE>", name "LINE"
            // and value "10,10,50,50" are processed when the '<' of the closing tag is reached.
            // Quoted text is copied without its quotes.
            for (int j = 0; j < xml.Length; j++)
            {
                switch (xml[j])
                {
                    case '"':
                        for (j = j + 1; j < xml.Length && xml[j] != '"'; j++)
                            buffer += xml[j];
                        break;
                    case '\'':
                        for (j = j + 1; j < xml.Length && xml[j] != '\''; j++)
                            buffer += xml[j];
                        break;
                    case '<':
                        if (name != null) value = buffer;
                        buffer = "";
                        break;
                    case '>':
                        if (buffer != "") name = buffer;
                        buffer = "";
                        break;
                    default:
                        buffer += xml[j];
                        break;
                }

                // Nothing is processed until a tag and the content following it are both known.
                if (name == null || value == null) continue;

                // Only the first word of a tag is used, so anything else written inside the tag is
                // ignored. buffer is used here as scratch space and is cleared at the end of the
                // pass.
                buffer = name.Split(parser, 2)[0].ToUpper();
                // Only elements nested inside an ANNOTATION element take effect. Its closing tag
                // lowers the counter again.
                if (buffer == "ANNOTATION")
                {
                    sequence++;
                }
                else if (sequence > 0)
                {
                    switch (buffer)
                    {
                        case "/ANNOTATION":
                            sequence--;
                            break;
                        case "FONT":
                            // Value "Arial,12,bold" sets the font. Each recognised style builds a
                            // new font, so only the last style listed applies.
                            attributes = value.Split(',', ';');
                            if (attributes.Length >= 2)
                            {
                                ann.Font = new Font(attributes[0].Trim('\'', '"', ' '), Single.Parse(attributes[1].Trim('\'', '"', ' ')));
                                for (i = 2; i < attributes.Length; i++)
                                {
                                    buffer = attributes[i].Trim('\'', '"', ' ').ToUpper();
                                    if (buffer == "BOLD")
                                        ann.Font = new Font(attributes[0].Trim('\'', '"', ' '), Single.Parse(attributes[1].Trim('\'', '"', ' ')), FontStyle.Bold);
                                    else if (buffer == "ITALIC")
                                        ann.Font = new Font(attributes[0].Trim('\'', '"', ' '), Single.Parse(attributes[1].Trim('\'', '"', ' ')), FontStyle.Italic);
                                    else if (buffer == "UNDERLINE")
                                        ann.Font = new Font(attributes[0].Trim('\'', '"', ' '), Single.Parse(attributes[1].Trim('\'', '"', ' ')), FontStyle.Underline);
                                }
                            }
                            break;
                        case "BRUSH":
                            attributes = value.Split(',', ';');
                            // Value "color[,width]". The color is looked up by name through
                            // Color.FromName and applied to both the pen and the brush, and the
                            // brush must be a SolidBrush.
                            ann.Pen.Color = Color.FromName(attributes[0].Trim('\'', '"', ' '));
                            ((SolidBrush)ann.Brush).Color = Color.FromName(attributes[0].Trim('\'', '"', ' '));
                            if (attributes.Length >= 2)
                                ann.Pen.Width = Single.Parse(attributes[1].Trim('\'', '"', ' '));
                            break;
                        default:
                            // Closing tags of shape elements are ignored. Any other tag name is
                            // passed on as a shape name.
                            if (buffer.StartsWith("/")) break;
                            ann.Name = buffer;
                            // Coordinates and text are split at the first backslash, so
                            // "20,30\Hello" draws "Hello" at (20, 30).
                            i = value.IndexOf('\\');
                            if (i >= 0)
                            {
                                ann.Coordinates = value.Substring(0, i);
                                ann.Text = value.Substring(i + 1);
                            }
                            else
                            {
                                ann.Coordinates = value;
                                ann.Text = "";
                            }
                            SetAnnotation(index, ann);
                            break;
                    }
                }
                // All three are reset so that the next tag starts clean. buffer also has to be
                // cleared because the scratch use above left a tag name in it.
                name = null;
                value = null;
                buffer = "";
            }
            // A single Annotation is used for the whole file, so font and brush settings carry
            // over to later shapes until it is disposed here.
            ann.Dispose();
        }

        public Bitmap this[int index]
        {
            get
            {
                int size = Rows * Columns * SamplesPerPixel * ((BitsAllocated + 7) / 8);
                // A stored bitmap wider than 4 pixels is returned as it is. The frame is refused
                // when it is at or beyond NumberOfFrames, or when it has no fragment of its own
                // and the single pixel row is too short to hold it.
                if (index < List.Count && ((Bitmap)List[index]).Width > 4)
                    return (Bitmap)List[index];
                else if (index >= NumberOfFrames || (index >= pixelData.Count && pixelData[0].Length < (index + 1) * size))
                    return null;
                Bitmap bitmap = null;
                int step = (Columns * SamplesPerPixel + 3) & ~3;
                // Builds every missing frame from List.Count up to index in order, so List
                // positions keep matching frame numbers. Asking for frame 5 of an empty set builds
                // frames 0 to 5 and returns frame 5.
                for (int n = index < List.Count ? index : List.Count; n <= index; n++)
                {
                    int i, j, k;
                    byte[] data = GetRawData(n);
                    // Stops building when a frame cannot be decoded.
                    if (data == null) break;

                    if (PhotometricInterpretation == "MONOCHROME1" || PhotometricInterpretation == "MONOCHROME2")
                    {
                        bitmap = new Bitmap(Columns, Rows, PixelFormat.Format8bppIndexed);
                        if (Invert == true)
                        {   // Inverts once: the flag is taken, so the next frame or call keeps the interpretation
                            if (PhotometricInterpretation == "MONOCHROME1")
                                PhotometricInterpretation = "MONOCHROME2";
                            else
                                PhotometricInterpretation = "MONOCHROME1";
                            Invert = false;
                        }
                        // The bitmap must be placed in List before ResetGray runs, because
                        // ResetGray and GetPixelData look the frame up by index. An older bitmap
                        // at this position is disposed first.
                        if (n < List.Count)
                        {
                            ((Bitmap)List[n]).Dispose();
                            List[n] = bitmap;
                            ResetGray(n, data);
                        }
                        else
                        {
                            k = List.Add(bitmap);
                            ResetGray(k, data);
                        }
                    }
                    else if (PhotometricInterpretation == "RGB")
                    {
                        byte[] buffer;
                        // With planar data, R is read at k, G at Columns×Rows + k and B at
                        // 2×Columns×Rows + k. They are written in B, G, R order because 24bpp
                        // bitmaps store blue first.
                        if (PlanarConfiguration == 1 && SamplesPerPixel == 3)
                        {
                            buffer = new byte[step * Rows];
                            for (j = 0; j < Rows; j++)
                            {
                                for (i = 0; i < Columns; i++)
                                {
                                    k = j * Columns + i;
                                    buffer[j * step + i * SamplesPerPixel] = data[Columns * Rows * 2 + k];
                                    buffer[j * step + i * SamplesPerPixel + 1] = data[Columns * Rows + k];
                                    buffer[j * step + i * SamplesPerPixel + 2] = data[k];
                                }
                            }
                        }
                        else if (SamplesPerPixel == 3)
                        {
                            buffer = new byte[step * Rows];
                            for (j = 0; j < Rows; j++)
                            {
                                for (i = 0; i < Columns; i++)
                                {
                                    buffer[j * step + i * SamplesPerPixel] = data[(j * Columns + i) * SamplesPerPixel + 2];
                                    buffer[j * step + i * SamplesPerPixel + 1] = data[(j * Columns + i) * SamplesPerPixel + 1];
                                    buffer[j * step + i * SamplesPerPixel + 2] = data[(j * Columns + i) * SamplesPerPixel];
                                }
                            }
                        }
                        else
                            buffer = data;

                        bitmap = new Bitmap(Columns, Rows, PixelFormat.Format24bppRgb);
                        BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, (int)Columns, (int)Rows), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                        Marshal.Copy(buffer, 0, bitmapData.Scan0, buffer.Length);
                        bitmap.UnlockBits(bitmapData);
                        if (n < List.Count)
                        {
                            ((Bitmap)List[n]).Dispose();
                            List[n] = bitmap;
                        }
                        else
                            List.Add(bitmap);
                    }
                    else if (PhotometricInterpretation == "BGR")
                    {
                        byte[] buffer;
                        // Planar data is written in plane order, so the first plane becomes the
                        // first byte of each pixel. Interleaved data from the JPEG branches
                        // already has padded rows and is copied directly.
                        if (PlanarConfiguration == 1 && SamplesPerPixel == 3)
                        {
                            buffer = new byte[step * Rows];
                            for (j = 0; j < Rows; j++)
                            {
                                for (i = 0; i < Columns; i++)
                                {
                                    k = j * Columns + i;
                                    buffer[j * step + i * 3] = data[k];
                                    buffer[j * step + i * 3 + 1] = data[Columns * Rows + k];
                                    buffer[j * step + i * 3 + 2] = data[Columns * Rows * 2 + k];
                                }
                            }
                            data = buffer;
                        }
                        bitmap = new Bitmap(Columns, Rows, PixelFormat.Format24bppRgb);
                        BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, (int)Columns, (int)Rows), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                        Marshal.Copy(data, 0, bitmapData.Scan0, data.Length);
                        bitmap.UnlockBits(bitmapData);
                        if (n < List.Count)
                        {
                            ((Bitmap)List[n]).Dispose();
                            List[n] = bitmap;
                        }
                        else
                            List.Add(bitmap);
                    }
                    else if (PhotometricInterpretation == "PALETTE COLOR" && RedPalette != null && GreenPalette != null && BluePalette != null)
                    {
                        byte[] buffer = new byte[step * Rows];
                        for (j = 0; j < Rows; j++)
                        {
                            for (i = 0; i < Columns; i++)
                                buffer[j * step + i] = data[j * Columns + i];
                        }
                        bitmap = new Bitmap(Columns, Rows, PixelFormat.Format8bppIndexed);
                        BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, (int)Columns, (int)Rows), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
                        Marshal.Copy(buffer, 0, bitmapData.Scan0, buffer.Length);
                        bitmap.UnlockBits(bitmapData);
                        ColorPalette cp = bitmap.Palette;
                        for (i = 0; i < 256; i++)
                        {
                            // A table pair whose even byte is 0 and whose odd byte differs takes
                            // the odd byte, so (0, 0xFF) gives 0xFF. This is written back into the
                            // table, so later frames use the changed values.
                            if (RedPalette[i * 2] != RedPalette[i * 2 + 1] && RedPalette[i * 2] == 0)
                                RedPalette[i * 2] = RedPalette[i * 2 + 1];
                            if (GreenPalette[i * 2] != GreenPalette[i * 2 + 1] && GreenPalette[i * 2] == 0)
                                GreenPalette[i * 2] = GreenPalette[i * 2 + 1];
                            if (BluePalette[i * 2] != BluePalette[i * 2 + 1] && BluePalette[i * 2] == 0)
                                BluePalette[i * 2] = BluePalette[i * 2 + 1];
                            cp.Entries[i] = Color.FromArgb((int)RedPalette[i * 2], (int)GreenPalette[i * 2], (int)BluePalette[i * 2]);
                        }
                        bitmap.Palette = cp;
                        if (n < List.Count)
                        {
                            ((Bitmap)List[n]).Dispose();
                            List[n] = bitmap;
                        }
                        else
                            List.Add(bitmap);
                    }
                    else if (PhotometricInterpretation == "YBR_FULL")
                    {
                        int r, g, b;
                        // Y, Cb and Cr are read as three planes starting at 0, Columns×Rows and
                        // 2×Columns×Rows. Here r, g and b hold Y, Cb and Cr.
                        int y = 0, u = (Columns * Rows), v = (Columns * Rows * 2);
                        byte[] buffer = new byte[step * Rows];
                        for (j = 0; j < Rows; j++)
                        {
                            for (i = 0; i < Columns; i++)
                            {
                                r = data[y++];
                                g = data[u++];
                                b = data[v++];
                                // Chroma is centred on 128 and each result is clamped to 0 to 255.
                                // With Y 100 and chroma 128, the pixel is grey 100.
                                buffer[j * step + i * 3] = (byte)Math.Max(0, Math.Min(255, r + 1.772 * (g - 128)));
                                buffer[j * step + i * 3 + 1] = (byte)Math.Max(0, Math.Min(255, r - 0.34414 * (g - 128) - 0.71414 * (b - 128)));
                                buffer[j * step + i * 3 + 2] = (byte)Math.Max(0, Math.Min(255, r + 1.402 * (b - 128)));
                            }
                        }
                        bitmap = new Bitmap(Columns, Rows, PixelFormat.Format24bppRgb);
                        BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, (int)Columns, (int)Rows), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                        Marshal.Copy(buffer, 0, bitmapData.Scan0, buffer.Length);
                        bitmap.UnlockBits(bitmapData);
                        if (n < List.Count)
                        {
                            ((Bitmap)List[n]).Dispose();
                            List[n] = bitmap;
                        }
                        else
                            List.Add(bitmap);
                    }
                    else if (PhotometricInterpretation == "YBR_ICT")
                    {
                        int r, g, b;
                        // Same planar layout as YBR_FULL, but chroma is used without the 128
                        // offset, and each result is cast straight to byte.
                        int y = 0, u = (Columns * Rows), v = (Columns * Rows * 2);
                        byte[] buffer = new byte[step * Rows];
                        for (j = 0; j < Rows; j++)
                        {
                            for (i = 0; i < Columns; i++)
                            {
                                r = data[y++];
                                g = data[u++];
                                b = data[v++];
                                buffer[j * step + i * 3] = (byte)(r + 1.402 * b);
                                buffer[j * step + i * 3 + 1] = (byte)(r - 0.34414 * g - 0.71414 * b);
                                buffer[j * step + i * 3 + 2] = (byte)(r + 1.772 * g);
                            }
                        }
                        bitmap = new Bitmap(Columns, Rows, PixelFormat.Format24bppRgb);
                        BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, (int)Columns, (int)Rows), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                        Marshal.Copy(buffer, 0, bitmapData.Scan0, buffer.Length);
                        bitmap.UnlockBits(bitmapData);
                        if (n < List.Count)
                        {
                            ((Bitmap)List[n]).Dispose();
                            List[n] = bitmap;
                        }
                        else
                            List.Add(bitmap);
                    }
                    else
                        break;
                }
                // Monochrome frames were already flipped and rotated inside ResetGray. Here only
                // the bitmap being returned is flipped and rotated.
                if (!PhotometricInterpretation.StartsWith("MONOCHROME"))
                {
                    if (FlipX) bitmap.RotateFlip(RotateFlipType.RotateNoneFlipX);
                    if (FlipY) bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);
                    if (Rotate == 90)
                    {
                        bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        return bitmap;
                    }
                    else if (Rotate == 180)
                    {
                        bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
                        return bitmap;
                    }
                    else if (Rotate == 270)
                        bitmap.RotateFlip(RotateFlipType.Rotate270FlipNone);
                }
                return bitmap;
            }
            set
            {
                // Stores the bitmap as frame index. A stored bitmap wider than 4 pixels is then
                // returned by the getter without decoding.
                List[index] = value;
            }
        }
    }
}
