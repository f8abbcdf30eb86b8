/*
 * Declares create, change, delete and read of agent settings; the single-item Obter takes an int
 * agent id, while AgentesConfigs keeps Agente_Id as decimal.
 */
using System.Collections.Generic;
using ObroLor.Backoffice.Business.Entities;

namespace ObroLor.Backoffice.Business.Contracts
{
    /// <summary>
    /// Contract of AgenteConfigRepository.
    /// </summary>
    public interface IAgenteConfigRepository
    {
        void Incluir(AgentesConfigs configs);
        void Alterar(AgentesConfigs configs);
        void Excluir(AgentesConfigs configs);
        IEnumerable<AgentesConfigs> Obter();
        AgentesConfigs Obter(int agente_id);
    }
}
