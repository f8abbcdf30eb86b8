using Dapper;
using System.Configuration;
using System.Data.OracleClient;
using Xunit;

// The tests share one database, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObroLor.Backoffice.Tests
{
    /// <summary>
    /// Writes and reads, on the database that App.config names, the rows the tests need that no
    /// repository writes.
    /// </summary>
    public static class Banco
    {
        public static int Executar(string sql, object param = null)
        {
            using (OracleConnection conexao = Abrir())
            {
                return conexao.Execute(sql, param);
            }
        }

        public static T Valor<T>(string sql, object param = null)
        {
            using (OracleConnection conexao = Abrir())
            {
                return conexao.ExecuteScalar<T>(sql, param);
            }
        }

        /// <summary>
        /// One more than the highest id of the table, for rows the test writes itself.
        /// </summary>
        public static decimal ProximoId(string tabela, string coluna)
        {
            return Valor<decimal>("SELECT COALESCE(MAX(" + coluna + "),0) + 1 FROM " + tabela);
        }

        private static OracleConnection Abrir()
        {
            OracleConnection conexao = new OracleConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
            conexao.Open();
            return conexao;
        }
    }
}
