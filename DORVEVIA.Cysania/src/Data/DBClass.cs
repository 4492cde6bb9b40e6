/*
 * Static database helpers: Sort returns a reordered copy of a DataTable, while GetData and SetData
 * pick a handler by the enDataBase value and wrap the outcome in a CResult. The MySQL read and
 * write handlers share one static connection, which is created on first use and opened only if it
 * is not already open. It is closed afterwards unless bKeepAlive is true, in which case a later
 * MySqlClose call releases it.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using MySql.Data.MySqlClient;

namespace DORVEVIA.Cysania.Data
{
    public class DBClass
    {
        //정렬
        public static DataTable Sort(DataTable dt, string sSort)
        {
            // The empty filter keeps every row, and sSort is a DataTable sort expression such as
            // "Name ASC, Age DESC", which orders rows by Name and breaks ties by descending Age.
            DataRow[] sortingRows = dt.Select("", sSort);
            DataTable sortingTable = new DataTable();
            for (int columnIndex = 0; columnIndex < dt.Columns.Count; columnIndex++)
            {
                // Only the name, type and expression of each column are copied, so keys,
                // constraints and default values are not carried over.
                sortingTable.Columns.Add(dt.Columns[columnIndex].ColumnName, dt.Columns[columnIndex].DataType, dt.Columns[columnIndex].Expression);
            }

            for (int rowIndex = 0; rowIndex < sortingRows.Length; rowIndex++)
            {
                sortingTable.Rows.Add(sortingRows[rowIndex].ItemArray);
            }

            // The input table is emptied and disposed, so callers must use only the returned table
            // afterwards.
            dt.Clear();
            dt.Dispose();

            return sortingTable;
        }

        public enum enDataBase
        {
            None = 0,
            MySql = 1
        }

        /// <summary>
        /// For None, the result holds only a warning and no data. Connection and query failures are
        /// recorded in the result rather than thrown.
        /// </summary>
        public static CResult GetData(enDataBase eDB, bool bKeepAlive, string sConnStr, string sQuery)
        {
            CResult oResult = new CResult();

            switch (eDB)
            {
                case enDataBase.MySql: oResult = MySqlGetData(bKeepAlive, sConnStr, sQuery); break;

                default: oResult.AddWarning("Not found DataBase", eDB.ToString()); break;
            }

            return oResult;
        }

        /// <summary>
        /// Dispatches like GetData but runs a statement that returns no rows, so the result data is
        /// an Int count of affected rows.
        /// </summary>
        public static CResult SetData(enDataBase eDB, bool bKeepAlive, string sConnStr, string sQuery)
        {
            CResult oResult = new CResult();

            switch (eDB)
            {
                case enDataBase.MySql: oResult = MySqlSetData(bKeepAlive, sConnStr, sQuery); break;

                default: oResult.AddWarning("Not found DataBase", eDB.ToString()); break;
            }

            return oResult;
        }

        /// <summary>
        /// One connection is shared by every MySQL call. It stays open between calls while callers
        /// pass bKeepAlive, and MySqlClose disposes it and resets the field to null.
        /// </summary>
        private static MySqlConnection MySqlDbConn { get; set; } = null;

        private static CResult MySqlGetData(bool bKeepAlive, string sConnStr, string sQuery)
        {
            CResult oResult = new CResult();

            if (MySqlDbConn == null)
                MySqlDbConn = new MySqlConnection();

            try
            {
                // A connection that is already open is reused as is, so a different sConnStr
                // passed while it is kept alive has no effect.
                if (MySqlDbConn.State != ConnectionState.Open)
                {
                    MySqlDbConn.ConnectionString = sConnStr;
                    MySqlDbConn.Open();
                }

                MySqlDataAdapter oAdapter = new MySqlDataAdapter(sQuery, MySqlDbConn);
                try
                {
                    DataTable dt = new DataTable();
                    // Fill leaves an already-open connection open, which is what lets a later call
                    // reuse it when bKeepAlive is true.
                    oAdapter.Fill(dt);
                    oResult.SetData(CResult.enDataStyle.DataTable, dt);
                }
                catch (Exception ex)
                {
                    oResult.AddError("MySqlGetData ; Adapter", ex);
                }
                finally
                {
                    oAdapter.Dispose();
                    oAdapter = null;
                }
            }
            catch (Exception exMySQL)
            {
                oResult.AddError("MySqlGetData : Connection", exMySQL);
            }
            finally
            {
                // This runs after both success and failure, so without bKeepAlive the shared
                // connection is discarded even when Open threw.
                if (!bKeepAlive)
                {
                    MySqlClose();
                }
            }

            return oResult;
        }

        private static CResult MySqlSetData(bool bKeepAlive, string sConnStr, string sQuery)
        {
            CResult oResult = new CResult();

            if (MySqlDbConn == null)
                MySqlDbConn = new MySqlConnection();

            try
            {
                if (MySqlDbConn.State != ConnectionState.Open)
                {
                    MySqlDbConn.ConnectionString = sConnStr;
                    MySqlDbConn.Open();
                }

                MySqlCommand oCommand = new MySqlCommand(sQuery, MySqlDbConn);
                try
                {
                    int result = oCommand.ExecuteNonQuery();
                    // result is the number of rows the statement changed.
                    oResult.SetData(CResult.enDataStyle.Int, result);
                }
                catch (Exception ex)
                {
                    oResult.AddError("MySqlGetData : Adapter", ex);
                }
                finally
                {
                    oCommand.Dispose();
                    oCommand = null;
                }
            }
            catch (Exception exMySQL)
            {
                oResult.AddError("MySqlGetData : Connection", exMySQL);
            }
            finally
            {
                if (!bKeepAlive)
                {
                    MySqlClose();
                }
            }

            return oResult;
        }

        /// <summary>
        /// Does nothing when no connection exists. Otherwise it closes and disposes the connection
        /// and clears the field, so the next call builds a new one.
        /// </summary>
        public static void MySqlClose()
        {
            if (MySqlDbConn != null)
            {
                if (MySqlDbConn.State == ConnectionState.Open)
                    MySqlDbConn.Close();

                MySqlDbConn.Dispose();
                MySqlDbConn = null;
            }
        }
    }
}
