/*
 * Declares a single search of cash-closing slips whose filters are all optional: nullable date
 * bounds for generation and due date, agent type and agent text, and nullable paid and overdue
 * flags.
 */
using System;
using System.Collections.Generic;
using ObroLor.Backoffice.Business.Entities;

namespace ObroLor.Backoffice.Business.Contracts
{
    /// <summary>
    /// Contract of CaixaTituloRepository.
    /// </summary>
    public interface ICaixaTituloRepository
    {
        IEnumerable<CaixasTitulos> Obter(DateTime? dataGeracaoIni, DateTime? dataGeracaoFin, DateTime? dataVenctoIni, DateTime? dataVenctoFin,
                                             string agenteTipo, string agente, int? pago, int? vencido);
    }
}
