/*
 * Helpers over ADO.NET DataTables. Sort rebuilds a table in a new row order. The two IsEmpty
 * overloads treat a missing, failed, row-less or column-less table as empty.
 */
using System;
using System.Data;

namespace dorvevia.basic.Data
{
	public class CData
	{
		#region "Static Memberes and Methods"
		/// <summary>
		/// The input table is cleared and disposed, so callers must keep only the returned table.
		/// sSort uses DataTable.Select sort syntax, e.g. "name DESC".
		/// </summary>
		public static DataTable Sort(DataTable dt, string sSort)
		{
			DataRow[] rowList = dt.Select("", sSort);

		 
			DataTable dtNew = new DataTable();

			for (int i = 0; i < dt.Columns.Count; i++)
			{
				dtNew.Columns.Add(dt.Columns[i].ColumnName, dt.Columns[i].DataType, dt.Columns[i].Expression);
			}

			for (int i = 0; i < rowList.Length; i++)
			{ 
				dtNew.Rows.Add(rowList[i].ItemArray);
			}

			dt.Clear();
			dt.Dispose();
			return dtNew;
		}


		public static bool IsEmpty(CResult ret)
		{
			bool bR = true;

			// A value that is not a DataTable becomes null and so counts as empty.
			if (ret.IsSucceed)
			{
				DataTable dt = ret.Value as DataTable;
				return IsEmpty(dt);
			}

			return bR;
		}

		public static bool IsEmpty(DataTable dt)
        {
            bool bR = false;

            if (dt == null || dt.Rows.Count.Equals(0) || dt.Columns.Count.Equals(0))
			{
				bR = true;
            }

            return bR;
        }
		#endregion "Static Memberes and Methods"
	}
}
