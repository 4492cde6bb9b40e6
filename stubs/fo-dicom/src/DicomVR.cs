// Stands in for fo-dicom: DicomVR, the value representations with what reading and writing need to know of each.
using System.Collections.Generic;

namespace Dicom
{
    public sealed class DicomVR
    {
        private static readonly Dictionary<string, DicomVR> All = new Dictionary<string, DicomVR>();

        private DicomVR(string code, int valueSize, bool isString, bool longLength, bool usesCharset = false, bool multiValue = true)
        {
            Code = code;
            ValueSize = valueSize;
            IsString = isString;
            Is32BitLength = longLength;
            UsesCharset = usesCharset;
            IsMultiValue = multiValue;
            All.Add(code, this);
        }

        public string Code { get; }
        /// <summary>Bytes per value of a binary VR.</summary>
        internal int ValueSize { get; }
        internal bool IsString { get; }
        /// <summary>Explicit VR form with two reserved bytes and a 4-byte length.</summary>
        internal bool Is32BitLength { get; }
        /// <summary>Text in the dataset's Specific Character Set (else plain ASCII).</summary>
        internal bool UsesCharset { get; }
        /// <summary>Backslash separates values.</summary>
        internal bool IsMultiValue { get; }
        internal byte PaddingValue => IsString && this != UI ? (byte)' ' : (byte)0;

        public override string ToString() => Code;

        public static readonly DicomVR AE = new DicomVR("AE", 0, true, false);
        public static readonly DicomVR AS = new DicomVR("AS", 0, true, false);
        public static readonly DicomVR AT = new DicomVR("AT", 4, false, false);
        public static readonly DicomVR CS = new DicomVR("CS", 0, true, false);
        public static readonly DicomVR DA = new DicomVR("DA", 0, true, false);
        public static readonly DicomVR DS = new DicomVR("DS", 0, true, false);
        public static readonly DicomVR DT = new DicomVR("DT", 0, true, false);
        public static readonly DicomVR FD = new DicomVR("FD", 8, false, false);
        public static readonly DicomVR FL = new DicomVR("FL", 4, false, false);
        public static readonly DicomVR IS = new DicomVR("IS", 0, true, false);
        public static readonly DicomVR LO = new DicomVR("LO", 0, true, false, true);
        public static readonly DicomVR LT = new DicomVR("LT", 0, true, false, true, false);
        public static readonly DicomVR OB = new DicomVR("OB", 1, false, true);
        public static readonly DicomVR OD = new DicomVR("OD", 8, false, true);
        public static readonly DicomVR OF = new DicomVR("OF", 4, false, true);
        public static readonly DicomVR OL = new DicomVR("OL", 4, false, true);
        public static readonly DicomVR OV = new DicomVR("OV", 8, false, true);
        public static readonly DicomVR OW = new DicomVR("OW", 2, false, true);
        public static readonly DicomVR PN = new DicomVR("PN", 0, true, false, true);
        public static readonly DicomVR SH = new DicomVR("SH", 0, true, false, true);
        public static readonly DicomVR SL = new DicomVR("SL", 4, false, false);
        public static readonly DicomVR SQ = new DicomVR("SQ", 0, false, true);
        public static readonly DicomVR SS = new DicomVR("SS", 2, false, false);
        public static readonly DicomVR ST = new DicomVR("ST", 0, true, false, true, false);
        public static readonly DicomVR SV = new DicomVR("SV", 8, false, true);
        public static readonly DicomVR TM = new DicomVR("TM", 0, true, false);
        public static readonly DicomVR UC = new DicomVR("UC", 0, true, true, true);
        public static readonly DicomVR UI = new DicomVR("UI", 0, true, false);
        public static readonly DicomVR UL = new DicomVR("UL", 4, false, false);
        // UN values are shown as text: an implicit VR file gives UN to every tag the dictionary lacks.
        public static readonly DicomVR UN = new DicomVR("UN", 0, true, true, true, false);
        public static readonly DicomVR UR = new DicomVR("UR", 0, true, true, false, false);
        public static readonly DicomVR US = new DicomVR("US", 2, false, false);
        public static readonly DicomVR UT = new DicomVR("UT", 0, true, true, true, false);
        public static readonly DicomVR UV = new DicomVR("UV", 8, false, true);

        /// <summary>The VR of a two-letter code; an unknown code reads as UN.</summary>
        internal static DicomVR Parse(string code)
        {
            DicomVR vr;
            // An unknown code gives UN in this stub, where fo-dicom's DicomVR.Parse throws a
            // DicomDataException.
            return All.TryGetValue(code, out vr) ? vr : UN;
        }
    }
}
