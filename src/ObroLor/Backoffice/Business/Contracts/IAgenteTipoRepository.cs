/*
 * Declares create, change, delete and read of agent types; the example program adds two, changes
 * one in place through Alterar and then lists them all.
 */
using System.Collections.Generic;
using ObroLor.Backoffice.Business.Entities;

namespace ObroLor.Backoffice.Business.Contracts
{
    /// <summary>
    /// Contract of AgenteTipoRepository.
    /// </summary>
    public interface IAgenteTipoRepository
    {
        void Incluir(AgenteTipos agenteTipo);
        void Alterar(AgenteTipos agenteTipo);
        void Excluir(AgenteTipos agenteTipo);
        IEnumerable<AgenteTipos> Obter();
        AgenteTipos Obter(int id);
    }
}
