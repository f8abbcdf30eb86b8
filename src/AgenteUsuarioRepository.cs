/*
 * Manages agent users in RECPOS_USUARIO: inserting with an id from the Oracle sequence
 * RECPOS_USUARIO_ID, updating, deleting, and looking users up by id, by agent, by CPF/CNPJ, by
 * mobile number or by e-mail. Every read uses the same select, which joins each user to its agent
 * and that agent's person so the agent's name comes back as AGENTE; the reads differ only in the
 * WHERE filter. Single-row lookups return the first match in name order, or null. List reads
 * return the sequence as DapperInterceptor gives it. Each call owns one connection from
 * ObterConexao and releases it in finally.
 */
using ObroLor.Backoffice.Business.Contracts;
using ObroLor.Backoffice.Business.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObroLor.Backoffice.Data.Repository
{
    public class AgenteUsuarioRepository : RepositorioBase, IAgenteUsuarioRepository
    {
        /// <summary>
        /// Takes the user id from RECPOS_USUARIO_ID through ObterProximoId, on that method's own
        /// connection, and writes it onto usuario before inserting. After success,
        /// usuario.Usuario_Id holds the new key; after a failed insert, it still holds the consumed
        /// value. SENHA and TOKEN are stored exactly as the entity carries them.
        /// </summary>
        public void Incluir(AgenteUsuarios usuario)
        {
            var connection = ObterConexao();

            try
            {
                usuario.Usuario_Id = ObterProximoId();

                DapperInterceptor.Execute(connection, @"INSERT INTO RECPOS_USUARIO (USUARIO_ID, NOME, CPFCNPJ, EMAIL, CELULAR, SENHA, TOKEN, ATIVO, AGENTE_ID) VALUES (:usuario_Id, :nome, :cpfcnpj, :email, :celular, :senha, :token, :ativo, :agente_Id)",
                                  new { usuario_Id = usuario.Usuario_Id,
                                                nome = usuario.Nome,
                                             cpfcnpj = usuario.CPFCNPJ,
                                               email = usuario.Email,
                                             celular = usuario.Celular,
                                               senha = usuario.Senha,
                                               token = usuario.Token,
                                               ativo = usuario.Ativo,
                                           agente_Id = usuario.Agente_Id });
            }

            catch (Exception ex)
            {
                // This catches failures from both the id fetch and the insert, and rethrows each
                // as a plain Exception with the same message.
                throw new Exception(ex.Message);
            }

            finally
            {
                connection.Close();
                connection.Dispose();
            }
        }

        /// <summary>
        /// Rewrites name, document, contact fields, SENHA, TOKEN and ATIVO for the row with
        /// Usuario_Id. AGENTE_ID is not in the SET list, so this method never moves a user to
        /// another agent.
        /// </summary>
        public void Alterar(AgenteUsuarios usuario)
        {
            var connection = ObterConexao();

            try
            {
                DapperInterceptor.Execute(connection, @"UPDATE RECPOS_USUARIO SET NOME = :nome, CPFCNPJ = :cpfcnpj, EMAIL = :email, CELULAR = :celular, SENHA = :senha, TOKEN = :token, ATIVO = :ativo WHERE USUARIO_ID = :usuario_Id",
                                  new { nome = usuario.Nome,
                                             cpfcnpj = usuario.CPFCNPJ,
                                               email = usuario.Email,
                                             celular = usuario.Celular,
                                               senha = usuario.Senha,
                                               token = usuario.Token,
                                               ativo = usuario.Ativo,
                                          usuario_Id = usuario.Usuario_Id });
            }

            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            finally
            {
                connection.Close();
                connection.Dispose();
            }
        }

        /// <summary>
        /// Deletes by Usuario_Id alone; no other property of the argument is read.
        /// </summary>
        public void Excluir(AgenteUsuarios usuario)
        {
            var connection = ObterConexao();

            try
            {
                DapperInterceptor.Execute(connection, @"DELETE FROM RECPOS_USUARIO WHERE USUARIO_ID = :Usuario_Id",
                                  new { usuario_Id = usuario.Usuario_Id });
            }

            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            finally
            {
                connection.Close();
                connection.Dispose();
            }
        }

        /// <summary>
        /// Lists all users ordered by U.NOME. Both joins are INNER, so a user whose AGENTE_ID has
        /// no agent row, or whose agent has no person row, is not listed.
        /// </summary>
        public IEnumerable<AgenteUsuarios> ObterAll()
        {
            var connection = ObterConexao();

            try
            {
                // The selected columns include SENHA and TOKEN, so every caller of these reads
                // receives them along with the contact data.
                string query = "SELECT U.USUARIO_ID, U.NOME, U.CPFCNPJ, U.EMAIL, U.CELULAR, U.SENHA, U.TOKEN, U.ATIVO, U.AGENTE_ID, PA.NOMEPESSOA AS AGENTE " +
                               "FROM   RECPOS_USUARIO U INNER JOIN       " +
                               "       RECPOS_AGENTE  A ON U.AGENTE_ID = A.AGENTE_ID INNER JOIN " +
                               "       PESSOA PA        ON A.IDPESSOA = PA.IDPESSOA " +
                               "ORDER BY            U.NOME ";


                return DapperInterceptor.Query<AgenteUsuarios>(connection, query, null);
            }

            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            finally
            {
                connection.Close();
                connection.Dispose();
            }
        }

        /// <summary>
        /// Returns one agent's users ordered by name. An agent with no users, or an unknown agent
        /// id, yields a result with no items instead of null.
        /// </summary>
        public IEnumerable<AgenteUsuarios> ObterByAgente(int agente_id)
        {
            var connection = ObterConexao();

            try
            {
                string query = "SELECT U.USUARIO_ID, U.NOME, U.CPFCNPJ, U.EMAIL, U.CELULAR, U.SENHA, U.TOKEN, U.ATIVO, U.AGENTE_ID, PA.NOMEPESSOA AS AGENTE " +
                               "FROM   RECPOS_USUARIO U INNER JOIN       " +
                               "       RECPOS_AGENTE  A ON U.AGENTE_ID = A.AGENTE_ID INNER JOIN " +
                               "       PESSOA PA        ON A.IDPESSOA = PA.IDPESSOA " +
                               "WHERE  U.AGENTE_ID  = :agente_Id " +
                               "ORDER BY            U.NOME ";


                return DapperInterceptor.Query<AgenteUsuarios>(connection, query, new { agente_Id = agente_id });
            }

            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            finally
            {
                connection.Close();
                connection.Dispose();
            }
        }

        /// <summary>
        /// Looks a user up by primary key. It returns null when the id is unknown, and also when
        /// the user exists but the agent or person join finds nothing.
        /// </summary>
        public AgenteUsuarios Obter(int usuario_id)
        {
            var connection = ObterConexao();

            try
            {
                string query = "SELECT U.USUARIO_ID, U.NOME, U.CPFCNPJ, U.EMAIL, U.CELULAR, U.SENHA, U.TOKEN, U.ATIVO, U.AGENTE_ID, PA.NOMEPESSOA AS AGENTE " +
                               "FROM   RECPOS_USUARIO U INNER JOIN       " +
                               "       RECPOS_AGENTE  A ON U.AGENTE_ID = A.AGENTE_ID INNER JOIN " +
                               "       PESSOA PA        ON A.IDPESSOA = PA.IDPESSOA " +
                               "WHERE  U.USUARIO_ID      = :usuario_id " +
                               "ORDER BY            U.NOME ";


                IEnumerable<AgenteUsuarios> data = DapperInterceptor.Query<AgenteUsuarios>(connection, query, new { usuario_id = usuario_id });

                if (data.Any())
                {
                    return data.First();
                }

                return null;
            }

            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            finally
            {
                connection.Close();
                connection.Dispose();
            }
        }

        /// <summary>
        /// Matches U.CPFCNPJ by exact equality, so the argument must be formatted the way the
        /// column stores it. A value with punctuation will not match one stored as digits only, and
        /// the reverse also fails.
        /// </summary>
        public AgenteUsuarios ObterByCpfCnpj(string cpfCnpj)
        {
            var connection = ObterConexao();

            try
            {
                string query = "SELECT U.USUARIO_ID, U.NOME, U.CPFCNPJ, U.EMAIL, U.CELULAR, U.SENHA, U.TOKEN, U.ATIVO, U.AGENTE_ID, PA.NOMEPESSOA AS AGENTE " +
                               "FROM   RECPOS_USUARIO U INNER JOIN       " +
                               "       RECPOS_AGENTE  A ON U.AGENTE_ID = A.AGENTE_ID INNER JOIN " +
                               "       PESSOA PA        ON A.IDPESSOA = PA.IDPESSOA " +
                               "WHERE  U.CPFCNPJ  = :cpfCnpj " +
                               "ORDER BY            U.NOME ";


                IEnumerable<AgenteUsuarios> data = DapperInterceptor.Query<AgenteUsuarios>(connection, query, new { cpfCnpj = cpfCnpj });

                // If several users share the document, the one whose NOME sorts first is returned;
                // for example, with two matches whose names start with B and A, the A user comes
                // back.
                if (data.Any())
                {
                    return data.First();
                }

                return null;
            }

            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            finally
            {
                connection.Close();
                connection.Dispose();
            }
        }

        /// <summary>
        /// Filters on an exact U.CELULAR match, following the same pattern as ObterByCpfCnpj, and
        /// returns the first user by name or null.
        /// </summary>
        public AgenteUsuarios ObterByCelular(string celular)
        {
            var connection = ObterConexao();

            try
            {
                string query = "SELECT U.USUARIO_ID, U.NOME, U.CPFCNPJ, U.EMAIL, U.CELULAR, U.SENHA, U.TOKEN, U.ATIVO, U.AGENTE_ID, PA.NOMEPESSOA AS AGENTE " +
                               "FROM   RECPOS_USUARIO U INNER JOIN       " +
                               "       RECPOS_AGENTE  A ON U.AGENTE_ID = A.AGENTE_ID INNER JOIN " +
                               "       PESSOA PA        ON A.IDPESSOA = PA.IDPESSOA " +
                               "WHERE  U.CELULAR   = :celular " +
                               "ORDER BY            U.NOME ";


                IEnumerable<AgenteUsuarios> data = DapperInterceptor.Query<AgenteUsuarios>(connection, query, new { celular = celular });

                if (data.Any())
                {
                    return data.First();
                }

                return null;
            }

            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            finally
            {
                connection.Close();
                connection.Dispose();
            }
        }

        /// <summary>
        /// No UPPER or LOWER is applied to either side, so whether an e-mail matches depends on the
        /// column's own string comparison rules.
        /// </summary>
        public AgenteUsuarios ObterByEmail(string email)
        {
            var connection = ObterConexao();

            try
            {
                string query = "SELECT U.USUARIO_ID, U.NOME, U.CPFCNPJ, U.EMAIL, U.CELULAR, U.SENHA, U.TOKEN, U.ATIVO, U.AGENTE_ID, PA.NOMEPESSOA AS AGENTE " +
                               "FROM   RECPOS_USUARIO U INNER JOIN       " +
                               "       RECPOS_AGENTE  A ON U.AGENTE_ID = A.AGENTE_ID INNER JOIN " +
                               "       PESSOA PA        ON A.IDPESSOA = PA.IDPESSOA " +
                               "WHERE  U.EMAIL = :email " +
                               "ORDER BY            U.NOME ";


                IEnumerable<AgenteUsuarios> data = DapperInterceptor.Query<AgenteUsuarios>(connection, query, new { email = email });

                if (data.Any())
                {
                    return data.First();
                }

                return null;
            }

            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            finally
            {
                connection.Close();
                connection.Dispose();
            }
        }

        /// <summary>
        /// Reserves the next RECPOS_USUARIO_ID value on a separate connection. A fetched number is
        /// used up even if the following insert fails, so stored ids can have gaps.
        /// </summary>
        private decimal ObterProximoId()
        {
            var connection = ObterConexao();

            try
            {
                string query = "SELECT RECPOS_USUARIO_ID.NEXTVAL as Proximo_Id FROM DUAL";

                IEnumerable<Sequencia> data = DapperInterceptor.Query<Sequencia>(connection, query, null);

                // Proximo_Id is filled from the column alias in the select, so renaming either the
                // alias or the Sequencia property breaks the mapping.
                return data.First().Proximo_Id;
            }

            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            finally
            {
                connection.Close();
                connection.Dispose();
            }
        }
    }
}
