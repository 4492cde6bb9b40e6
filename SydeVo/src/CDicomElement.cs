using System.Text;

namespace SydeVo
{
    /// <summary>
    /// One element that ucCreateDcm writes into a DICOM file: group and element tags as hex text,
    /// the two-letter VR and the value as text. A byte value (pixel data) is kept as its
    /// Encoding.Default text, the encoding the writer uses for Data.
    /// </summary>
    public class CDicomElement
    {
        public string GroupTag { get; set; } = "";
        public string ElementTag { get; set; } = "";
        public string VR { get; set; } = "";
        public string Data { get; set; } = "";

        public CDicomElement(string sGroupTag, string sElementTag, string sVR, string sData)
        {
            GroupTag = sGroupTag;
            ElementTag = sElementTag;
            VR = sVR;
            Data = sData;
        }

        public CDicomElement(string sGroupTag, string sElementTag, string sVR, byte[] abData)
            : this(sGroupTag, sElementTag, sVR, Encoding.Default.GetString(abData))
        {
        }

        public void Clear()
        {
            GroupTag = "";
            ElementTag = "";
            VR = "";
            Data = "";
        }
    }
}
