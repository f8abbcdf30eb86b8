/*
 * Reads and updates user records and lists a user's access rights in an Oracle database. The read
 * methods take a connection from the base class's ObterConexao, run parameterized SQL through
 * Dapper to map rows onto Usuarios or ItemAcesso, and close and dispose the connection in finally.
 * Alterar opens its own connection, sets audit parameters on it, then writes one row inside a
 * transaction that is committed or rolled back. Any failure reaches the caller as a plain
 * Exception carrying the original message.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.OracleClient;
using Utils.Classes;
using Dapper;
using System.Linq;
using ObroLor.Backoffice.Business.Contracts;
using ObroLor.Backoffice.Business.Entities;

using DsUSUARIO = ControleAcesso.Classes.Usuario.DsUSUARIO;

namespace ObroLor.Backoffice.Data.Repository
{
    public class UsuarioRepository : RepositorioBase, IUsuarioRepository
    {
        #region Métodos

        #region Obter
        /// <summary>
        /// Looks up a single user by id and returns the first matching row, or null when none
        /// match.
        /// </summary>
        public Usuarios Obter(int idUsuario)
        {
            var conexao = ObterConexao();
            try
            {
                string sql = @"SELECT IdUsuario, Login, NomeCompleto, Senha, 
                                      Situacao, AltSenhaPrxLogin, TipoAcesso, 
                                      CPF, Email
                                 FROM Usuario 
                                WHERE IdUsuario = :idUsuario";

                // Dapper binds the anonymous object's idUsuario property to the :idUsuario
                // placeholder by name.
                var result = conexao.Query<Usuarios>(sql, new { idUsuario });

                // An empty result gives null instead of throwing, so callers must check for null.
                if (result.Any())
                {
                    return result.First();
                }

                return null;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                // Runs on success, on an early return and on failure, so the connection is
                // released in every path.
                conexao.Close();
                conexao.Dispose();
            }                        
        }        
        #endregion

        #region ObterUsuario
        /// <summary>
        /// Both login and senha are compared as passed against the stored columns. A row comes back
        /// only when both match, otherwise null.
        /// </summary>
        public Usuarios Obter(string login, string senha)
        {
            var conexao = ObterConexao();
            try
            {
                string sql = @"SELECT IdUsuario, Login, NomeCompleto, Senha, 
                                      Situacao, AltSenhaPrxLogin, TipoAcesso, 
                                      CPF, Email
                                 FROM Usuario 
                                WHERE Login = :login 
                                  AND Senha = :senha";

                var result = conexao.Query<Usuarios>(sql, new { login, senha });

                if (result.Any())
                {
                    return result.First();
                }

                return null;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                conexao.Close();
                conexao.Dispose();
            }
        }

        /// <summary>
        /// Looks up by login alone. If several rows share a login, the first one returned by the
        /// database is used.
        /// </summary>
        public Usuarios Obter(string login)
        {
            var conexao = ObterConexao();
            try
            {
                string sql = @"SELECT IdUsuario, Login, NomeCompleto, Senha, 
                                      Situacao, AltSenhaPrxLogin, TipoAcesso, 
                                      CPF, Email
                                 FROM Usuario 
                                WHERE Login = :login";

                var result = conexao.Query<Usuarios>(sql, new { login });

                if (result.Any())
                {
                    return result.First();
                }

                return null;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                conexao.Close();
                conexao.Dispose();
            }
        }
        #endregion

        #region ManutUsuario
        /// <summary>
        /// Updates a user inside a transaction. The company, user, host and url values are handed
        /// to the audit setup so that a database trigger can read them.
        /// </summary>
        public void Alterar(decimal idEmpresaLogada, decimal idUsuarioLogado, string userHostName, string url, Usuarios usuario)
        {
            // Builds a connection from the "ConnectionString" setting instead of ObterConexao. The
            // using block disposes it whether the update succeeds or fails.
            using (OracleConnection Conexao = new OracleConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
            {
                OracleTransaction transacao = null;
                try
                {
                    Conexao.Open();

                    ControleAcesso.Classes.Auditoria.AUDITORIA Auditoria = new ControleAcesso.Classes.Auditoria.AUDITORIA();

                    int indice = 6;

                    //Auditoria para pegar estas variáveis na trigger
                    Auditoria.SetarParametrosAuditoriaOracle(idEmpresaLogada.ToString(), idUsuarioLogado.ToString(), "CA", userHostName, url, "s", Conexao, indice);

                    // The transaction begins only after the audit parameters are set on the open
                    // connection, so the trigger sees them during the write. Until this point
                    // transacao is null.
                    transacao = Conexao.BeginTransaction();

                    DsUSUARIO.USUARIODataTable dt = new DsUSUARIO.USUARIODataTable();
                    // Copies the entity into a one-row typed table, with null for the last column.
                    // dt[0] is that row.
                    dt.AddUSUARIORow(usuario.IdUsuario, usuario.Login, usuario.NomeCompleto, usuario.Senha, usuario.Situacao, usuario.AltSenhaPrxLogin, usuario.TipoAcesso, usuario.CPF, usuario.Email, null);

                    // Gravar with AcoesPagina.Alterar applies the row as an update on the same
                    // connection and transaction.
                    Utilitarios.Gravar(null, dt[0], AcoesPagina.Alterar, Conexao, transacao);

                    transacao.Commit();
                }
                catch (Exception ex)
                {
                    // The null check covers failures while opening or during audit setup, which
                    // happen before any transaction exists.
                    if (transacao != null)
                    {
                        transacao.Rollback();
                    }
                    throw new Exception(ex.Message);
                }
            }
        }              
        #endregion

        #region ObterDireitos
        /// <summary>
        /// Returns the access items of one module that the user's profiles grant within the given
        /// company.
        /// </summary>
        public IEnumerable<ItemAcesso> ObterDireitos(int idEmpresaLogada, int idUsuarioLogado, string siglaModulo)
        {
            var conexao = ObterConexao();
            try
            {
                // Joins the user's profiles, limited to those linked to the company, with the
                // module's items. Grouping by every item column yields one row per item, and MAX
                // merges each permission across profiles. For example, if the flags are numeric, 0
                // from one profile and 1 from another give 1.
                string sql = @"SELECT IA.IDITEMACESSO,
                                       IA.DESCRICAO,
                                       IA.SEQUENCIA,
                                       IA.SITUACAO,
                                       IA.IDPERMISSAOPAI,
                                       IA.URL,
                                       IA.EXIBEMENU,
                                       IA.TIPOOBJ,
                                       IA.NOMEOBJ,
                                       MAX(PIA.PERMITEVIS) PERMITEVIS,
                                       MAX(PIA.PERMITEINC) PERMITEINC,
                                       MAX(PIA.PERMITEALT) PERMITEALT,
                                       MAX(PIA.PERMITEEXC) PERMITEEXC
                                  FROM PERFILITEMACESSO PIA
                                       INNER JOIN ITEMACESSO IA
                                               ON PIA.IDITEMACESSO = IA.IDITEMACESSO
                                       INNER JOIN USUARIOPERFIL UP
                                               ON PIA.IDPERFIL = UP.IDPERFIL
                                       INNER JOIN PERFIL PF
                                               ON PIA.IDPERFIL = PF.IDPERFIL
                                       INNER JOIN PERFILEMPRESA PE
                                               ON PF.IDPERFIL = PE.IDPERFIL
                                       INNER JOIN MODULO MD
                                               ON IA.IDMODULO = MD.IDMODULO
                                    WHERE PE.IDEMPRESA =  :idEmpresaLogada
                                      AND UP.IDUSUARIO = :idUsuarioLogado
                                      AND MD.SIGLA = :siglaModulo
                                 GROUP BY IA.IDITEMACESSO,
                                          IA.DESCRICAO,
                                          IA.SEQUENCIA,
                                          IA.SITUACAO,
                                          IA.IDPERMISSAOPAI,
                                          IA.URL,
                                          IA.EXIBEMENU,
                                          IA.TIPOOBJ,
                                          IA.NOMEOBJ";

                // Dapper maps columns to ItemAcesso properties by name. By default it reads every
                // row before returning, so the list is complete before finally closes the
                // connection.
                return conexao.Query<ItemAcesso>(sql, new { idEmpresaLogada, idUsuarioLogado, siglaModulo });
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                conexao.Close();
                conexao.Dispose();
            }
        }
        #endregion

        #endregion        
    }
}
