/*
 * Inserts, updates, deletes and reads per-agent configuration rows in RECPOS_AGENTE_CFGT through
 * DapperInterceptor, using Oracle-style :name bind parameters. Each method gets its own connection
 * from ObterConexao in RepositorioBase, runs one statement, and closes and disposes that
 * connection in finally, so calls share no connection or transaction. Rows are keyed by the agent
 * id the caller passes in, and nothing here generates ids. The reads join back to the agent, its
 * type and its person to add display fields, so a configuration is returned only when those rows
 * exist.
 */
using ObroLor.Backoffice.Business.Contracts;
using ObroLor.Backoffice.Business.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObroLor.Backoffice.Data.Repository
{
    public class AgenteConfigRepository : RepositorioBase, IAgenteConfigRepository
    {
        /// <summary>
        /// Inserts one configuration under configs.Agente_Id as given. Unlike the agent and user
        /// inserts, it reads no sequence, so the caller must already hold the agent id.
        /// </summary>
        public void Incluir(AgentesConfigs configs)
        {
            var connection = ObterConexao();

            try
            {
                // Values bind by name, so every :name in the SQL must match a property of the
                // anonymous object below. Renaming only one side breaks the statement.
                DapperInterceptor.Execute(connection, @"INSERT INTO RECPOS_AGENTE_CFGT (AGENTE_ID, PERCCOMISSAO, BOLVALMIN, BOLVALMAX, BOLALERTA, BOLBLOQ, BOLVENCTODIA, BOLVALORTX, CREDITOVALLIMITE) VALUES (:agente_Id, :perccomissao, :bolvalmin, :bolvalmax, :bolalerta, :bolbloq, :bolvenctodia, :bolvalortx, :creditovallimite)",
                                  new
                                  {
                                      agente_Id = configs.Agente_Id,
                                      perccomissao = configs.PercComissao,
                                      bolvalmin = configs.BolValMin,
                                      bolvalmax = configs.BolValMax,
                                      bolalerta = configs.BolAlerta,
                                      bolbloq  = configs.BolBloq,
                                      bolvenctodia = configs.BolVenctoDia,
                                      bolvalortx = configs.BolValorTx,
                                      creditovallimite = configs.CreditoValLimite
                                  });
            }

            catch (Exception ex)
            {
                // Callers receive a plain Exception that carries only the message. They cannot
                // catch a provider-specific exception type, and the original exception is not
                // attached as an inner exception.
                throw new Exception(ex.Message);
            }

            finally
            {
                // This runs after success and after failure, so the connection is released even
                // when the statement or the rethrow above raises.
                connection.Close();
                connection.Dispose();
            }
        }

        /// <summary>
        /// Overwrites all eight settings columns on every row with this AGENTE_ID; the agent id is
        /// used only for matching and never changes. The affected-row count is not read, so an
        /// update that matches no row passes without notice.
        /// </summary>
        public void Alterar(AgentesConfigs configs)
        {
            var connection = ObterConexao();

            try
            {
                DapperInterceptor.Execute(connection, @"UPDATE RECPOS_AGENTE_CFGT SET PERCCOMISSAO = :perccomissao, BOLVALMIN = :bolvalmin, BOLVALMAX = :bolvalmax, BOLALERTA = :bolalerta, BOLBLOQ = :bolbloq, BOLVENCTODIA = :bolvenctodia, BOLVALORTX = :bolvalortx, CREDITOVALLIMITE = :creditovallimite WHERE AGENTE_ID = :agente_Id",
                                  new
                                  {
                                      perccomissao = configs.PercComissao,
                                      bolvalmin    = configs.BolValMin,
                                      bolvalmax    = configs.BolValMax,
                                      bolalerta    = configs.BolAlerta,
                                      bolbloq      = configs.BolBloq,
                                      bolvenctodia = configs.BolVenctoDia,
                                      bolvalortx   = configs.BolValorTx,
                                      creditovallimite = configs.CreditoValLimite,
                                      agente_Id    = configs.Agente_Id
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
        /// Deletes by agent id only and reads no other field of configs, so an object carrying just
        /// Agente_Id is enough.
        /// </summary>
        public void Excluir(AgentesConfigs configs)
        {
            var connection = ObterConexao();

            try
            {
                DapperInterceptor.Execute(connection, @"DELETE FROM RECPOS_AGENTE_CFGT WHERE AGENTE_ID = :agente_Id",
                                  new { agente_Id = configs.Agente_Id });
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
        /// Lists all configurations ordered by person name. The INNER JOINs drop any configuration
        /// whose agent, agent type or person row is missing. The LEFT JOINs keep rows whose person
        /// has no natural-person or legal-person record.
        /// </summary>
        public IEnumerable<AgentesConfigs> Obter()
        {
            var connection = ObterConexao();

            try
            {
                // P.NATUREZA picks CPFCNPJ: 1 gives the CPF from PESSOAFISICA. Any other value,
                // NULL included, gives the CNPJ from PESSOAJURIDICA, which is NULL when that join
                // found no row.
                string query = "SELECT C.AGENTE_ID, A.AGENTETIPO_ID, T.NOME AS AGENTETIPO, A.IDPESSOA, P.NOMEPESSOA AS PESSOA, J.NOMEFANTASIA, CASE WHEN P.NATUREZA = 1 THEN F.CPF ELSE J.CNPJ END AS CPFCNPJ, C.PERCCOMISSAO, C.BOLVALMIN, C.BOLVALMAX, C.BOLALERTA, C.BOLBLOQ, C.BOLVENCTODIA, C.BOLVALORTX, C.CREDITOVALLIMITE " +
                               "FROM RECPOS_AGENTE_CFGT C " +
                               "     INNER JOIN RECPOS_AGENTE A ON C.AGENTE_ID = A.AGENTE_ID " +
                               "     INNER JOIN RECPOS_AGENTETIPO T ON A.AGENTETIPO_ID = T.AGENTETIPO_ID " +
                               "     INNER JOIN PESSOA P ON A.IDPESSOA = P.IDPESSOA " +
                               "     LEFT JOIN PESSOAFISICA F ON P.IDPESSOA = F.IDPESSOA " +
                               "     LEFT JOIN PESSOAJURIDICA J ON P.IDPESSOA = J.IDPESSOA " +
                               "ORDER BY P.NOMEPESSOA ";


                return DapperInterceptor.Query<AgentesConfigs>(connection, query, null);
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
        /// Returns one agent's configuration, or null when the query yields no row. Unlike Obter(),
        /// its select list has no NOMEFANTASIA or CPFCNPJ column, so this query does not fill those
        /// values.
        /// </summary>
        public AgentesConfigs Obter(int agente_id)
        {
            var connection = ObterConexao();

            try
            {
                string query = "SELECT C.AGENTE_ID, A.AGENTETIPO_ID, T.NOME AS AGENTETIPO, A.IDPESSOA, P.NOMEPESSOA AS PESSOA, C.PERCCOMISSAO, C.BOLVALMIN, C.BOLVALMAX, C.BOLALERTA, C.BOLBLOQ, C.BOLVENCTODIA, C.BOLVALORTX, C.CREDITOVALLIMITE " +
                               "FROM RECPOS_AGENTE_CFGT C " +
                               "     INNER JOIN RECPOS_AGENTE A ON C.AGENTE_ID = A.AGENTE_ID " +
                               "     INNER JOIN RECPOS_AGENTETIPO T ON A.AGENTETIPO_ID = T.AGENTETIPO_ID " +
                               "     INNER JOIN PESSOA P ON A.IDPESSOA = P.IDPESSOA " +
                               "WHERE  C.AGENTE_ID      = :agente_Id " +
                               "ORDER BY            P.NOMEPESSOA ";


                IEnumerable<AgentesConfigs> data = DapperInterceptor.Query<AgentesConfigs>(connection, query, new { agente_Id = agente_id });

                // When several rows share the same AGENTE_ID, the one whose person name sorts
                // first is returned.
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
    }
}
