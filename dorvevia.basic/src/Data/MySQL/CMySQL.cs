/*
 * Runs MySQL queries and updates whose SQL text is stored in a table on the BaseData connection
 * and looked up by code and number. InitializeMember must supply the connection strings, keyed by
 * enDatas, before any call. A public GetData or SetData first fetches the template through the
 * private GetQuery, which also names the connection to run it on. It then rewrites the template's
 * {0}, {1} placeholders as parameters and executes it through the private GetData, which fills a
 * DataTable, or SetData, which runs in a transaction. Each call opens and closes its own
 * connection, and every outcome, error or warning travels back in a CResult.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;


using dorvevia.resource;
 

using MySql.Data.MySqlClient;

namespace dorvevia.basic.Data.MySQL
{
	public class CMySQL
	{
		public enum enDatas
        {
			Jenny						//0
        }

		public static enDatas BaseData
		{
			get;
		} = enDatas.Jenny;
		 

		private static Dictionary<enDatas, string> ConnectionList
		{
			get;
			set;
		} = null;


		// Constructor
		public CMySQL()
		{
			 
		}

		public static CResult InitializeMember(Dictionary<enDatas, string> lstConnString)
        {
			CResult ret = new CResult();

			Dispose();

			if (ConnectionList != null)
			{
				ConnectionList = null;
			}

			ConnectionList = lstConnString;

			return ret;
		}

		public static void Dispose()
        {

		}





		private static CResult GetQuery(string sCode, int nSqlNo, params string[] asArgs)
		{
			// The code is matched upper-cased on the server and goes in as a parameter, while the
			// number is an int written into the text. The dbacd column chooses the connection the
			// template later runs on.
			string sSql = " Select A.sqlvl, A.dbacd From jtsqlsqla A Where A.sqlcd = Upper(@sqlcd) And A.sqlno={0} ";

			sSql = string.Format(sSql, nSqlNo);

			CResult ret = GetData(BaseData, sSql, new MySqlParameter("@sqlcd", sCode ?? ""));

			if (ret.IsSucceed)
			{
				DataTable dt = ret.Value as DataTable;

				if (dt.Rows.Count > 0)
				{
					// dbacd stores the numeric value of an enDatas member, which is carried back
					// to the caller in Value2.
					enDatas nData = (enDatas)int.Parse(dt.Rows[0]["dbacd"].ToString());
					string sQuery  = dt.Rows[0]["sqlvl"].ToString();

					try
					{
						// With no arguments the template is returned untouched, braces included.
						// SetDataMany relies on this to format the template once per row.
						if (asArgs != null && asArgs.Length > 0)
						{
							sQuery = GetParameterQuery(sQuery, "", asArgs.Length);
						}

						ret.SetValue(CResult.enValueStyle.Text, sQuery);

						ret.Value2 = nData;
					}
					catch (Exception ex)
                    {
						// A template whose placeholder index exceeds the argument count makes
						// string.Format throw; the exception is recorded here with the template
						// and code.
						ret.AddError(ex, sQuery, sCode);
                    }


				}
				else
				{
					ret.AddWarning(CResources.enMesasge.NoResult, sSql);
				}
			}

			return ret;
		}


		/// <summary>
		/// Returns the database server's current time as text in the result.
		/// </summary>
		public static CResult GetDateTime()
        {
			string sSql = " Select Now() nowdt ";


			CResult ret = GetData(BaseData, sSql);

			if (ret.IsSucceed)
			{
				DataTable dt = ret.Value as DataTable;

				if (dt.Rows.Count > 0)
				{
					string sQuery  = dt.Rows[0]["nowdt"].ToString();

					ret.SetValue(CResult.enValueStyle.Text, sQuery);
				}
				else
				{
					ret.AddWarning(CResources.enMesasge.NoResult, sSql);
				}
			}

			return ret;
		}


		public static CResult GetData(string sCode, params string[] asArgs)
        {

			return GetData(sCode, 0, asArgs);
	 
		}


		public static CResult SetData(string sCode, params string[] asArgs)
        {

			return SetData(sCode, 0, asArgs);
		 
		}

		public static CResult GetData(string sCode, int nSqlNo, params string[] asArgs)
        {
			CResult ret = GetQuery(sCode, nSqlNo, asArgs);

			if(ret.IsSucceed)
            {
				string sSql = ret.Value.ToString();
				enDatas eData = (enDatas)ret.Value2;

				ret = GetData(eData, sSql, GetParameters("", asArgs));
            }

			ret.SqlCode = sCode;
			ret.SqlNo = nSqlNo;
			// asArgs must not be null here. A params call with no arguments gives an empty array
			// of length 0.
			ret.ArgCount = asArgs.Length;
			if (ret.IsFailed && ret.Count > 0)
			{
				ret.GetItem(0).SqlCode = sCode;
			}

			return ret;
		}


		/// <summary>
		/// Runs SQL text directly on connection nDataNo, with no template lookup and no parameters.
		/// The first error is tagged "Direct".
		/// </summary>
		public static CResult GetQuery(string sSql, int nDataNo = 0)
		{
			enDatas eData = (enDatas)nDataNo;
			CResult ret = GetData(eData, sSql);

			ret.SqlCode = "";
			ret.SqlNo = nDataNo;
			ret.ArgCount = 0;
			if (ret.IsFailed && ret.Count > 0)
			{
				ret.GetItem(0).SqlCode = "Direct";
			}

			return ret;
		}


		public static CResult SetQuery(string sSql, int nDataNo = 0)
		{

			enDatas eData = (enDatas)nDataNo;
			CResult ret = SetData(eData, sSql);

			ret.SqlCode = "";
			ret.SqlNo = nDataNo;
			ret.ArgCount = 0;
			if (ret.IsFailed && ret.Count > 0)
			{
				ret.GetItem(0).SqlCode = "Direct";
			}

			return ret;
		}



		public static CResult SetData(string sCode, int nSqlNo, params string[] asArgs)
        {
			CResult ret = GetQuery(sCode, nSqlNo, asArgs);

			if (ret.IsSucceed)
			{
				string sSql = ret.Value.ToString();
				enDatas eData = (enDatas)ret.Value2;

				ret = SetData(eData, sSql, GetParameters("", asArgs));
			}

			ret.SqlCode = sCode;
			ret.SqlNo = nSqlNo;
			ret.ArgCount = asArgs.Length;
			if (ret.IsFailed && ret.Count > 0)
			{
				ret.GetItem(0).SqlCode = sCode;
			}

			return ret;
		}

		public static CResult SetDataMany(string sCode, int nSqlNo, List<string[]> lstArgs)
		{
			CResult ret = GetQuery(sCode, nSqlNo, (string[])null);

			if (ret.IsSucceed)
			{
				string sSql = ret.Value.ToString();
				enDatas eData = (enDatas)ret.Value2;

				string sQuery = "";
				List<MySqlParameter> lstParams = new List<MySqlParameter>();
				for(int i = 0; i < lstArgs.Count; i++ )
                {
					string[] asRow = lstArgs[i];

					// Each row gets its own prefix, so row 0 uses @r0p0, @r0p1 and row 1 uses
					// @r1p0. This keeps parameter names distinct inside one command.
					sQuery += GetParameterQuery(sSql, "r" + i, asRow.Length);
					lstParams.AddRange(GetParameters("r" + i, asRow));

					// The statements are joined by semicolons and sent as one command, so
					// SetData's single transaction commits or rolls back every row together.
					sQuery += " \r\n ; \r\n ";
				}

				ret = SetData(eData, sQuery, lstParams.ToArray());
			}

			ret.SqlCode = sCode;
			ret.SqlNo = nSqlNo;
			ret.ArgCount = 0;
			if (ret.IsFailed && ret.Count > 0)
			{
				ret.GetItem(0).SqlCode = sCode;
			}

			return ret;
		}


		// The template's arguments {0}, {1}, quoted ('{0}') or not, become the parameters @p0, @p1 (after sPrefix).
		private static string GetParameterQuery(string sSql, string sPrefix, int nCount)
		{
			string[] asNames = new string[nCount];
			for (int i = 0; i < nCount; i++)
			{
				asNames[i] = "@" + sPrefix + "p" + i;
			}

			// Example: "Where id='{0}' And n={1}" with prefix "r2" and count 2. The regex drops
			// the quotes around {0}, then Format gives "Where id=@r2p0 And n=@r2p1".
			return string.Format(Regex.Replace(sSql, @"'(\{\d+\})'", "$1"), asNames);
		}


		private static MySqlParameter[] GetParameters(string sPrefix, string[] asArgs)
		{
			MySqlParameter[] aParams = new MySqlParameter[asArgs.Length];
			for (int i = 0; i < asArgs.Length; i++)
			{
				// Names match GetParameterQuery's for the same prefix. Null arguments are sent as
				// empty strings.
				aParams[i] = new MySqlParameter("@" + sPrefix + "p" + i, asArgs[i] ?? "");
			}

			return aParams;
		}


		private static MySqlConnection CreateConnection(string sConnection)
		{
			 
			MySqlConnection conn = new MySqlConnection(sConnection);


			return conn;
		}


		private static CResult GetData(enDatas eData, string sSql, params MySqlParameter[] aParams)
		{
			CResult ret = new CResult();

			try
			{
				// ConnectionList is null until InitializeMember runs, and the resulting exception
				// lands in the outer catch. An unknown key is only a warning.
				if (ConnectionList.ContainsKey(eData))
				{
					var conn = CreateConnection(ConnectionList[eData]);
					if (conn.State != ConnectionState.Open)
					{
						conn.Open();
					}

					DataTable dt = new DataTable();

					MySqlDataAdapter adp = new MySqlDataAdapter(sSql, conn);
					if (aParams != null && aParams.Length > 0)
					{
						adp.SelectCommand.Parameters.AddRange(aParams);
					}

					try
					{
						// A Fill failure is recorded, and the adapter and connection are still
						// closed below.
						adp.Fill(dt);

						ret.SetValue(CResult.enValueStyle.DataTable, dt);
						ret.LastQuery = sSql;
					}
					catch (Exception exx)
					{
						ret.AddError(exx, sSql);
					}

					adp.Dispose();
					adp = null;

					conn.Close();
					conn.Dispose();

				}
				else
                {
					ret.AddWarning(CResources.enMesasge.NoDatabase, sSql, "Get MySQL Connecton");
                }

			}
			catch (Exception ex)
			{
				ret.AddError(ex, sSql);
			}



			return ret;
		}



		private static CResult SetData(enDatas eData, string sSql, params MySqlParameter[] aParams)
		{
			CResult ret = new CResult();

			try
			{
				if (ConnectionList.ContainsKey(eData))
				{
					var conn = CreateConnection(ConnectionList[eData]);
					if (conn.State != ConnectionState.Open)
					{
						conn.Open();
					}

					MySqlTransaction trans = conn.BeginTransaction();

					MySqlCommand cmd = new MySqlCommand(sSql, conn);
					// CommandTimeout is in seconds, so 1200 allows twenty minutes.
					cmd.CommandTimeout = 1200;
					cmd.Transaction = trans;
					if (aParams != null && aParams.Length > 0)
					{
						cmd.Parameters.AddRange(aParams);
					}

					try
					{
						// The result value is the affected-row count that ExecuteNonQuery reports.
						// On failure the transaction is rolled back, so no statement of the batch
						// stays applied.
						int nR =cmd.ExecuteNonQuery();
						trans.Commit();

						ret.SetValue(CResult.enValueStyle.Int, nR);
						ret.LastQuery = sSql;
					}
					catch (Exception exx)
					{
						trans.Rollback();
						ret.AddError(exx, sSql);
					}
					finally
					{
						cmd.Dispose();
						cmd = null;
					}

					conn.Close();
					conn.Dispose();

				}
				else
                {
					ret.AddWarning(CResources.enMesasge.NoDatabase, sSql, "Get MySQL Connecton");
                }

			}
			catch (Exception ex)
			{
				ret.AddError(ex, sSql);
			}

			return ret;
		}
	}
}
