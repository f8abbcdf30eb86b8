/*
 * Declares create, change, delete and read of agents, where a read returns either the whole list
 * or one agent by its int id.
 */
using System.Collections.Generic;
using ObroLor.Backoffice.Business.Entities;

namespace ObroLor.Backoffice.Business.Contracts
{
    /// <summary>
    /// Contract of AgenteRepository.
    /// </summary>
    public interface IAgenteRepository
    {
        void Incluir(Agentes agente);
        void Alterar(Agentes agente);
        void Excluir(Agentes agente);
        IEnumerable<Agentes> Obter();
        Agentes Obter(int id);
    }
}
