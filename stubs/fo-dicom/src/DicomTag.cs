// Stands in for fo-dicom: DicomTag and the dictionary entries (VR and name) of the tags the callers name.
using System;
using System.Collections.Generic;

namespace Dicom
{
    public sealed class DicomTag : IComparable<DicomTag>, IEquatable<DicomTag>
    {
        public DicomTag(ushort group, ushort element)
        {
            Group = group;
            Element = element;
        }

        public ushort Group { get; }
        public ushort Element { get; }

        /// <summary>
        /// Reads only the short table below, so a standard tag missing from it, such as
        /// (0018,0060), gets VR UN and the name Unknown here, where fo-dicom's full dictionary
        /// gives its real VR and name.
        /// </summary>
        public DicomDictionaryEntry DictionaryEntry => DicomDictionaryEntry.Lookup(this);

        public override string ToString() => string.Format("({0:x4},{1:x4})", Group, Element);

        internal uint Value => ((uint)Group << 16) | Element;

        /// <summary>
        /// Equality, hashing and order use group and element alone; fo-dicom's DicomTag also
        /// carries a private creator and compares it for private tags, which this stub lacks.
        /// </summary>
        public bool Equals(DicomTag other) => !ReferenceEquals(other, null) && other.Value == Value;
        public override bool Equals(object obj) => Equals(obj as DicomTag);
        public override int GetHashCode() => (int)Value;
        public int CompareTo(DicomTag other) => Value.CompareTo(other.Value);
        public static bool operator ==(DicomTag a, DicomTag b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        public static bool operator !=(DicomTag a, DicomTag b) => !(a == b);

        /// <summary>
        /// Only these tags have fields here, whereas fo-dicom declares one for every tag of the
        /// standard dictionary.
        /// </summary>
        public static readonly DicomTag FileMetaInformationVersion = new DicomTag(0x0002, 0x0001);
        public static readonly DicomTag MediaStorageSOPClassUID = new DicomTag(0x0002, 0x0002);
        public static readonly DicomTag MediaStorageSOPInstanceUID = new DicomTag(0x0002, 0x0003);
        public static readonly DicomTag TransferSyntaxUID = new DicomTag(0x0002, 0x0010);
        public static readonly DicomTag ImplementationClassUID = new DicomTag(0x0002, 0x0012);
        public static readonly DicomTag ImplementationVersionName = new DicomTag(0x0002, 0x0013);
        public static readonly DicomTag SpecificCharacterSet = new DicomTag(0x0008, 0x0005);
        public static readonly DicomTag InstanceCreationDate = new DicomTag(0x0008, 0x0012);
        public static readonly DicomTag InstanceCreationTime = new DicomTag(0x0008, 0x0013);
        public static readonly DicomTag SOPClassUID = new DicomTag(0x0008, 0x0016);
        public static readonly DicomTag SOPInstanceUID = new DicomTag(0x0008, 0x0018);
        public static readonly DicomTag StudyDate = new DicomTag(0x0008, 0x0020);
        public static readonly DicomTag SeriesDate = new DicomTag(0x0008, 0x0021);
        public static readonly DicomTag ContentDate = new DicomTag(0x0008, 0x0023);
        public static readonly DicomTag StudyTime = new DicomTag(0x0008, 0x0030);
        public static readonly DicomTag SeriesTime = new DicomTag(0x0008, 0x0031);
        public static readonly DicomTag ContentTime = new DicomTag(0x0008, 0x0033);
        public static readonly DicomTag AccessionNumber = new DicomTag(0x0008, 0x0050);
        public static readonly DicomTag Modality = new DicomTag(0x0008, 0x0060);
        public static readonly DicomTag ModalitiesInStudy = new DicomTag(0x0008, 0x0061);
        public static readonly DicomTag Manufacturer = new DicomTag(0x0008, 0x0070);
        public static readonly DicomTag InstitutionName = new DicomTag(0x0008, 0x0080);
        public static readonly DicomTag ReferringPhysicianName = new DicomTag(0x0008, 0x0090);
        public static readonly DicomTag CodeMeaning = new DicomTag(0x0008, 0x0104);
        public static readonly DicomTag StationName = new DicomTag(0x0008, 0x1010);
        public static readonly DicomTag SeriesDescription = new DicomTag(0x0008, 0x103E);
        public static readonly DicomTag InstitutionalDepartmentName = new DicomTag(0x0008, 0x1040);
        public static readonly DicomTag OperatorsName = new DicomTag(0x0008, 0x1070);
        public static readonly DicomTag ManufacturerModelName = new DicomTag(0x0008, 0x1090);
        public static readonly DicomTag PatientName = new DicomTag(0x0010, 0x0010);
        public static readonly DicomTag PatientID = new DicomTag(0x0010, 0x0020);
        public static readonly DicomTag PatientBirthDate = new DicomTag(0x0010, 0x0030);
        public static readonly DicomTag PatientSex = new DicomTag(0x0010, 0x0040);
        public static readonly DicomTag SoftwareVersions = new DicomTag(0x0018, 0x1020);
        public static readonly DicomTag StudyInstanceUID = new DicomTag(0x0020, 0x000D);
        public static readonly DicomTag SeriesInstanceUID = new DicomTag(0x0020, 0x000E);
        public static readonly DicomTag StudyID = new DicomTag(0x0020, 0x0010);
        public static readonly DicomTag SeriesNumber = new DicomTag(0x0020, 0x0011);
        public static readonly DicomTag SamplesPerPixel = new DicomTag(0x0028, 0x0002);
        public static readonly DicomTag PhotometricInterpretation = new DicomTag(0x0028, 0x0004);
        public static readonly DicomTag PlanarConfiguration = new DicomTag(0x0028, 0x0006);
        public static readonly DicomTag NumberOfFrames = new DicomTag(0x0028, 0x0008);
        public static readonly DicomTag Rows = new DicomTag(0x0028, 0x0010);
        public static readonly DicomTag Columns = new DicomTag(0x0028, 0x0011);
        public static readonly DicomTag BitsAllocated = new DicomTag(0x0028, 0x0100);
        public static readonly DicomTag BitsStored = new DicomTag(0x0028, 0x0101);
        public static readonly DicomTag HighBit = new DicomTag(0x0028, 0x0102);
        public static readonly DicomTag PixelRepresentation = new DicomTag(0x0028, 0x0103);
        public static readonly DicomTag ConceptNameCodeSequence = new DicomTag(0x0040, 0xA043);
        public static readonly DicomTag PixelData = new DicomTag(0x7FE0, 0x0010);
    }

    /// <summary>Name and VR of a tag: the tags the callers name or show, group lengths, and "Unknown" (VR UN) for the rest.</summary>
    public sealed class DicomDictionaryEntry
    {
        private DicomDictionaryEntry(DicomTag tag, DicomVR vr, string name)
        {
            Tag = tag;
            VR = vr;
            Name = name;
        }

        internal DicomTag Tag { get; }
        internal DicomVR VR { get; }
        public string Name { get; }

        // "ggggeeee VR Name"
        private static readonly string[] Table =
        {
            "00020000 UL File Meta Information Group Length", "00020001 OB File Meta Information Version",
            "00020002 UI Media Storage SOP Class UID", "00020003 UI Media Storage SOP Instance UID",
            "00020010 UI Transfer Syntax UID", "00020012 UI Implementation Class UID",
            "00020013 SH Implementation Version Name", "00020016 AE Source Application Entity Title",
            "00080005 CS Specific Character Set", "00080008 CS Image Type",
            "00080012 DA Instance Creation Date", "00080013 TM Instance Creation Time",
            "00080016 UI SOP Class UID", "00080018 UI SOP Instance UID",
            "00080020 DA Study Date", "00080021 DA Series Date", "00080022 DA Acquisition Date", "00080023 DA Content Date",
            "00080030 TM Study Time", "00080031 TM Series Time", "00080032 TM Acquisition Time", "00080033 TM Content Time",
            "00080050 SH Accession Number", "00080060 CS Modality", "00080061 CS Modalities in Study",
            "00080064 CS Conversion Type", "00080070 LO Manufacturer", "00080080 LO Institution Name",
            "00080090 PN Referring Physician's Name", "00080104 LO Code Meaning", "00081010 SH Station Name",
            "00081030 LO Study Description", "0008103E LO Series Description",
            "00081040 LO Institutional Department Name", "00081070 PN Operators' Name",
            "00081090 LO Manufacturer's Model Name", "00082144 IS Recommended Display Frame Rate",
            "00100010 PN Patient's Name", "00100020 LO Patient ID", "00100030 DA Patient's Birth Date",
            "00100040 CS Patient's Sex", "00101010 AS Patient's Age",
            "00180015 CS Body Part Examined", "00180040 IS Cine Rate", "00180050 DS Slice Thickness",
            "00181020 LO Software Versions", "00181063 DS Frame Time", "00181066 DS Frame Delay",
            "00182010 DS Nominal Scanned Pixel Spacing", "00185100 CS Patient Position",
            "0020000D UI Study Instance UID", "0020000E UI Series Instance UID", "00200010 SH Study ID",
            "00200011 IS Series Number", "00200013 IS Instance Number",
            "00200032 DS Image Position (Patient)", "00200037 DS Image Orientation (Patient)",
            "00280002 US Samples per Pixel", "00280004 CS Photometric Interpretation",
            "00280006 US Planar Configuration", "00280008 IS Number of Frames", "00280009 AT Frame Increment Pointer",
            "00280010 US Rows", "00280011 US Columns", "00280030 DS Pixel Spacing",
            "00280100 US Bits Allocated", "00280101 US Bits Stored", "00280102 US High Bit",
            "00280103 US Pixel Representation", "00280120 US Pixel Padding Value",
            "00281050 DS Window Center", "00281051 DS Window Width", "00281052 DS Rescale Intercept",
            "00281053 DS Rescale Slope", "0040A043 SQ Concept Name Code Sequence", "7FE00010 OW Pixel Data",
        };

        private static readonly Dictionary<uint, DicomDictionaryEntry> Entries = Load();

        private static Dictionary<uint, DicomDictionaryEntry> Load()
        {
            var entries = new Dictionary<uint, DicomDictionaryEntry>();
            foreach (string line in Table)
            {
                uint value = Convert.ToUInt32(line.Substring(0, 8), 16);
                var tag = new DicomTag((ushort)(value >> 16), (ushort)value);
                entries.Add(value, new DicomDictionaryEntry(tag, DicomVR.Parse(line.Substring(9, 2)), line.Substring(12)));
            }
            return entries;
        }

        internal static DicomDictionaryEntry Lookup(DicomTag tag)
        {
            DicomDictionaryEntry entry;
            if (Entries.TryGetValue(tag.Value, out entry)) return entry;
            if (tag.Element == 0) return new DicomDictionaryEntry(tag, DicomVR.UL, "Group Length");
            // An odd group not in the table gives VR UN here even for private creator elements
            // (gggg,0010) to (gggg,00FF), which fo-dicom's dictionary gives VR LO and the name
            // Private Creator.
            return new DicomDictionaryEntry(tag, DicomVR.UN, tag.Group % 2 == 1 ? "Private Tag" : "Unknown");
        }
    }
}
