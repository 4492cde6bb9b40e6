// Stands in for Oracle.ManagedDataAccess.Client.OracleCommand and OracleDataAdapter (Oracle's
// managed ADO.NET provider). Text commands run as they are on PostgreSQL through Npgsql (:name binds
// a parameter there too). A stored procedure or function call becomes a call of the PostgreSQL
// function of that name with the input parameters in their order:
//   - with a ReturnValue parameter:  SELECT name(inputs)          -> the parameter's Value;
//   - with a RefCursor output:       SELECT * FROM name(inputs)   -> the rows the command reads;
//   - otherwise:                     SELECT * FROM name(inputs)   -> the output parameters, taken
//                                    from the first row by name, else by their order.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Npgsql;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleCommand : DbCommand
    {
        private readonly OracleParameterCollection m_oParameters = new OracleParameterCollection();

        public OracleCommand() { }

        public OracleCommand(string sCommandText, OracleConnection oConnection)
        {
            CommandText = sCommandText;
            Connection = oConnection;
        }

        public override string CommandText { get; set; } = "";
        public override int CommandTimeout { get; set; } = 0;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }

        public new OracleConnection Connection { get; set; }

        protected override DbConnection DbConnection
        {
            get { return Connection; }
            set { Connection = (OracleConnection)value; }
        }

        public new OracleParameterCollection Parameters
        {
            get { return m_oParameters; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return m_oParameters; }
        }

        protected override DbTransaction DbTransaction { get; set; }

        /// <summary>
        /// Cancel does nothing here, so a command that is already running keeps running; the real
        /// OracleCommand asks the server to stop it.
        /// </summary>
        public override void Cancel() { }
        public override void Prepare() { }

        protected override DbParameter CreateDbParameter()
        {
            return new OracleParameter();
        }

        public override int ExecuteNonQuery()
        {
            if (CommandType != CommandType.StoredProcedure)
            {
                using (NpgsqlCommand cmd = CreateTextCommand())
                {
                    return cmd.ExecuteNonQuery();
                }
            }

            CallProcedure();
            return -1;
        }

        public override object ExecuteScalar()
        {
            if (CommandType != CommandType.StoredProcedure)
            {
                using (NpgsqlCommand cmd = CreateTextCommand())
                {
                    return cmd.ExecuteScalar();
                }
            }

            CallProcedure();
            OracleParameter oReturn = Outputs().FirstOrDefault();
            return oReturn == null ? null : oReturn.Value;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            if (CommandType != CommandType.StoredProcedure)
            {
                return CreateTextCommand().ExecuteReader(behavior);
            }

            if (m_oParameters.Cast<OracleParameter>().Any(x => x.OracleDbType == OracleDbType.RefCursor && !x.IsInput))
            {
                // The rows come straight back as this reader, and the RefCursor parameter's Value
                // is left as it was, whereas the real provider also sets that Value to a cursor
                // object.
                return CreateCallCommand(false).ExecuteReader(behavior);
            }

            // No cursor: the call only fills the output parameters and gives no rows.
            CallProcedure();
            return new DataTable().CreateDataReader();
        }

        private NpgsqlCommand CreateTextCommand()
        {
            NpgsqlCommand cmd = new NpgsqlCommand(CommandText, Inner());
            foreach (OracleParameter p in m_oParameters)
            {
                // Parameters bind by name here, with a leading colon dropped, so their order in
                // the collection does not matter; the real provider binds by position unless
                // BindByName is set.
                cmd.Parameters.AddWithValue(p.ParameterName.TrimStart(':'), p.ToProviderValue());
            }
            return cmd;
        }

        private NpgsqlCommand CreateCallCommand(bool bScalar)
        {
            NpgsqlCommand cmd = new NpgsqlCommand("", Inner());
            List<string> lstArgs = new List<string>();
            foreach (OracleParameter p in m_oParameters)
            {
                if (!p.IsInput) continue;
                string sName = "p" + lstArgs.Count;
                lstArgs.Add("@" + sName);
                cmd.Parameters.AddWithValue(sName, p.ToProviderValue());
            }

            string sCall = string.Format("{0}({1})", CommandText.Trim(), string.Join(", ", lstArgs));
            cmd.CommandText = bScalar ? "SELECT " + sCall : "SELECT * FROM " + sCall;
            return cmd;
        }

        private IEnumerable<OracleParameter> Outputs()
        {
            return m_oParameters.Cast<OracleParameter>().Where(x => !x.IsInput);
        }

        private void CallProcedure()
        {
            OracleParameter oReturn = Outputs().FirstOrDefault(x => x.Direction == ParameterDirection.ReturnValue);
            if (oReturn != null)
            {
                using (NpgsqlCommand cmd = CreateCallCommand(true))
                {
                    oReturn.Value = cmd.ExecuteScalar();
                }
                return;
            }

            List<OracleParameter> lstOutputs = Outputs().ToList();
            using (NpgsqlCommand cmd = CreateCallCommand(false))
            using (NpgsqlDataReader dr = cmd.ExecuteReader())
            {
                if (!dr.Read()) return;

                for (int i = 0; i < lstOutputs.Count; i++)
                {
                    int nOrdinal = -1;
                    for (int c = 0; c < dr.FieldCount; c++)
                    {
                        if (string.Equals(dr.GetName(c), lstOutputs[i].ParameterName, StringComparison.OrdinalIgnoreCase)) nOrdinal = c;
                    }
                    if (nOrdinal == -1 && i < dr.FieldCount) nOrdinal = i;
                    if (nOrdinal > -1) lstOutputs[i].Value = dr.GetValue(nOrdinal);
                }
            }
        }

        private NpgsqlConnection Inner()
        {
            if (Connection == null || Connection.Inner == null || Connection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException("Connection must be open for this operation");
            }
            return Connection.Inner;
        }
    }

    public class OracleDataAdapter : DbDataAdapter
    {
        public OracleDataAdapter() { }

        public OracleDataAdapter(OracleCommand oSelectCommand)
        {
            SelectCommand = oSelectCommand;
        }

        public OracleDataAdapter(string sSelectCommandText, OracleConnection oConnection)
        {
            SelectCommand = new OracleCommand(sSelectCommandText, oConnection);
        }

        public new OracleCommand SelectCommand
        {
            get { return (OracleCommand)base.SelectCommand; }
            set { base.SelectCommand = value; }
        }
    }
}
