// Stands in for fo-dicom: the codec parameters a transcode takes and the error raised where a codec would be needed.
using System;

namespace Dicom.Imaging.Codec
{
    /// <summary>Options for a codec; no codec is held here, so none are read.</summary>
    public class DicomCodecParams
    {
    }

    public class DicomCodecException : Exception
    {
        public DicomCodecException(string message) : base(message)
        {
        }
    }
}
