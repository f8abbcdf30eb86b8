/*
 * Gives repositories Oracle connections: the constructor reads the "ConnectionString"
 * configuration entry, and ObterConexao returns a new, already opened connection that the caller
 * must dispose.
 */
using System.Configuration;
using System.Data;
using System.Data.OracleClient;

namespace ObroLor.Backoffice.Data.Repository
{
    public abstract class RepositorioBase
    {
        string _connectionString;

        protected RepositorioBase()
        {
            _connectionString = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
        }

        protected IDbConnection ObterConexao()
        {
            OracleConnection connection = new OracleConnection(_connectionString);
            connection.Open();
            return connection;
        }
    }
}
