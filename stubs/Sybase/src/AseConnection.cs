// Stands in for Sybase.Data.AseClient.AseConnection (the Sybase ASE ADO.NET provider), which cannot
// be had here: it opens an Npgsql connection to PostgreSQL instead, translating the ASE connection
// string (Data Source, Port, Database, Uid, Pwd) into Npgsql's.
using System;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace Sybase.Data.AseClient
{
    public class AseConnection : DbConnection
    {
        private string m_sConnectionString = "";
        private NpgsqlConnection m_oConnection = null;

        public AseConnection() { }

        public AseConnection(string sConnectionString)
        {
            m_sConnectionString = sConnectionString;
        }

        internal NpgsqlConnection Inner
        {
            get { return m_oConnection; }
        }

        public override string ConnectionString
        {
            get { return m_sConnectionString; }
            set { m_sConnectionString = value; }
        }

        public override ConnectionState State
        {
            get { return m_oConnection == null ? ConnectionState.Closed : m_oConnection.State; }
        }

        public override string Database
        {
            get { return m_oConnection == null ? "" : m_oConnection.Database; }
        }

        public override string DataSource
        {
            get { return m_oConnection == null ? "" : m_oConnection.DataSource; }
        }

        public override string ServerVersion
        {
            get { return m_oConnection == null ? "" : m_oConnection.ServerVersion; }
        }

        public override void Open()
        {
            if (m_oConnection == null)
            {
                // Connects to PostgreSQL through Npgsql using the translated string, where the
                // real provider opens a session on a Sybase ASE server.
                m_oConnection = new NpgsqlConnection(ToNpgsql(m_sConnectionString));
            }
            m_oConnection.Open();
        }

        public override void Close()
        {
            if (m_oConnection != null)
            {
                m_oConnection.Close();
            }
        }

        public override void ChangeDatabase(string databaseName)
        {
            m_oConnection.ChangeDatabase(databaseName);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            // Hands back Npgsql's own transaction object, where the real provider returns an
            // AseTransaction.
            return m_oConnection.BeginTransaction(isolationLevel);
        }

        protected override DbCommand CreateDbCommand()
        {
            AseCommand cmd = new AseCommand();
            cmd.Connection = this;
            return cmd;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_oConnection != null)
            {
                m_oConnection.Dispose();
                m_oConnection = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>ASE connection string -> Npgsql connection string.</summary>
        internal static string ToNpgsql(string sAse)
        {
            DbConnectionStringBuilder src = new DbConnectionStringBuilder();
            src.ConnectionString = sAse;
            NpgsqlConnectionStringBuilder dst = new NpgsqlConnectionStringBuilder();

            foreach (string sKey in src.Keys)
            {
                string sValue = src[sKey].ToString();
                switch (sKey.ToLowerInvariant())
                {
                    case "data source":
                    case "datasource":
                    case "server":
                        // host, host:port or host,port
                        string[] asHost = sValue.Split(new char[] { ':', ',' });
                        dst.Host = asHost[0];
                        if (asHost.Length > 1) dst.Port = int.Parse(asHost[1]);
                        break;
                    case "port":
                        dst.Port = int.Parse(sValue);
                        break;
                    case "database":
                    case "initial catalog":
                        dst.Database = sValue;
                        break;
                    case "uid":
                    case "user id":
                    case "userid":
                        dst.Username = sValue;
                        break;
                    case "pwd":
                    case "password":
                        dst.Password = sValue;
                        break;
                    default:
                        // Keywords outside this short list throw here, while the real provider's
                        // connection string accepts many more.
                        throw new ArgumentException(string.Format("Connection string keyword '{0}' is not supported.", sKey));
                }
            }

            return dst.ConnectionString;
        }
    }
}
