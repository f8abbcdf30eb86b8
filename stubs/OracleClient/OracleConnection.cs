// Stands in for System.Data.OracleClient.OracleConnection, the Oracle client, which cannot be had
// here: a connection to the MariaDB server in Oracle mode (stubs/mariadb/) through MySqlConnector.
using System.Data.Common;
using MySqlConnector;

namespace System.Data.OracleClient
{
    /// <summary>
    /// A connection to the database, over MySqlConnector's <see cref="MySqlConnection"/>; its
    /// commands are <see cref="OracleCommand"/>s and its transactions <see cref="OracleTransaction"/>s.
    /// </summary>
    public sealed class OracleConnection : DbConnection
    {
        private readonly MySqlConnection _conexao;

        /// <summary>
        /// Creates a closed connection; <paramref name="connectionString"/> is in MySqlConnector's form.
        /// </summary>
        public OracleConnection(string connectionString)
        {
            _conexao = new MySqlConnection(connectionString);
        }

        /// <summary>The MySqlConnector connection underneath.</summary>
        internal MySqlConnection Interna
        {
            get { return _conexao; }
        }

        public override string ConnectionString
        {
            get { return _conexao.ConnectionString; }
            set { _conexao.ConnectionString = value; }
        }

        public override string Database
        {
            get { return _conexao.Database; }
        }

        public override string DataSource
        {
            get { return _conexao.DataSource; }
        }

        public override string ServerVersion
        {
            get { return _conexao.ServerVersion; }
        }

        public override ConnectionState State
        {
            get { return _conexao.State; }
        }

        public override void Open()
        {
            _conexao.Open();
        }

        public override void Close()
        {
            _conexao.Close();
        }

        public override void ChangeDatabase(string databaseName)
        {
            _conexao.ChangeDatabase(databaseName);
        }

        /// <summary>
        /// Starts a transaction; the commands that take part in it must be given it.
        /// </summary>
        public new OracleTransaction BeginTransaction()
        {
            return (OracleTransaction)BeginDbTransaction(IsolationLevel.Unspecified);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new OracleTransaction(this, _conexao.BeginTransaction(isolationLevel));
        }

        protected override DbCommand CreateDbCommand()
        {
            OracleCommand comando = new OracleCommand();
            comando.Connection = this;
            return comando;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _conexao.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
