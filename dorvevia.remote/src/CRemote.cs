/*
 * Exposes a remoting endpoint that runs named SQL codes and raw queries against MySQL through
 * CMySQL, and also handles login, logout and upgrade-file delivery. Each public data method first
 * passes the caller's key through isSession, which accepts a key already held in CServerSharedData
 * or else loads the session row from the database and caches it. Login creates a random session
 * code, stores it with USRSESINPI, then reuses the same loader to cache the session before
 * returning the user's fields. Results go back as CResult, whose Value holds a DataTable, a count,
 * bytes or a NameValueCollection depending on the call.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data;
using System.IO;

using dorvevia.basic;
using dorvevia.basic.Data.MySQL;
using dorvevia.basic.SharedData;
using dorvevia.resource;
using System.Collections.Specialized;
using System.Security.Cryptography;
using System.Text;
using dorvevia.cysania;

namespace dorvevia.remote
{
	[Serializable]
	public class CRemote : MarshalByRefObject
	{
		public DateTime GetDateTime()
		{
			// Server local time, not UTC.
			return DateTime.Now;
		}

		public CResult GetData(string sKey, string sSqlCode, params string[] asArgs)
		{
			return GetData(sKey, sSqlCode, 0, asArgs);
		}
		/// <summary>
		/// Passes the caller's query text to CMySQL.GetQuery once the key is accepted; an
		/// unaccepted key yields a fresh CResult carrying only the W_Scode warning, and the same
		/// gate guards every public data method below.
		/// </summary>
		public CResult GetQuery(string sKey, string sQuery, int nDataNo = 0)
		{
			CResult oReturn = new CResult();
			if (isSession(sKey))
			{
				oReturn = dorvevia.basic.Data.MySQL.CMySQL.GetQuery(sQuery, nDataNo);
			}
			else
			{
				oReturn.AddWarning(CResources.enMesasge.W_Scode);
			}

			return oReturn;
		}
		public CResult GetData(string sKey, string sSqlCode, int nSqlNo, params string[] asArgs)
		{
			CResult oReturn = new CResult();
			if (isSession(sKey))
			{
				oReturn = dorvevia.basic.Data.MySQL.CMySQL.GetData(sSqlCode, nSqlNo, asArgs);
			}
			else
			{
				oReturn.AddWarning(CResources.enMesasge.W_Scode);
			}
			
			return oReturn;

		}

		public CResult SetQuery(string sKey, string sQuery, int nDataNo = 0)
		{ 
			CResult oReturn = new CResult();
			if (isSession(sKey))
			{
				oReturn = dorvevia.basic.Data.MySQL.CMySQL.SetQuery(sQuery, nDataNo);
			}
			else
			{
				oReturn.AddWarning(CResources.enMesasge.W_Scode);
			}

			return oReturn;
		}
		public CResult SetData(string sKey, string sSqlCode, params string[] asArgs)
		{
			return SetData(sKey, sSqlCode, 0, asArgs);
		}
		public CResult SetData(string sKey, string sSqlCode, int nSqlNo, params string[] asArgs)
		{
			CResult oReturn = new CResult();
			if (isSession(sKey))
			{
				oReturn = dorvevia.basic.Data.MySQL.CMySQL.SetData(sSqlCode, nSqlNo, asArgs);
			}
			else
			{
				oReturn.AddWarning(CResources.enMesasge.W_Scode);
			}

			return oReturn;
		}

		/// <summary>
		/// The whole argument list is handed to CMySQL in a single call rather than looped here.
		/// </summary>
		public CResult SetDataMany(string sKey, string sSqlCode, int nSqlNo, List<string[]> lstArgs)
		{
			CResult oReturn = new CResult();
			if (isSession(sKey))
			{
				oReturn = dorvevia.basic.Data.MySQL.CMySQL.SetDataMany(sSqlCode, nSqlNo, lstArgs);
			}
			else
			{
				oReturn.AddWarning(CResources.enMesasge.W_Scode);
			}

			return oReturn;
		}

		/// <summary>
		/// These helpers skip the session gate; login, logout and upgrade lookups use them because
		/// they run before or without a valid key.
		/// </summary>
		private CResult GetDataExt(string sSqlCode, int nSqlNo, params string[] asArgs)
		{
			return dorvevia.basic.Data.MySQL.CMySQL.GetData(sSqlCode, nSqlNo, asArgs);
		}
		private CResult SetDataExt(string sSqlCode, int nSqlNo, params string[] asArgs)
		{
			return dorvevia.basic.Data.MySQL.CMySQL.SetData(sSqlCode, nSqlNo, asArgs);
		}

		/// <summary>
		/// A key already in CServerSharedData passes at once. Otherwise the private SetSession
		/// looks the code up and caches it, and the store is asked again, so a key is accepted only
		/// if it ends up in the store; the temporary result is disposed either way.
		/// </summary>
		private bool isSession(string sKey)
		{
			bool bReturn = false;
			if (CServerSharedData.IsSession(sKey))
			{
				bReturn = true;
			}
			else
			{
				CResult oRs = SetSession(sKey);
				if(oRs.IsSucceed)
				{
					if (CServerSharedData.IsSession(sKey))
					{
						bReturn = true;
					}
				}

				oRs.Dispose();
			}
			return bReturn;
		}

		public CResult SetLogout(string sKey)
		{
			CResult oReturn = new CResult();
			int nNo = 0;
			// Removal also yields the session's user number. USRSESOUTD runs only if removal
			// succeeded, and USRINFCHKU only if that reports at least one row; an unknown key
			// returns a fresh CResult with no warning.
			if (CServerSharedData.SessionRemove(sKey, out nNo))
			{
				oReturn = SetDataExt("USRSESOUTD", 0, sKey);
				if (oReturn.IsSucceed)
				{
					int nCnt = Convert.ToInt32(oReturn.Value);
					if(nCnt > 0)
					{
						oReturn = SetDataExt("USRINFCHKU", 0, nNo.ToString());
					}
				}
			}
			return oReturn;
		}

		public CResult SetSession(string sUserId, string sPassword)
		{
			CResult oReturn = GetDataExt("USRINFINPS", 0, sUserId);
			if(oReturn.IsSucceed)
			{
				bool bIn = false;
				string sUsrNo = "";
				string sUsrNm = "";

                DataTable dt = oReturn.Value as DataTable;

				string sPw = "";

                // The first row whose usrpw equals the given password wins and supplies usrno and
                // usrnm; later rows are not checked.
                for (int i = 0; i < dt.Rows.Count; i++)
				{
					DataRow rw = dt.Rows[i];

					sPw = rw["usrpw"].ToString();
                    
                    if (sPassword == sPw) 
					{
						bIn = true;
						sUsrNo = rw["usrno"].ToString();
						sUsrNm = rw["usrnm"].ToString();
						break;
					}
				}
				dt.Dispose();

                if (bIn)
				{
					string sSessionCode;
					// 24 random bytes encode to exactly 32 Base64 characters with no padding,
					// since 24 is a multiple of 3.
					byte[] data = new byte[24];
					using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
					{
						rng.GetBytes(data);
					}
					sSessionCode = Convert.ToBase64String(data);


					oReturn = SetDataExt("USRSESINPI", 0, sUsrNo, sSessionCode);
					if (oReturn.IsSucceed)
					{

						// Value is taken as the affected-row count; zero means no session row was
						// stored and gives the W_User warning.
						int nRs = (int)oReturn.Value;
						if (nRs > 0)
						{
							// Reading the new row back by its code also caches it in
							// CServerSharedData, so later isSession calls with this code hit the
							// cache.
							oReturn = SetSession(sSessionCode);
							if (oReturn.IsSucceed)
							{

								try
                                {
									// If Value is not a CUserSession, oSession is null and the
									// first Add throws, which the catch records as an error on the
									// result.
									CUserSession oSession = oReturn.Value as CUserSession;

									// This collection replaces the session object as Value, so the
									// client gets No, Id, Name, Key and First as strings.
									NameValueCollection rn = new NameValueCollection();
									rn.Add("No", oSession.UserNo.ToString());
									rn.Add("Id", oSession.UserId);
									rn.Add("Name", oSession.UserName);
									rn.Add("Key", oSession.SessionCode);

									if (sPassword.Equals("1234"))//초기 비밀번호 일경우 1이 리턴
                                    {
										rn.Add("First", "1");
                                    }
                                    else
                                    {
                                        rn.Add("First", "0");
                                    }

                                    oReturn.Value = rn;
								}
								catch (Exception ex)
								{
									oReturn.AddError(ex, oReturn.LastQuery);
								}

							}
						}
						else
						{
							oReturn.AddWarning(CResources.enMesasge.W_User, oReturn.LastQuery);
						}
					}
				}
				else
				{
					// Without clearing, Value would still hold the user table that was just
					// disposed.
					oReturn.Value = null;
					oReturn.AddWarning(CResources.enMesasge.W_User, oReturn.LastQuery);
				}
			}

			return oReturn;
		}

		/// <summary>
		/// Builds a CUserSession from the first row and registers it under that row's sescd value.
		/// Extra rows still use only the first and add W_DupSession; no rows add W_SESSIONEXPIRED.
		/// A parse failure on the number or dates, or a failing Add, lands in the catch as an
		/// error.
		/// </summary>
		private CResult SetSession(string sSessionCode)
		{
			CResult oReturn = GetDataExt("USRSESCHKS", 0, sSessionCode);
			if(oReturn.IsSucceed)
			{
				DataTable dt = oReturn.Value as DataTable;
				if (dt.Rows.Count > 0)
				{
					
						try
						{
							DataRow rw = dt.Rows[0];

							CUserSession oSession = new CUserSession();
							oSession.UserNo = int.Parse(rw["usrno"].ToString());           /** user no */
							oSession.UserId = rw["usrid"].ToString();						/** user ID */
							oSession.UserName = rw["usrnm"].ToString();						/** user name */
							oSession.SessionCode = rw["sescd"].ToString();					/** session code */
							oSession.BeginDate = DateTime.Parse(rw["regdt"].ToString());	/** 생성일 */
							oSession.FinalDate = DateTime.Parse(rw["enddt"].ToString()); /** expire date */
							oSession.CheckDate = DateTime.Parse(rw["chkdt"].ToString());		/** 최종 체크일 */
							CServerSharedData.UserSessionList.Add(oSession.SessionCode, oSession);
							oReturn.Value = oSession;

							if(dt.Rows.Count > 1)
							{
								oReturn.AddWarning(CResources.enMesasge.W_DupSession, oReturn.LastQuery);
							}
						}
						catch (Exception ex)
						{
							oReturn.AddError(ex, oReturn.LastQuery);
						}
				}
				else
				{
					oReturn.AddWarning(CResources.enMesasge.W_SESSIONEXPIRED, oReturn.LastQuery);
				}
				
			}
			return oReturn;
		}

		public CResult GetUpgradeFile(string sUpgradeId, string sSubId)
		{
			CResult oReturn = GetDataExt("UPGFILPATS", 0, sUpgradeId, sSubId);
			if (oReturn.IsSucceed)
			{

				DataTable dt = oReturn.Value as DataTable;
				if (dt.Rows.Count > 0)
				{
					string sFile = dt.Rows[0]["patvl"].ToString();
					string sPath = string.Format("{0}\\{1}", CServerSharedData.UpgradeFolder, sFile);

					if (File.Exists(sPath))
					{

						byte[] byReturn = File.ReadAllBytes(sPath);
						oReturn.Value = byReturn;
					}
					else
					{
						oReturn.AddWarning(CResources.enMesasge.W_File, oReturn.LastQuery, sPath);
					}
				}
				else
				{
					// No matching row reports W_SESSIONEXPIRED, while a row pointing at a missing
					// file reports W_File with the path.
					oReturn.AddWarning(CResources.enMesasge.W_SESSIONEXPIRED);
				}

			}
			return oReturn;
		}

		public CResult CheckUpgrade(string sKind, DateTime dttLast)
		{
			CResult oReturn = GetDataExt("UPGLSTGETS", 0, sKind, dttLast.ToString(CConvert.DateTimeFormat));
			if (oReturn.IsSucceed)
			{
				DataTable dt = oReturn.Value as DataTable;

				List<string> lstFile = new List<string>();
				// Keeps only the first row per file name, compared lower-cased and trimmed; e.g.
				// rows "App.dll" then "app.dll " leave just the first. After RemoveAt the index
				// steps back so the row that slides into slot i is still checked.
				for (int i = 0; i < dt.Rows.Count; i++)
				{
					DataRow rw = dt.Rows[i];
					string sFile = rw["filnm"].ToString().ToLower().Trim();
					string sUpgradeId = rw["upgid"].ToString();
					string sSubId = rw["subid"].ToString();

					if (lstFile.Contains(sFile))
					{
						dt.Rows.RemoveAt(i);
						dt.AcceptChanges();
						i--;
					}
					else
					{
						lstFile.Add(sFile);
					}
				}

				
				oReturn.Value = dt;
			}
			return oReturn;
		}

		/// <summary>
		/// Hands the command text to CCysania.ExeCommand and returns the outcome as JSON; an
		/// exception is recorded on the fresh CResult under the name DoRadnet instead of
		/// propagating to the remote caller.
		/// </summary>
		public string DoRadnet(string sCmd)
		{
			CResult oReturn = new CResult();

			try
			{
				oReturn = CCysania.ExeCommand(sCmd);
			}
			catch (Exception ex)
			{
				oReturn.Add(ex, "", "DoRadnet");
			}

			return oReturn.ToJson();
		}

		public enum EmergencyCode : int
		{
			none = 0,
			normal = 1,
			emergency = 2,
			emergencyNight = 3,
		}

		public enum RequestCode : int
		{
			none = 0,
			request = 1,
			reference = 2,
			cancel = 3,
			cancelAuto = 4,
		}

		/// <summary>
		/// Members of these enums carry explicit int values, so renumbering or reordering changes
		/// what any stored or transmitted integer means; RequestState steps by ten from makeFile
		/// on.
		/// </summary>
		public enum RequestState : int
		{
			none = 0,
			Requesting = 1,
			makeFile = 11,
			sendFile = 21,
			parseFile = 31,
		}

		public enum SetJob : int
		{
			None = 0,
			Insert = 1,
		}
	}
}
