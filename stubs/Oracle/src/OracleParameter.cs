// Stands in for Oracle.ManagedDataAccess.Client.OracleParameter, OracleParameterCollection and
// OracleDbType (Oracle's managed ADO.NET provider): the values travel to PostgreSQL through Npgsql,
// converted to the CLR type that the OracleDbType names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    /// <summary>The Oracle types the callers name. RefCursor marks the rows a procedure returns.</summary>
    public enum OracleDbType
    {
        Varchar2,
        Int32,
        Date,
        RefCursor,
    }

    public class OracleParameter : DbParameter
    {
        private OracleDbType m_eOracleDbType = OracleDbType.Varchar2;
        private bool m_bTypeSet = false;

        public OracleParameter() { }

        public OracleParameter(string sName, object oValue)
        {
            // The type stays unset here, so OracleDbType reads Varchar2 and the value goes to
            // PostgreSQL unconverted; the real provider infers the type from the value, so an int
            // gives Int32.
            ParameterName = sName;
            Value = oValue;
        }

        public OracleParameter(string sName, OracleDbType eType, ParameterDirection eDirection)
            : this(sName, eType, 0, null, eDirection) { }

        public OracleParameter(string sName, OracleDbType eType, object oValue, ParameterDirection eDirection)
            : this(sName, eType, 0, oValue, eDirection) { }

        public OracleParameter(string sName, OracleDbType eType, int nSize, object oValue, ParameterDirection eDirection)
        {
            ParameterName = sName;
            OracleDbType = eType;
            Size = nSize;
            Value = oValue;
            Direction = eDirection;
        }

        public OracleDbType OracleDbType
        {
            get { return m_eOracleDbType; }
            set { m_eOracleDbType = value; m_bTypeSet = true; }
        }

        public override DbType DbType
        {
            get
            {
                switch (m_eOracleDbType)
                {
                    case OracleDbType.Int32: return DbType.Int32;
                    case OracleDbType.Date: return DbType.DateTime;
                    case OracleDbType.RefCursor: return DbType.Object;
                    default: return DbType.String;
                }
            }
            set
            {
                switch (value)
                {
                    case DbType.Int32: OracleDbType = OracleDbType.Int32; break;
                    case DbType.Date:
                    case DbType.DateTime: OracleDbType = OracleDbType.Date; break;
                    // Every other DbType becomes Varchar2 here, such as DbType.Decimal or
                    // DbType.Int64, while the real provider has a matching OracleDbType for each
                    // of these.
                    default: OracleDbType = OracleDbType.Varchar2; break;
                }
            }
        }

        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; } = "";
        /// <summary>
        /// Size is stored but nothing reads it, so output values are never bounded by it; the real
        /// provider uses it as the buffer size for Varchar2 output parameters.
        /// </summary>
        public override int Size { get; set; }
        public override string SourceColumn { get; set; } = "";
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }

        public override void ResetDbType()
        {
            m_eOracleDbType = OracleDbType.Varchar2;
            m_bTypeSet = false;
        }

        /// <summary>The value as PostgreSQL gets it: converted to the type the parameter names.</summary>
        internal object ToProviderValue()
        {
            if (Value == null || Value is DBNull) return DBNull.Value;
            if (!m_bTypeSet) return Value;

            switch (m_eOracleDbType)
            {
                case OracleDbType.Int32: return Convert.ToInt32(Value);
                case OracleDbType.Date: return Convert.ToDateTime(Value);
                default: return Convert.ToString(Value);
            }
        }

        internal bool IsInput
        {
            get { return Direction == ParameterDirection.Input || Direction == ParameterDirection.InputOutput; }
        }
    }

    public class OracleParameterCollection : DbParameterCollection
    {
        private readonly List<OracleParameter> m_lstItems = new List<OracleParameter>();

        public OracleParameter Add(OracleParameter oParam)
        {
            m_lstItems.Add(oParam);
            return oParam;
        }

        public OracleParameter Add(string sName, OracleDbType eType, object oValue, ParameterDirection eDirection)
        {
            return Add(new OracleParameter(sName, eType, oValue, eDirection));
        }

        public OracleParameter Add(string sName, OracleDbType eType, ParameterDirection eDirection)
        {
            return Add(new OracleParameter(sName, eType, eDirection));
        }

        public new OracleParameter this[int index]
        {
            get { return m_lstItems[index]; }
            set { m_lstItems[index] = value; }
        }

        public new OracleParameter this[string sName]
        {
            get { return m_lstItems[IndexOf(sName)]; }
            set { m_lstItems[IndexOf(sName)] = value; }
        }

        public override int Count { get { return m_lstItems.Count; } }
        public override object SyncRoot { get { return ((ICollection)m_lstItems).SyncRoot; } }

        public override int Add(object value)
        {
            m_lstItems.Add((OracleParameter)value);
            return m_lstItems.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (object o in values) Add(o);
        }

        public override void Clear() { m_lstItems.Clear(); }
        public override bool Contains(object value) { return m_lstItems.Contains(value as OracleParameter); }
        public override bool Contains(string value) { return IndexOf(value) > -1; }
        public override void CopyTo(Array array, int index) { ((ICollection)m_lstItems).CopyTo(array, index); }
        public override IEnumerator GetEnumerator() { return m_lstItems.GetEnumerator(); }
        public override int IndexOf(object value) { return m_lstItems.IndexOf(value as OracleParameter); }

        public override int IndexOf(string parameterName)
        {
            return m_lstItems.FindIndex(x => string.Equals(x.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
        }

        public override void Insert(int index, object value) { m_lstItems.Insert(index, (OracleParameter)value); }
        public override void Remove(object value) { m_lstItems.Remove(value as OracleParameter); }
        public override void RemoveAt(int index) { m_lstItems.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { m_lstItems.RemoveAt(IndexOf(parameterName)); }
        protected override DbParameter GetParameter(int index) { return m_lstItems[index]; }
        protected override DbParameter GetParameter(string parameterName) { return this[parameterName]; }
        protected override void SetParameter(int index, DbParameter value) { m_lstItems[index] = (OracleParameter)value; }
        protected override void SetParameter(string parameterName, DbParameter value) { this[parameterName] = (OracleParameter)value; }
    }
}
