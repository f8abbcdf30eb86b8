/*
 * Stores and reads agents in RECPOS_AGENTE, joining each agent to its type and to the person
 * record that supplies its name and document number. Inserts take a new AGENTE_ID from the Oracle
 * sequence RECPOS_AGENTE_ID through the private ObterProximoId, which opens its own second
 * connection, and write that id back onto the passed entity. Every method gets a connection from
 * ObterConexao, runs its statements through DapperInterceptor, and closes and disposes the
 * connection in finally. Failures reach callers as a plain Exception that carries the original
 * message.
 */
using ObroLor.Backoffice.Business.Contracts;
using ObroLor.Backoffice.Business.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObroLor.Backoffice.Data.Repository
{
    public class AgenteRepository : RepositorioBase, IAgenteRepository
    {
        public void Incluir(Agentes agente)
        {
            var connection = ObterConexao();

            try
            {
                // The id is set on the entity before the insert runs, so after success
                // agente.Agente_Id names the new row. After a failed insert the object still holds
                // a sequence value that was consumed but never stored, because Oracle does not
                // hand NEXTVAL values back to the sequence.
                agente.Agente_Id = ObterProximoId();

                DapperInterceptor.Execute(connection, @"INSERT INTO RECPOS_AGENTE (AGENTE_ID, AGENTETIPO_ID, IDPESSOA, EMAIL, CELULAR, OBSERVACAO, SITUACAO) VALUES (:agente_Id, :agenteTipo_Id, :idPessoa, :email, :celular, :observacao, :situacao)",
                                  new
                                  {
                                      agente_Id      = agente.Agente_Id,
                                      agenteTipo_Id  = agente.AgenteTipo_Id,
                                      idPessoa       = agente.IdPessoa,
                                      email          = agente.Email,
                                      celular        = agente.Celular,
                                      observacao     = agente.Observacao,
                                      situacao       = agente.Situacao
                                  });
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
        /// Updates every column except AGENTE_ID for the row with agente.Agente_Id, including
        /// IDPESSOA, so an agent can be moved to another person. Mixed-case names such as :IdPessoa
        /// and :Celular bind to the same-cased properties of the anonymous object below.
        /// </summary>
        public void Alterar(Agentes agente)
        {
            var connection = ObterConexao();

            try
            {
                DapperInterceptor.Execute(connection, @"UPDATE RECPOS_AGENTE SET AGENTETIPO_ID = :agenteTipo_Id, IDPESSOA = :IdPessoa, EMAIL = :email, CELULAR = :Celular, OBSERVACAO = :Observacao, SITUACAO = :situacao WHERE AGENTE_ID = :agente_Id",
                                  new
                                  {
                                      agenteTipo_Id = agente.AgenteTipo_Id,
                                      IdPessoa      = agente.IdPessoa,
                                      email         = agente.Email,
                                      Celular       = agente.Celular,
                                      Observacao    = agente.Observacao,
                                      situacao      = agente.Situacao,
                                      agente_Id     = agente.Agente_Id
                                  });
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
        /// Removes the agent row by id; Agente_Id is the only property read from the argument.
        /// </summary>
        public void Excluir(Agentes agente)
        {
            var connection = ObterConexao();

            try
            {
                DapperInterceptor.Execute(connection, @"DELETE FROM RECPOS_AGENTE WHERE AGENTE_ID = :agente_Id",
                                  new { agente_Id = agente.Agente_Id });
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
        /// Lists agents ordered by person name. An agent whose type or person row is missing is
        /// left out. CPFCNPJ follows P.NATUREZA: 1 gives the CPF, and any other value gives the
        /// CNPJ.
        /// </summary>
        public IEnumerable<Agentes> Obter()
        {
            var connection = ObterConexao();

            try
            {
                string query = "SELECT A.AGENTE_ID, A.AGENTETIPO_ID, T.NOME AS AGENTETIPO, A.IDPESSOA, P.NOMEPESSOA AS PESSOA, J.NOMEFANTASIA, CASE WHEN P.NATUREZA = 1 THEN F.CPF ELSE J.CNPJ END AS CPFCNPJ, A.EMAIL, A.CELULAR, A.OBSERVACAO, A.SITUACAO " +
                               "FROM RECPOS_AGENTE A " +
                               "     INNER JOIN RECPOS_AGENTETIPO T ON A.AGENTETIPO_ID = T.AGENTETIPO_ID " +
                               "     INNER JOIN PESSOA P ON A.IDPESSOA = P.IDPESSOA " +
                               "     LEFT JOIN PESSOAFISICA F ON P.IDPESSOA = F.IDPESSOA " +
                               "     LEFT JOIN PESSOAJURIDICA J ON P.IDPESSOA = J.IDPESSOA " +
                               "ORDER BY P.NOMEPESSOA ";


                return DapperInterceptor.Query<Agentes>(connection, query, null);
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
        /// Runs the listing's select filtered to one AGENTE_ID. It returns null when nothing
        /// matches, for example after Excluir for that id.
        /// </summary>
        public Agentes Obter(int id)
        {
            var connection = ObterConexao();

            try
            {
                // The WHERE column has no table prefix, so joining another table that also has an
                // AGENTE_ID column would make the reference ambiguous.
                string query = "SELECT A.AGENTE_ID, A.AGENTETIPO_ID, T.NOME AS AGENTETIPO, A.IDPESSOA, P.NOMEPESSOA AS PESSOA, J.NOMEFANTASIA, CASE WHEN P.NATUREZA = 1 THEN F.CPF ELSE J.CNPJ END AS CPFCNPJ, A.EMAIL, A.CELULAR, A.OBSERVACAO, A.SITUACAO " +
                               "FROM RECPOS_AGENTE A " +
                               "     INNER JOIN RECPOS_AGENTETIPO T ON A.AGENTETIPO_ID = T.AGENTETIPO_ID " +
                               "     INNER JOIN PESSOA P ON A.IDPESSOA = P.IDPESSOA " +
                               "     LEFT JOIN PESSOAFISICA F ON P.IDPESSOA = F.IDPESSOA " +
                               "     LEFT JOIN PESSOAJURIDICA J ON P.IDPESSOA = J.IDPESSOA " +
                               "WHERE  AGENTE_ID      = :agente_Id " +
                               "ORDER BY            P.NOMEPESSOA ";


                IEnumerable<Agentes> data = DapperInterceptor.Query<Agentes>(connection, query, new { agente_Id = id });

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
        /// Fetches the next value of RECPOS_AGENTE_ID by selecting NEXTVAL from DUAL; the single
        /// column maps onto Sequencia.Proximo_Id by its alias. It runs on a connection opened and
        /// closed here, before Incluir executes the insert on its own connection, so reserving the
        /// id and inserting the row are not one transaction.
        /// </summary>
        private decimal ObterProximoId()
        {
            var connection = ObterConexao();

            try
            {
                string query = "SELECT RECPOS_AGENTE_ID.NEXTVAL as Proximo_Id FROM DUAL";

                IEnumerable<Sequencia> data = DapperInterceptor.Query<Sequencia>(connection, query, null);

                // A select from DUAL yields exactly one row, so First has a row to return.
                return data.First().Proximo_Id;
            }

            catch (Exception ex)
            {
                // Sequence errors, such as a missing sequence, reach Incluir as a plain Exception
                // and stop it before the insert runs.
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
