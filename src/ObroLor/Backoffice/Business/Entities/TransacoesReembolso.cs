/*
 * Holds a refund record with its own key, two transaction ids, a time and a user id, none of them
 * nullable; ITransacaoReembolsoRepository.Incluir inserts it.
 */
using System;

namespace ObroLor.Backoffice.Business.Entities
{
    /// <summary>
    /// Refund of a kiosk transaction (ATMTRANSACAO_REEMBOLSO).
    /// </summary>
    public class TransacoesReembolso
    {
        public decimal Transacao_Reembolso_Id { get; set; }
        public decimal Transacao_Reembolsada_Id { get; set; }
        public decimal Transacao_Id { get; set; }
        public DateTime DataHora { get; set; }
        public decimal Usuario_Id { get; set; }
    }
}
