// Stands in for Sybase.Data.AseClient.AseCommand, AseParameter, AseParameterCollection, AseDbType
// and AseDataReader (the Sybase ASE ADO.NET provider). Text commands run as they are on PostgreSQL
// through Npgsql; a stored procedure becomes SELECT * FROM name(param => value, ...), the
// parameters bound by their names without the leading @, each value converted to the type its
// AseDbType names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace Sybase.Data.AseClient
{
    /// <summary>The ASE types the callers name.</summary>
    public enum AseDbType
    {
        /// <summary>
        /// Only these two members exist in this stub, unlike the Sybase provider's AseDbType, which
        /// names many more ASE types.
        /// </summary>
        VarChar,
        DateTime,
    }

    public class AseCommand : DbCommand
    {
        private readonly AseParameterCollection m_oParameters = new AseParameterCollection();

        public override string CommandText { get; set; } = "";
        /// <summary>
        /// CommandTimeout is kept but never handed to the Npgsql command, so it has no effect in
        /// this stub, unlike the Sybase command, which stops waiting after that many seconds.
        /// </summary>
        public override int CommandTimeout { get; set; } = 0;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }

        public new AseConnection Connection { get; set; }

        protected override DbConnection DbConnection
        {
            get { return Connection; }
            set { Connection = (AseConnection)value; }
        }

        public new AseParameterCollection Parameters
        {
            get { return m_oParameters; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return m_oParameters; }
        }

        protected override DbTransaction DbTransaction { get; set; }

        /// <summary>
        /// Cancel and Prepare do nothing in this stub, unlike the Sybase command, which cancels a
        /// running command or prepares the statement on the server.
        /// </summary>
        public override void Cancel() { }
        public override void Prepare() { }

        protected override DbParameter CreateDbParameter()
        {
            return new AseParameter();
        }

        public override int ExecuteNonQuery()
        {
            using (NpgsqlCommand cmd = CreateCommand())
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public override object ExecuteScalar()
        {
            using (NpgsqlCommand cmd = CreateCommand())
            {
                return cmd.ExecuteScalar();
            }
        }

        public new AseDataReader ExecuteReader()
        {
            return new AseDataReader(CreateCommand().ExecuteReader());
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return new AseDataReader(CreateCommand().ExecuteReader(behavior));
        }

        private NpgsqlCommand CreateCommand()
        {
            if (Connection == null || Connection.Inner == null || Connection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException("Connection must be open for this operation");
            }

            NpgsqlCommand cmd = new NpgsqlCommand("", Connection.Inner);
            if (CommandType != CommandType.StoredProcedure)
            {
                cmd.CommandText = CommandText;
                foreach (AseParameter p in m_oParameters)
                {
                    cmd.Parameters.AddWithValue(p.ParameterName.TrimStart('@'), p.ToProviderValue());
                }
                return cmd;
            }

            List<string> lstArgs = new List<string>();
            foreach (AseParameter p in m_oParameters)
            {
                // Output and return-value parameters are left out of the call and never get values
                // back in this stub, unlike the Sybase command, which fills them once a stored
                // procedure has run.
                if (p.Direction != ParameterDirection.Input && p.Direction != ParameterDirection.InputOutput) continue;
                string sName = p.ParameterName.TrimStart('@');
                string sBind = "p" + lstArgs.Count;
                lstArgs.Add(string.Format("{0} => @{1}", sName, sBind));
                cmd.Parameters.AddWithValue(sBind, p.ToProviderValue());
            }
            cmd.CommandText = string.Format("SELECT * FROM {0}({1})", CommandText.Trim(), string.Join(", ", lstArgs));
            return cmd;
        }
    }

    public class AseParameter : DbParameter
    {
        private AseDbType m_eAseDbType = AseDbType.VarChar;
        private bool m_bTypeSet = false;

        public AseDbType AseDbType
        {
            get { return m_eAseDbType; }
            set { m_eAseDbType = value; m_bTypeSet = true; }
        }

        public override DbType DbType
        {
            // Any type but DateTime reads back as String, and any DbType set other than DateTime
            // or Date becomes VarChar, unlike the Sybase parameter, which keeps its own ASE type
            // for each DbType.
            get { return m_eAseDbType == AseDbType.DateTime ? DbType.DateTime : DbType.String; }
            set { AseDbType = (value == DbType.DateTime || value == DbType.Date) ? AseDbType.DateTime : AseDbType.VarChar; }
        }

        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; } = "";
        public override int Size { get; set; }
        public override string SourceColumn { get; set; } = "";
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }

        public override void ResetDbType()
        {
            m_eAseDbType = AseDbType.VarChar;
            m_bTypeSet = false;
        }

        internal object ToProviderValue()
        {
            if (Value == null || Value is DBNull) return DBNull.Value;
            if (!m_bTypeSet) return Value;
            if (m_eAseDbType == AseDbType.DateTime) return Convert.ToDateTime(Value);
            return Convert.ToString(Value);
        }
    }

    public class AseParameterCollection : DbParameterCollection
    {
        private readonly List<AseParameter> m_lstItems = new List<AseParameter>();

        public AseParameter Add(AseParameter oParam)
        {
            m_lstItems.Add(oParam);
            return oParam;
        }

        public override int Count { get { return m_lstItems.Count; } }
        public override object SyncRoot { get { return ((ICollection)m_lstItems).SyncRoot; } }

        public override int Add(object value)
        {
            m_lstItems.Add((AseParameter)value);
            return m_lstItems.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (object o in values) Add(o);
        }

        public override void Clear() { m_lstItems.Clear(); }
        public override bool Contains(object value) { return m_lstItems.Contains(value as AseParameter); }
        public override bool Contains(string value) { return IndexOf(value) > -1; }
        public override void CopyTo(Array array, int index) { ((ICollection)m_lstItems).CopyTo(array, index); }
        public override IEnumerator GetEnumerator() { return m_lstItems.GetEnumerator(); }
        public override int IndexOf(object value) { return m_lstItems.IndexOf(value as AseParameter); }

        public override int IndexOf(string parameterName)
        {
            return m_lstItems.FindIndex(x => string.Equals(x.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
        }

        public override void Insert(int index, object value) { m_lstItems.Insert(index, (AseParameter)value); }
        public override void Remove(object value) { m_lstItems.Remove(value as AseParameter); }
        public override void RemoveAt(int index) { m_lstItems.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { m_lstItems.RemoveAt(IndexOf(parameterName)); }
        protected override DbParameter GetParameter(int index) { return m_lstItems[index]; }
        protected override DbParameter GetParameter(string parameterName) { return m_lstItems[IndexOf(parameterName)]; }
        protected override void SetParameter(int index, DbParameter value) { m_lstItems[index] = (AseParameter)value; }
        protected override void SetParameter(string parameterName, DbParameter value) { m_lstItems[IndexOf(parameterName)] = (AseParameter)value; }
    }

    /// <summary>Reads the rows of an AseCommand: each call hands on to the Npgsql reader.</summary>
    public class AseDataReader : DbDataReader
    {
        private readonly NpgsqlDataReader m_oReader;

        internal AseDataReader(NpgsqlDataReader oReader)
        {
            m_oReader = oReader;
        }

        public override object this[int ordinal] { get { return m_oReader[ordinal]; } }
        public override object this[string name] { get { return m_oReader[name]; } }
        public override int Depth { get { return m_oReader.Depth; } }
        public override int FieldCount { get { return m_oReader.FieldCount; } }
        public override bool HasRows { get { return m_oReader.HasRows; } }
        public override bool IsClosed { get { return m_oReader.IsClosed; } }
        public override int RecordsAffected { get { return m_oReader.RecordsAffected; } }

        public override bool GetBoolean(int ordinal) { return m_oReader.GetBoolean(ordinal); }
        public override byte GetByte(int ordinal) { return m_oReader.GetByte(ordinal); }
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return m_oReader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override char GetChar(int ordinal) { return m_oReader.GetChar(ordinal); }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return m_oReader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override string GetDataTypeName(int ordinal) { return m_oReader.GetDataTypeName(ordinal); }
        public override DateTime GetDateTime(int ordinal) { return m_oReader.GetDateTime(ordinal); }
        public override decimal GetDecimal(int ordinal) { return m_oReader.GetDecimal(ordinal); }
        public override double GetDouble(int ordinal) { return m_oReader.GetDouble(ordinal); }
        public override IEnumerator GetEnumerator() { return m_oReader.GetEnumerator(); }
        public override Type GetFieldType(int ordinal) { return m_oReader.GetFieldType(ordinal); }
        public override float GetFloat(int ordinal) { return m_oReader.GetFloat(ordinal); }
        public override Guid GetGuid(int ordinal) { return m_oReader.GetGuid(ordinal); }
        public override short GetInt16(int ordinal) { return m_oReader.GetInt16(ordinal); }
        public override int GetInt32(int ordinal) { return m_oReader.GetInt32(ordinal); }
        public override long GetInt64(int ordinal) { return m_oReader.GetInt64(ordinal); }
        public override string GetName(int ordinal) { return m_oReader.GetName(ordinal); }
        public override int GetOrdinal(string name) { return m_oReader.GetOrdinal(name); }
        public override DataTable GetSchemaTable() { return m_oReader.GetSchemaTable(); }
        public override string GetString(int ordinal) { return m_oReader.GetString(ordinal); }
        public override object GetValue(int ordinal) { return m_oReader.GetValue(ordinal); }
        public override int GetValues(object[] values) { return m_oReader.GetValues(values); }
        public override bool IsDBNull(int ordinal) { return m_oReader.IsDBNull(ordinal); }
        public override bool NextResult() { return m_oReader.NextResult(); }
        public override bool Read() { return m_oReader.Read(); }
        public override void Close() { m_oReader.Close(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) m_oReader.Dispose();
            base.Dispose(disposing);
        }
    }
}
