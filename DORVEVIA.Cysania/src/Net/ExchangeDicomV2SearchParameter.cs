/*
 * Holds the filter and paging for an exam list search and turns it into a JSON object with the
 * keys token, status, fromDate, toDate, page and size, in that order.
 */
using Newtonsoft.Json.Linq;

namespace DORVEVIA.Cysania.Net
{
	/// <summary>
	/// Search arguments that RestFull.GetExamList posts to exchange/dicom/v2/search.
	/// </summary>
	public class ExchangeDicomV2SearchParameter
	{
		public string Token { get; set; } = "";
		public string Status { get; set; } = "";
		public string FromDate { get; set; } = "";
		public string ToDate { get; set; } = "";
		public int Page { get; set; } = 1;
		public int Size { get; set; } = 20;
		public string GetJsonString()
		{
			JObject jArg = new JObject();
			jArg.Add("token", Token);
			jArg.Add("status", Status);
			jArg.Add("fromDate", FromDate);
			jArg.Add("toDate", ToDate);
			jArg.Add("page", Page);
			jArg.Add("size", Size);
			// JObject.ToString() returns indented JSON. Text properties left at their empty
			// default are sent as "" rather than being left out.
			return jArg.ToString();
		}
	}
}
