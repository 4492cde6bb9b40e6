/*
 * Builds one JSON array text for a chosen kind from a list of ObjectIdParameter items.
 */
using System.Collections.Generic;
namespace DORVEVIA.Cysania.Net
{	
	public class ObjectIdParameters
	{
		public List<ObjectIdParameter> Items { get; set; }
		public ObjectIdParameters()
		{
			Items = new List<ObjectIdParameter>();	
		}
		public string GetJsonString(ObjectIdParameter.enKind eKind)
		{
			string sData = "";
			if(Items.Count > 0)
			{
				for(int i=0;i<Items.Count;i++)
				{
					if (sData != "") sData += ",";
					sData += Items[i].GetJsonString(eKind);
				}
				// The kind name and the comma-joined item texts fill the JsonArray1 format
				// resource; an empty list skips this and returns an empty string.
				sData = string.Format(Properties.Resources.JsonArray1,ObjectIdParameter.GetKindString(eKind),sData);
			}
			return sData;
		}
		
	}
	
}
