/*
 * Holds one user's number, id, name and key. The properties are read-only and change only through
 * the Set methods or Clear, which restores 0 and empty strings.
 */
using dorvevia.resource;

namespace dorvevia.basic.User
{
	public class CUser
	{
		public CUser()
		{
		}


		private int m_nNo =0;
		public int No
		{
			get
			{
				return m_nNo;
			}
		}

		// Id
		private string m_sId = "";
		public string Id
		{
			get
			{
				return m_sId;
			}
		}


		// Name
		private string m_sName = "";
		public string Name
		{
			get
			{
				return m_sName;
			}
		}

		// Key
		private string m_sKey = "";
		public string Key
		{
			get
			{
				return m_sKey;
			}
		}



		public void Clear()
		{
			m_nNo = 0;
			m_sId = "";
			m_sName = "";
			m_sKey = "";
		}

		public void SetNo(int nNo)
		{
			m_nNo = nNo;
		}

		public void SetId(string sId)
		{
			m_sId = sId;
		}

		public void SetName(string sName)
		{
			m_sName = sName;
		}

		public void SetKey(string sKey)
		{
			m_sKey = sKey;
		}
	}
}
