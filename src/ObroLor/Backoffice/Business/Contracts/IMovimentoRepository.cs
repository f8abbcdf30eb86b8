/*
 * Declares adding agent account movements, listing one agent's movements in a date range, and
 * reading that agent's balance before a date as a plain decimal.
 */
using System;
using System.Collections.Generic;
using ObroLor.Backoffice.Business.Entities;

namespace ObroLor.Backoffice.Business.Contracts
{
    /// <summary>
    /// Contract of MovimentoRepository.
    /// </summary>
    public interface IMovimentoRepository
    {
        void Incluir(Movimentos movimento);
        IEnumerable<Movimentos> Obter(DateTime dataIni, DateTime dataFin, decimal idAgente);
        decimal ObterSaldoInicial(DateTime data, decimal idAgente);
    }
}
