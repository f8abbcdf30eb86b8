/*
 * Declares the report search, insertion, single reads, the refund flag, cancellation with a
 * reason, and lookups by acquirer transaction id for top-up transactions.
 */
using System;
using System.Collections.Generic;
using ObroLor.Backoffice.Business.Entities;

namespace ObroLor.Backoffice.Business.Contracts
{
    /// <summary>
    /// Contract of TransacaoRepository.
    /// </summary>
    public interface ITransacaoRepository
    {
        /// <summary>
        /// Every filter except the date range is optional; meioPagamento is text, which the
        /// MeioPagamento enum's summary describes as a list of its single-digit values.
        /// </summary>
        IEnumerable<TransacoesCT> Obter(DateTime dataIni, DateTime dataFin, int? canal, string agenteTipo, string agente, string dispositivo, string caixa, string meioPagamento, int? situacao, int? reembolso);
        void Incluir(TransacoesCT transacao);
        TransacoesCT Obter(decimal transacaoId);
        void Reembolsada(decimal transacaoId, bool reembolsada);
        void Cancelar(decimal transacaoId, string motivo);
        TransacoesCT ObterByIdTransacaoAdiq(string idTransacaoAdiq);
        /// <summary>
        /// Returns only a bool, whereas ObterByIdTransacaoAdiq returns the transaction itself.
        /// </summary>
        bool ByIdTransacaoAdiq(string idTransacaoAdiq);
    }
}
