/*
 * A plain data holder for one study: its identifiers, description, date and time, the patient's
 * details and the hospital, plus the IDs of the contents that belong to it.
 */
using System.Collections.Generic;

namespace DORVEVIA.Cysania.Net
{
	/// <summary>
	/// One requested study and its content IDs, as RestFull.GetContentIdList reads them.
	/// </summary>
	public class StudyContentsClass
	{
		public string StudyUID { get; set; }
		public string Modality { get; set; }
		public string BodyPart { get; set; }
		public string StudyDesc { get; set; }
		public string StudyDate { get; set; }
		public string StudyTime { get; set; }
		public string PatientId { get; set; }
		public string PatientName { get; set; }
		public string PatientBirthDay { get; set; }
		public string PatientSex { get; set; }
		public string HospitalName { get; set; }
		/// <summary>
		/// The list starts empty, so callers can Add to it without a null check. The setter can
		/// still replace the whole list.
		/// </summary>
		public List<string> ContentList { get; set; } = new List<string>();
	}
}
