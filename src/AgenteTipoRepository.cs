/*
 * Stores and reads agent-type rows in RECPOS_AGENTETIPO through Dapper, and each method opens its
 * own connection from RepositorioBase and disposes it when done. Incluir first calls
 * ObterProximoId, which draws a sequence value on a second connection, writes that value onto the
 * passed entity, and then inserts. Alterar and Excluir find the row by that id. Every method wraps
 * database errors in a plain Exception that carries only the original message.
 */
using Dapper;
using ObroLor.Backoffice.Business.Contracts;
using ObroLor.Backoffice.Business.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObroLor.Backoffice.Data.Repository
{
    public class AgenteTipoRepository : RepositorioBase, IAgenteTipoRepository
    {
        public void Incluir(AgenteTipos agenteTipo)
        {
            using (var connection = ObterConexao())
            {
                try
                {
                    // The id is drawn from the RECPOS_AGENTETIPO_ID sequence, so concurrent inserts
                    // never share one.
                    agenteTipo.AgenteTipo_Id = ObterProximoId();

                    DapperInterceptor.Execute(connection, "INSERT INTO RECPOS_AGENTETIPO (AGENTETIPO_ID, NOME, SITUACAO) VALUES (:agenteTipo_Id, :nome, :situacao)",
                        new { agenteTipo_Id = agenteTipo.AgenteTipo_Id, nome = agenteTipo.Nome, situacao = agenteTipo.Situacao });
                }
                catch (Exception ex)
                {
                    // Only the message is kept, so callers can catch just Exception here and never
                    // the provider's own exception type or its stack.
                    throw new Exception(ex.Message);
                }
            }
        }

        public void Alterar(AgenteTipos agenteTipo)
        {
            using (var connection = ObterConexao())
            {
                try
                {
                    // Oracle's colon placeholders are bound by name from the anonymous object's
                    // properties, and the affected-row count is not checked here, so an id with no
                    // row changes nothing.
                    DapperInterceptor.Execute(connection, "UPDATE RECPOS_AGENTETIPO SET NOME = :nome, SITUACAO = :situacao WHERE AGENTETIPO_ID = :agenteTipo_Id",
                        new { nome = agenteTipo.Nome, situacao = agenteTipo.Situacao, agenteTipo_Id = agenteTipo.AgenteTipo_Id });
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
        }

        public void Excluir(AgenteTipos agenteTipo)
        {
            using (var connection = ObterConexao())
            {
                try
                {
                    // Only AgenteTipo_Id of the passed entity is read, and an unknown id deletes
                    // nothing.
                    DapperInterceptor.Execute(connection, "DELETE FROM RECPOS_AGENTETIPO WHERE AGENTETIPO_ID = :agenteTipo_Id",
                        new { agenteTipo_Id = agenteTipo.AgenteTipo_Id });
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
        }

        public IEnumerable<AgenteTipos> Obter()
        {
            using (var connection = ObterConexao())
            {
                try
                {
                    string sql = "SELECT AGENTETIPO_ID, NOME, SITUACAO FROM RECPOS_AGENTETIPO ORDER BY AGENTETIPO_ID";
                    // Dapper matches columns to properties by name with case ignored, so
                    // AGENTETIPO_ID fills AgenteTipo_Id and NOME fills Nome.
                    return DapperInterceptor.Query<AgenteTipos>(connection, sql, null);

                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
        }

        public AgenteTipos Obter(int id)
        {
            using (var connection = ObterConexao())
            {
                try
                {
                    string sql = "SELECT AGENTETIPO_ID, NOME, SITUACAO FROM RECPOS_AGENTETIPO WHERE AGENTETIPO_ID = :agenteTipo_Id";
                    IEnumerable<AgenteTipos> agenteTipos = DapperInterceptor.Query<AgenteTipos>(connection, sql, new { agenteTipo_Id = id });
                    // Returns null rather than throwing when no row has the id.
                    if (agenteTipos.Any()) return agenteTipos.First();
                    return null;
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
        }

        private decimal ObterProximoId()
        {
            using (var connection = ObterConexao())
            {
                try
                {
                    string sql = "SELECT RECPOS_AGENTETIPO_ID.NEXTVAL as Proximo_Id FROM DUAL";
                    // NEXTVAL advances the sequence on every call, so a value drawn for an insert
                    // that later fails is not given out again.
                    return DapperInterceptor.Query<Sequencia>(connection, sql, null).First().Proximo_Id;
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
        }
    }
}
