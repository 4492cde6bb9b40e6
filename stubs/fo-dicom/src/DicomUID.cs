// Stands in for fo-dicom: DicomUID, DicomUidType and DicomTransferSyntax, with the UIDs the callers name.
using System.Collections.Generic;

namespace Dicom
{
    public enum DicomUidType
    {
        TransferSyntax,
        SOPClass,
        SOPInstance,
        Unknown
    }

    public sealed class DicomUID
    {
        private static readonly Dictionary<string, DicomUID> Known = new Dictionary<string, DicomUID>();

        /// <summary>Type and retired state are taken but not kept: nothing here asks for them.</summary>
        public DicomUID(string uid, string name, DicomUidType type, bool retired = false)
        {
            UID = uid;
            Name = name;
        }

        public string UID { get; }
        public string Name { get; }

        public override string ToString() => UID;

        private static DicomUID Register(string uid, string name, DicomUidType type)
        {
            var known = new DicomUID(uid, name, type);
            Known.Add(uid, known);
            return known;
        }

        /// <summary>The named UID for a string, else a UID named "Unknown".</summary>
        internal static DicomUID Parse(string uid)
        {
            DicomUID known;
            return Known.TryGetValue(uid, out known) ? known : new DicomUID(uid, "Unknown", DicomUidType.Unknown);
        }

        public static readonly DicomUID ImplicitVRLittleEndian = Register("1.2.840.10008.1.2", "Implicit VR Little Endian", DicomUidType.TransferSyntax);
        public static readonly DicomUID ExplicitVRLittleEndian = Register("1.2.840.10008.1.2.1", "Explicit VR Little Endian", DicomUidType.TransferSyntax);
        public static readonly DicomUID ExplicitVRBigEndian = Register("1.2.840.10008.1.2.2", "Explicit VR Big Endian", DicomUidType.TransferSyntax);
        public static readonly DicomUID DeflatedExplicitVRLittleEndian = Register("1.2.840.10008.1.2.1.99", "Deflated Explicit VR Little Endian", DicomUidType.TransferSyntax);
        public static readonly DicomUID JPEGProcess14 = Register("1.2.840.10008.1.2.4.57", "JPEG Lossless, Non-Hierarchical (Process 14)", DicomUidType.TransferSyntax);
        public static readonly DicomUID JPEGProcess14SV1 = Register("1.2.840.10008.1.2.4.70", "JPEG Lossless, Non-Hierarchical, First-Order Prediction (Process 14 [Selection Value 1])", DicomUidType.TransferSyntax);
        public static readonly DicomUID SecondaryCaptureImageStorage = Register("1.2.840.10008.5.1.4.1.1.7", "Secondary Capture Image Storage", DicomUidType.SOPClass);
        public static readonly DicomUID BasicTextSRStorage = Register("1.2.840.10008.5.1.4.1.1.88.11", "Basic Text SR Storage", DicomUidType.SOPClass);
    }

    public sealed class DicomTransferSyntax
    {
        private static readonly Dictionary<string, DicomTransferSyntax> Known = new Dictionary<string, DicomTransferSyntax>();

        private DicomTransferSyntax(DicomUID uid, bool explicitVR, bool encapsulated)
        {
            UID = uid;
            IsExplicitVR = explicitVR;
            IsEncapsulated = encapsulated;
            Known.Add(uid.UID, this);
        }

        public DicomUID UID { get; }
        public bool IsExplicitVR { get; }
        /// <summary>Pixel data kept as fragments (every compressed syntax).</summary>
        public bool IsEncapsulated { get; }

        public override string ToString() => UID.Name;

        public static readonly DicomTransferSyntax ImplicitVRLittleEndian = new DicomTransferSyntax(DicomUID.ImplicitVRLittleEndian, false, false);
        public static readonly DicomTransferSyntax ExplicitVRLittleEndian = new DicomTransferSyntax(DicomUID.ExplicitVRLittleEndian, true, false);
        public static readonly DicomTransferSyntax JPEGProcess14 = new DicomTransferSyntax(DicomUID.JPEGProcess14, true, true);

        /// <summary>
        /// The syntax of a UID, one object per UID. Any syntax not named here is taken as explicit VR
        /// little endian with encapsulated pixel data, as all compressed syntaxes are; big endian and
        /// deflated datasets are refused.
        /// </summary>
        internal static DicomTransferSyntax Parse(string uid)
        {
            DicomTransferSyntax syntax;
            if (Known.TryGetValue(uid, out syntax)) return syntax;
            if (uid == DicomUID.ExplicitVRBigEndian.UID || uid == DicomUID.DeflatedExplicitVRLittleEndian.UID)
                throw new System.NotSupportedException("Transfer syntax not supported: " + DicomUID.Parse(uid).Name);
            return new DicomTransferSyntax(DicomUID.Parse(uid), true, true);
        }
    }
}
