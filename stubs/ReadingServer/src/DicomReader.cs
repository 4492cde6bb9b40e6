// Part of the reading server stand-in (see Server.cs): reads the top-level values of an uploaded
// DICOM Part-10 file (little endian, explicit or implicit VR) and renders its image as a JPEG.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace ReadingServer
{
    class DicomReader
    {
        readonly byte[] b;
        int pos = 132;
        bool explicitVr = true;
        readonly Dictionary<uint, byte[]> values = new Dictionary<uint, byte[]>();
        byte[] pixels;
        bool encapsulated;

        DicomReader(byte[] data) { b = data; }

        // Null when the bytes are not a Part-10 file.
        public static DicomReader Read(byte[] data)
        {
            if (data.Length < 132 || Encoding.ASCII.GetString(data, 128, 4) != "DICM") return null;
            DicomReader d = new DicomReader(data);
            d.Walk(true);
            return d;
        }

        public string Text(uint tag)
        {
            byte[] v;
            return values.TryGetValue(tag, out v) ? Encoding.UTF8.GetString(v).Trim('\0', ' ') : "";
        }

        int Number(uint tag) { return values.ContainsKey(tag) ? U16(values[tag], 0) : 0; }

        static int U16(byte[] x, int at) { return x[at] | x[at + 1] << 8; }

        uint U32(int at) { return (uint)(U16(b, at) | U16(b, at + 2) << 16); }

        // Reads elements until the end of the data or of the current item or sequence; nested values are skipped.
        void Walk(bool top)
        {
            while (pos + 8 <= b.Length)
            {
                int g = U16(b, pos), e = U16(b, pos + 2);
                pos += 4;
                if (g == 0xFFFE)
                {
                    uint itemLength = U32(pos);
                    pos += 4;
                    if (e != 0xE000) return;
                    if (itemLength == 0xFFFFFFFF) Walk(false); else pos += (int)itemLength;
                    continue;
                }
                uint length;
                if (explicitVr || g == 2)
                {
                    string vr = Encoding.ASCII.GetString(b, pos, 2);
                    if ("OB OW OF OD OL OV SQ UT UN UC UR SV UV".Contains(vr)) { length = U32(pos + 4); pos += 8; }
                    else { length = (uint)U16(b, pos + 2); pos += 4; }
                }
                else { length = U32(pos); pos += 4; }
                uint tag = (uint)(g << 16 | e);
                if (length == 0xFFFFFFFF)
                {
                    if (tag == 0x7FE00010 && top) { encapsulated = true; Fragment(); return; }
                    Walk(false);
                    continue;
                }
                byte[] v = new byte[Math.Min(length, (uint)(b.Length - pos))];
                Buffer.BlockCopy(b, pos, v, 0, v.Length);
                if (tag == 0x7FE00010 && top) pixels = v;
                else if (top) values[tag] = v;
                if (tag == 0x00020010) explicitVr = Text(tag) != "1.2.840.10008.1.2";
                pos += (int)length;
            }
        }

        // Encapsulated pixel data: skips the offset table item and keeps the first fragment.
        void Fragment()
        {
            pos += 4 + (int)U32(pos + 4) + 4;
            int length = (int)U32(pos + 4);
            pixels = new byte[length];
            Buffer.BlockCopy(b, pos + 8, pixels, 0, length);
        }

        // The image as JPEG, scaled to fit maxSide (0 keeps its size). An encapsulated image must be one GDI+ can decode.
        public static byte[] Jpeg(byte[] file, int maxSide)
        {
            DicomReader d = Read(file);
            Bitmap image;
            // SydeVo's image request stores a JPEG file as it is in native pixel data.
            if (d.encapsulated || d.pixels[0] == 0xFF && d.pixels[1] == 0xD8) image = new Bitmap(new MemoryStream(d.pixels));
            else
            {
                int rows = d.Number(0x00280010), cols = d.Number(0x00280011), n = rows * cols;
                bool color = d.Number(0x00280002) == 3, wide = d.Number(0x00280100) == 16;
                int[] v = new int[n];
                for (int i = 0; i < n && !color; i++) v[i] = wide ? U16(d.pixels, i * 2) : d.pixels[i];
                int min = color ? 0 : int.MaxValue, max = color ? 255 : 0;
                foreach (int x in v) { min = Math.Min(min, x); max = Math.Max(max, x); }
                image = new Bitmap(cols, rows, PixelFormat.Format24bppRgb);
                BitmapData data = image.LockBits(new Rectangle(0, 0, cols, rows), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                byte[] row = new byte[data.Stride];
                for (int y = 0; y < rows; y++)
                {
                    for (int x = 0; x < cols; x++)
                        for (int k = 0; k < 3; k++)
                        {
                            int i = y * cols + x;
                            row[x * 3 + k] = color ? d.pixels[i * 3 + 2 - k] : (byte)((v[i] - min) * 255 / Math.Max(1, max - min));
                        }
                    Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
                }
                image.UnlockBits(data);
            }
            if (maxSide > 0 && Math.Max(image.Width, image.Height) > maxSide)
            {
                double scale = (double)maxSide / Math.Max(image.Width, image.Height);
                image = new Bitmap(image, Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale)));
            }
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Jpeg);
                return ms.ToArray();
            }
        }
    }
}
