// Stands in for Utils.Classes.Utilitarios, of the maker's utility library, which cannot be had here:
// only Gravar, with the action UsuarioRepository.Alterar uses (AcoesPagina.Alterar).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;

namespace Utils.Classes
{
    /// <summary>
    /// Helpers of the maker's pages.
    /// </summary>
    public static class Utilitarios
    {
        /// <summary>
        /// Saves <paramref name="linha"/> in the table named as its DataTable, on
        /// <paramref name="conexao"/> and <paramref name="transacao"/> (which may be null). With
        /// <see cref="AcoesPagina.Alterar"/>: UPDATE of every column outside the primary key, where
        /// the key columns equal the row's, all values bound as parameters. <paramref name="pagina"/>
        /// (the calling page) is not used.
        /// </summary>
        public static void Gravar(object pagina, DataRow linha, AcoesPagina acao, OracleConnection conexao,
            OracleTransaction transacao)
        {
            DataTable tabela = linha.Table;
            List<string> atribuicoes = new List<string>();
            List<string> condicoes = new List<string>();

            using (IDbCommand comando = conexao.CreateCommand())
            {
                comando.Transaction = transacao;

                foreach (DataColumn coluna in tabela.Columns)
                {
                    IDbDataParameter parametro = comando.CreateParameter();
                    parametro.ParameterName = "p" + coluna.Ordinal;
                    parametro.Value = linha[coluna];
                    comando.Parameters.Add(parametro);

                    string comparacao = coluna.ColumnName + " = :" + parametro.ParameterName;
                    if (Array.IndexOf(tabela.PrimaryKey, coluna) >= 0)
                    {
                        condicoes.Add(comparacao);
                    }
                    else
                    {
                        atribuicoes.Add(comparacao);
                    }
                }

                comando.CommandText = "UPDATE " + tabela.TableName
                    + " SET " + string.Join(", ", atribuicoes)
                    + " WHERE " + string.Join(" AND ", condicoes);
                comando.ExecuteNonQuery();
            }
        }
    }
}
