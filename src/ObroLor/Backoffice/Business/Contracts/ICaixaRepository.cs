/*
 * Declares a filtered list of cash sessions, by opening-date range, agent and user text and an
 * optional situation, and a lookup of the open session for an agent, user and device id.
 */
using System;
using System.Collections.Generic;
using ObroLor.Backoffice.Business.Entities;

namespace ObroLor.Backoffice.Business.Contracts
{
    /// <summary>
    /// Contract of CaixaRepository.
    /// </summary>
    public interface ICaixaRepository
    {
        IEnumerable<Caixas> Obter(DateTime dataAberturaIni, DateTime dataAberturaFin, string agente, string usuario, int? situacao);
        Caixas ObterCaixaAberto(decimal agenteId, decimal usuarioId, decimal posId);
    }
}
