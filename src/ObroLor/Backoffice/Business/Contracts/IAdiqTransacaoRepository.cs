/*
 * Declares how acquirer transactions are stored one at a time and listed by a date range together
 * with an integer conciliado filter.
 */
using System;
using System.Collections.Generic;
using ObroLor.Backoffice.Business.Entities;

namespace ObroLor.Backoffice.Business.Contracts
{
    /// <summary>
    /// Contract of AdiqTransacaoRepository.
    /// </summary>
    public interface IAdiqTransacaoRepository
    {
        void Incluir(AdiqTransacao adiqTransacao);
        IEnumerable<AdiqTransacao> Obter(DateTime dataIni, DateTime dataFin, int conciliado);
    }
}
