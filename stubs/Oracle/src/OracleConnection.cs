// Stands in for Oracle.ManagedDataAccess.Client.OracleConnection (Oracle's managed ADO.NET provider),
// which cannot be had here: it opens an Npgsql connection to PostgreSQL instead, translating the
// Oracle connection string (Data Source=host[:port][/service] or a (DESCRIPTION=...) descriptor,
// User Id, Password) into Npgsql's.
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Npgsql;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleConnection : DbConnection
    {
        private string m_sConnectionString = "";
        private NpgsqlConnection m_oConnection = null;

        public OracleConnection() { }

        public OracleConnection(string sConnectionString)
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

        public object Clone()
        {
            return new OracleConnection(m_sConnectionString);
        }

        public override void ChangeDatabase(string databaseName)
        {
            m_oConnection.ChangeDatabase(databaseName);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return m_oConnection.BeginTransaction(isolationLevel);
        }

        protected override DbCommand CreateDbCommand()
        {
            return new OracleCommand("", this);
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

        /// <summary>Oracle connection string -> Npgsql connection string.</summary>
        internal static string ToNpgsql(string sOracle)
        {
            DbConnectionStringBuilder src = new DbConnectionStringBuilder();
            src.ConnectionString = sOracle;
            NpgsqlConnectionStringBuilder dst = new NpgsqlConnectionStringBuilder();

            foreach (string sKey in src.Keys)
            {
                string sValue = src[sKey].ToString();
                switch (sKey.ToLowerInvariant())
                {
                    case "data source":
                        SetDataSource(dst, sValue);
                        break;
                    case "user id":
                        dst.Username = sValue;
                        break;
                    case "password":
                        dst.Password = sValue;
                        break;
                    case "pooling":
                        dst.Pooling = bool.Parse(sValue);
                        break;
                    case "connection timeout":
                        dst.Timeout = int.Parse(sValue);
                        break;
                    case "min pool size":
                        dst.MinPoolSize = int.Parse(sValue);
                        break;
                    case "max pool size":
                        dst.MaxPoolSize = int.Parse(sValue);
                        break;
                    default:
                        // Any keyword other than these seven throws here, while the real provider
                        // also accepts many others, such as Validate Connection or Statement Cache
                        // Size.
                        throw new ArgumentException(string.Format("Connection string keyword '{0}' is not supported.", sKey));
                }
            }

            return dst.ConnectionString;
        }

        // (DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST=h)(PORT=p))(CONNECT_DATA=(SERVICE_NAME=s))) or [//]host[:port][/service]
        private static void SetDataSource(NpgsqlConnectionStringBuilder dst, string sDataSource)
        {
            string sHost = "", sPort = "", sService = "";
            sDataSource = sDataSource.Trim();

            if (sDataSource.StartsWith("("))
            {
                sHost = Find(sDataSource, "HOST");
                sPort = Find(sDataSource, "PORT");
                sService = Find(sDataSource, "SERVICE_NAME");
                if (sService.Equals("")) sService = Find(sDataSource, "SID");
            }
            else
            {
                // A plain name is always taken as the host, so "db1:1522/ORCL" gives host db1,
                // port 1522 and database ORCL; the real provider would also look a bare name up as
                // a TNS alias.
                Match m = Regex.Match(sDataSource, @"^(//)?(?<host>[^:/]+)(:(?<port>\d+))?(/(?<service>[^:/]+))?");
                sHost = m.Groups["host"].Value;
                sPort = m.Groups["port"].Value;
                sService = m.Groups["service"].Value;
            }

            dst.Host = sHost;
            // With no port given, Npgsql's default of 5432 applies, not Oracle's listener default
            // of 1521.
            if (!sPort.Equals("")) dst.Port = int.Parse(sPort);
            if (!sService.Equals("")) dst.Database = sService;
        }

        private static string Find(string sDescriptor, string sName)
        {
            Match m = Regex.Match(sDescriptor, @"\(\s*" + sName + @"\s*=\s*(?<v>[^)\s]+)\s*\)", RegexOptions.IgnoreCase);
            return m.Groups["v"].Value;
        }
    }
}
