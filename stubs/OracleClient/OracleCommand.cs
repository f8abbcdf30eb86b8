// Stands in for System.Data.OracleClient.OracleCommand, the Oracle client's command, which cannot be
// had here: a MySqlConnector command on the MariaDB server in Oracle mode. The SQL is handed on as
// written but for the little of Oracle that MariaDB lacks, changed when the command runs.
using System.Data.Common;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace System.Data.OracleClient
{
    /// <summary>
    /// A command on an <see cref="OracleConnection"/>, over MySqlConnector's <see cref="MySqlCommand"/>.
    /// Its parameters are <see cref="MySqlParameter"/>s, named without a prefix.
    /// </summary>
    public sealed class OracleCommand : DbCommand
    {
        // THE (SELECT CAST(CASTSTRTOTABLE(:lista) AS MYTABLENUMBER) FROM DUAL): the comma-separated
        // list of numbers bound to :lista, as a table of one column.
        private static readonly Regex TabelaDeNumeros = new Regex(
            @"\bTHE\s*\(\s*SELECT\s+CAST\s*\(\s*CASTSTRTOTABLE\s*\(\s*(:\w+)\s*\)\s*AS\s+MYTABLENUMBER\s*\)\s*FROM\s+DUAL\s*\)",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        // TO_CHAR(x) with one argument (a number); TO_CHAR(x, format) is MariaDB's own.
        private static readonly Regex ToCharDeNumero = new Regex(
            @"\bTO_CHAR\s*\(\s*([^(),']+?)\s*\)",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        // A quoted literal or name, left as it is, or the colon of a bind marker :name.
        private static readonly Regex LiteralOuMarcador = new Regex(
            @"'[^']*'|""[^""]*""|(?<![\w:]):(?=[A-Za-z_])",
            RegexOptions.CultureInvariant);

        private readonly MySqlCommand _comando = new MySqlCommand();
        private OracleConnection _conexao;
        private OracleTransaction _transacao;

        /// <summary>The SQL as the caller wrote it; it is translated only when the command runs.</summary>
        public override string CommandText { get; set; }

        public override int CommandTimeout
        {
            get { return _comando.CommandTimeout; }
            set { _comando.CommandTimeout = value; }
        }

        public override CommandType CommandType
        {
            get { return _comando.CommandType; }
            set { _comando.CommandType = value; }
        }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource
        {
            get { return _comando.UpdatedRowSource; }
            set { _comando.UpdatedRowSource = value; }
        }

        protected override DbConnection DbConnection
        {
            get { return _conexao; }
            set
            {
                _conexao = (OracleConnection)value;
                _comando.Connection = _conexao == null ? null : _conexao.Interna;
            }
        }

        protected override DbTransaction DbTransaction
        {
            get { return _transacao; }
            set
            {
                _transacao = (OracleTransaction)value;
                _comando.Transaction = _transacao == null ? null : _transacao.Interna;
            }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return _comando.Parameters; }
        }

        protected override DbParameter CreateDbParameter()
        {
            return _comando.CreateParameter();
        }

        public override void Cancel()
        {
            _comando.Cancel();
        }

        public override void Prepare()
        {
            PrepararExecucao();
            _comando.Prepare();
        }

        public override int ExecuteNonQuery()
        {
            PrepararExecucao();
            return _comando.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            PrepararExecucao();
            return _comando.ExecuteScalar();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            PrepararExecucao();
            return _comando.ExecuteReader(behavior);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _comando.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gives the command underneath the translated SQL (a stored procedure's name as it is).
        /// </summary>
        private void PrepararExecucao()
        {
            _comando.CommandText = CommandType == CommandType.Text ? TraduzirSql(CommandText) : CommandText;
        }

        /// <summary>
        /// The Oracle SQL as MariaDB in Oracle mode runs it: the list-to-table construct becomes a
        /// JSON_TABLE over the list (a NULL list gives no rows), TO_CHAR of one argument a cast to
        /// text, and the bind markers :name outside quotes become MySqlConnector's @name.
        /// </summary>
        internal static string TraduzirSql(string sql)
        {
            if (string.IsNullOrEmpty(sql))
            {
                return sql;
            }

            sql = TabelaDeNumeros.Replace(sql, m =>
                "JSON_TABLE(CONCAT('[', COALESCE(" + m.Groups[1].Value + ", ''), ']'), "
                + "'$[*]' COLUMNS (COLUMN_VALUE DECIMAL(38,10) PATH '$')) LISTA");
            sql = ToCharDeNumero.Replace(sql, m => "CAST(" + m.Groups[1].Value + " AS CHAR)");
            return LiteralOuMarcador.Replace(sql, m => m.Value == ":" ? "@" : m.Value);
        }
    }
}
