// Stands in for fo-dicom: DicomFile (open and save Part-10 files) and DicomFileMetaInformation (group 0002).
using System.Linq;
using Dicom.IO;

namespace Dicom
{
    public class DicomFile
    {
        internal DicomFile()
        {
            Dataset = new DicomDataset();
            FileMetaInfo = new DicomFileMetaInformation();
        }

        /// <summary>A file of <paramref name="dataset"/>; its meta information is made from the dataset.</summary>
        public DicomFile(DicomDataset dataset)
        {
            Dataset = dataset;
            FileMetaInfo = new DicomFileMetaInformation(dataset);
        }

        public DicomDataset Dataset { get; }
        public DicomFileMetaInformation FileMetaInfo { get; }

        public static DicomFile Open(string fileName) => DicomFileReader.Read(fileName);

        /// <summary>Writes the file in the transfer syntax the dataset is held in.</summary>
        public void Save(string fileName) => DicomFileWriter.Write(this, fileName);
    }

    public class DicomFileMetaInformation : DicomDataset
    {
        internal const string ImplementationClassUIDValue = "2.25.3464852272454007212966696715911341080";
        internal const string ImplementationVersionNameValue = "DICOM_CORE_STUB";

        internal DicomFileMetaInformation()
        {
        }

        /// <summary>
        /// Version 00\01, SOP class and instance from the dataset's SOP Class/Instance UID, its transfer
        /// syntax, this implementation; group 0002 elements the dataset holds take precedence.
        /// </summary>
        internal DicomFileMetaInformation(DicomDataset dataset)
        {
            AddOrUpdate<byte>(DicomTag.FileMetaInformationVersion, 0, 1);
            AddOrUpdate(DicomTag.MediaStorageSOPClassUID, dataset.GetValueOrDefault(DicomTag.SOPClassUID, -1, ""));
            AddOrUpdate(DicomTag.MediaStorageSOPInstanceUID, dataset.GetValueOrDefault(DicomTag.SOPInstanceUID, -1, ""));
            AddOrUpdate(DicomTag.TransferSyntaxUID, dataset.InternalTransferSyntax.UID);
            AddOrUpdate(DicomTag.ImplementationClassUID, ImplementationClassUIDValue);
            AddOrUpdate(DicomTag.ImplementationVersionName, ImplementationVersionNameValue);
            AddOrUpdate(dataset.Where(item => item.Tag.Group == 0x0002).ToArray());
        }
    }
}
