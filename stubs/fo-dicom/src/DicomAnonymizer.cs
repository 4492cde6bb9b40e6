// Stands in for fo-dicom: DicomAnonymizer, blanking who the patient is and who took part in the study.
namespace Dicom
{
    public class DicomAnonymizer
    {
        private static readonly DicomTag[] Blanked =
        {
            DicomTag.PatientName, DicomTag.PatientID, DicomTag.PatientBirthDate, DicomTag.AccessionNumber, DicomTag.StudyID,
            DicomTag.ReferringPhysicianName, DicomTag.OperatorsName, DicomTag.InstitutionName,
            DicomTag.InstitutionalDepartmentName, DicomTag.StationName,
        };

        /// <summary>A new file of a copy of the dataset in which these elements, where present, are empty.</summary>
        public DicomFile Anonymize(DicomFile file)
        {
            DicomDataset dataset = file.Dataset.Clone(file.Dataset.InternalTransferSyntax);
            foreach (DicomTag tag in Blanked)
            {
                if (dataset.Contains(tag)) dataset.AddOrUpdate<string>(tag);
            }
            return new DicomFile(dataset);
        }
    }
}
