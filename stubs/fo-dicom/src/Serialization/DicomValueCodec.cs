// Stands in for fo-dicom: turns element bytes into values and back, text in the Specific Character Set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Dicom.Serialization
{
    internal static class DicomValueCodec
    {
        /// <summary>
        /// Text encoding of a Specific Character Set value (its last term counts): UTF-8, Latin-1 or
        /// Korean (KS X 1001, the EUC-KR bytes); no term, or another one, takes the system default.
        /// </summary>
        internal static Encoding GetEncoding(string charset)
        {
            string term = (charset ?? "").Split('\\').Select(t => t.Trim()).LastOrDefault(t => t != "") ?? "";
            // Only the last term is used, and only three terms are mapped here; fo-dicom's
            // DicomEncoding also maps other Specific Character Set terms, such as ISO_IR 144 for
            // Cyrillic, instead of falling back to the system default.
            switch (term.Replace("ISO 2022 IR ", "ISO_IR "))
            {
                case "ISO_IR 192": return new UTF8Encoding(false);
                case "ISO_IR 100": return Encoding.GetEncoding(28591);
                case "ISO_IR 149": return Encoding.GetEncoding(949);
                default: return Encoding.Default;
            }
        }

        /// <summary>The values held in <paramref name="data"/>: strings for text VRs, numbers (or tags for AT) for binary ones.</summary>
        internal static object[] Decode(DicomVR vr, byte[] data, Encoding encoding)
        {
            if (vr.IsString)
            {
                // Escape sequences are dropped and all the text is decoded with one encoding,
                // whereas fo-dicom switches character sets at ISO 2022 escapes.
                string text = (encoding ?? Encoding.Default).GetString(WithoutEscapes(data)).TrimEnd(' ', '\0');
                if (text.Length == 0) return new object[0];
                if (!vr.IsMultiValue) return new object[] { text };
                return text.Split('\\').Select(v => (object)v.Trim(' ', '\0')).ToArray();
            }

            int size = vr.ValueSize;
            object[] values = new object[size == 0 ? 0 : data.Length / size];
            for (int i = 0; i < values.Length; i++)
            {
                int o = i * size;
                switch (vr.Code)
                {
                    case "AT": values[i] = new DicomTag(BitConverter.ToUInt16(data, o), BitConverter.ToUInt16(data, o + 2)); break;
                    case "FD": case "OD": values[i] = BitConverter.ToDouble(data, o); break;
                    case "FL": case "OF": values[i] = BitConverter.ToSingle(data, o); break;
                    case "OB": values[i] = data[o]; break;
                    case "OL": case "UL": values[i] = BitConverter.ToUInt32(data, o); break;
                    case "OV": case "UV": values[i] = BitConverter.ToUInt64(data, o); break;
                    case "OW": case "US": values[i] = BitConverter.ToUInt16(data, o); break;
                    case "SL": values[i] = BitConverter.ToInt32(data, o); break;
                    case "SS": values[i] = BitConverter.ToInt16(data, o); break;
                    case "SV": values[i] = BitConverter.ToInt64(data, o); break;
                }
            }
            return values;
        }

        /// <summary>The bytes of <paramref name="values"/> in <paramref name="vr"/>, padded to an even length.</summary>
        internal static byte[] Encode<T>(DicomVR vr, T[] values, Encoding encoding)
        {
            var ms = new MemoryStream();
            if (vr.IsString)
            {
                string text = string.Join("\\", values.Select(v => v is DicomUID ? ((DicomUID)(object)v).UID : Convert.ToString(v, CultureInfo.InvariantCulture)));
                byte[] bytes = (encoding ?? Encoding.Default).GetBytes(text);
                ms.Write(bytes, 0, bytes.Length);
            }
            else
            {
                var w = new BinaryWriter(ms);
                foreach (T v in values)
                {
                    switch (vr.Code)
                    {
                        case "AT": w.Write(((DicomTag)(object)v).Group); w.Write(((DicomTag)(object)v).Element); break;
                        case "FD": case "OD": w.Write(Convert.ToDouble(v, CultureInfo.InvariantCulture)); break;
                        case "FL": case "OF": w.Write(Convert.ToSingle(v, CultureInfo.InvariantCulture)); break;
                        case "OB": w.Write(Convert.ToByte(v, CultureInfo.InvariantCulture)); break;
                        case "OL": case "UL": w.Write(Convert.ToUInt32(v, CultureInfo.InvariantCulture)); break;
                        case "OV": case "UV": w.Write(Convert.ToUInt64(v, CultureInfo.InvariantCulture)); break;
                        case "OW": case "US": w.Write(Convert.ToUInt16(v, CultureInfo.InvariantCulture)); break;
                        case "SL": w.Write(Convert.ToInt32(v, CultureInfo.InvariantCulture)); break;
                        case "SS": w.Write(Convert.ToInt16(v, CultureInfo.InvariantCulture)); break;
                        case "SV": w.Write(Convert.ToInt64(v, CultureInfo.InvariantCulture)); break;
                    }
                }
                w.Flush();
            }
            if (ms.Length % 2 == 1) ms.WriteByte(vr.PaddingValue);
            return ms.ToArray();
        }

        /// <summary>Drops ISO 2022 escape sequences (ESC, intermediate bytes, final byte) from text bytes.</summary>
        private static byte[] WithoutEscapes(byte[] data)
        {
            if (Array.IndexOf(data, (byte)0x1B) < 0) return data;
            var kept = new List<byte>(data.Length);
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] == 0x1B)
                {
                    i++;
                    while (i < data.Length && data[i] >= 0x20 && data[i] <= 0x2F) i++;
                    continue;
                }
                kept.Add(data[i]);
            }
            return kept.ToArray();
        }
    }
}
