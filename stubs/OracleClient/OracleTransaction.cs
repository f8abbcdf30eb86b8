// Stands in for System.Data.OracleClient.OracleTransaction, the Oracle client's transaction, which
// cannot be had here: a transaction of MySqlConnector on the MariaDB stand-in server.
using System.Data.Common;
using MySqlConnector;

namespace System.Data.OracleClient
{
    /// <summary>
    /// A transaction on an <see cref="OracleConnection"/>, over MySqlConnector's
    /// <see cref="MySqlTransaction"/>.
    /// </summary>
    public sealed class OracleTransaction : DbTransaction
    {
        private readonly OracleConnection _conexao;
        private readonly MySqlTransaction _transacao;

        internal OracleTransaction(OracleConnection conexao, MySqlTransaction transacao)
        {
            _conexao = conexao;
            _transacao = transacao;
        }

        /// <summary>The MySqlConnector transaction underneath.</summary>
        internal MySqlTransaction Interna
        {
            get { return _transacao; }
        }

        public override IsolationLevel IsolationLevel
        {
            get { return _transacao.IsolationLevel; }
        }

        protected override DbConnection DbConnection
        {
            get { return _conexao; }
        }

        public override void Commit()
        {
            _transacao.Commit();
        }

        public override void Rollback()
        {
            _transacao.Rollback();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _transacao.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
