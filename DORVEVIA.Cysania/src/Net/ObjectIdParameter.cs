namespace DORVEVIA.Cysania.Net
{
	/// <summary>
	/// One object ID of a request parameter list; ObjectIdParameters joins them into one JSON array.
	/// </summary>
	public class ObjectIdParameter
	{
		public enum enKind { CaseId, ContentId }
		public string Id { get; set; }
		public ObjectIdParameter(string sId)
		{
			Id = sId;
		}
		public static string GetKindString(enKind eKind)
		{
			string sKind = "caseId";
			if (eKind == enKind.ContentId) sKind = "contentId";
			return sKind;
		}
		public string GetJsonString(enKind eKind)
		{
			return $"{{ \"{GetKindString(eKind)}\" : \"{Id}\" }}";
		}
	}
}
