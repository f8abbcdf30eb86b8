// Stands in for ControleAcesso.Classes.Auditoria.AUDITORIA, of the maker's access-control library,
// which cannot be had here: only the member UsuarioRepository.Alterar calls, over the procedure
// SETAR_PARAMETROS_AUDITORIA that stubs/mariadb/functions.sql makes.
using System;
using System.Data;
using System.Data.OracleClient;

namespace ControleAcesso.Classes.Auditoria
{
    /// <summary>
    /// The audit of changes: puts who changes what, and from where, on the connection's session,
    /// where the tables' triggers read it.
    /// </summary>
    public class AUDITORIA
    {
        private const int MaximoDeValores = 6;

        /// <summary>
        /// Puts the first <paramref name="indice"/> values, in this order, in the session variables
        /// @AUDITORIA_1 ... @AUDITORIA_6 of <paramref name="conexao"/> (an open connection); the others
        /// become NULL. The caller passes the company and the user logged in, the system ("CA"), the
        /// host name, the page's URL and "s".
        /// </summary>
        public void SetarParametrosAuditoriaOracle(string valor1, string valor2, string valor3,
            string valor4, string valor5, string valor6, OracleConnection conexao, int indice)
        {
            string[] valores = { valor1, valor2, valor3, valor4, valor5, valor6 };

            using (IDbCommand comando = conexao.CreateCommand())
            {
                comando.CommandText = "CALL SETAR_PARAMETROS_AUDITORIA(:v1, :v2, :v3, :v4, :v5, :v6)";
                for (int i = 0; i < MaximoDeValores; i++)
                {
                    IDbDataParameter parametro = comando.CreateParameter();
                    parametro.ParameterName = "v" + (i + 1);
                    parametro.Value = i < indice && valores[i] != null ? valores[i] : (object)DBNull.Value;
                    comando.Parameters.Add(parametro);
                }
                comando.ExecuteNonQuery();
            }
        }
    }
}
