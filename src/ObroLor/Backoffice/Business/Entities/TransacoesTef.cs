/*
 * Card data of a kiosk transaction: its own key, the transaction's Transacao_Id, the
 * authorization, two NSU texts and the cardholder's data.
 */
using System;

namespace ObroLor.Backoffice.Business.Entities
{
    /// <summary>
    /// Card payment of a kiosk transaction (ATMTRANSACAO_TEF).
    /// </summary>
    public class TransacoesTef
    {
        public decimal Transacao_Tef_Id { get; set; }
        public decimal Transacao_Id { get; set; }
        public string Autorizacao { get; set; }
        public DateTime? DataAutorizacao { get; set; }
        /// <summary>
        /// A text id; ITransacaoTefRepository.ObterByNsu reads by an NSU string, and Conciliar
        /// takes the transaction's decimal id.
        /// </summary>
        public string IdTransacao { get; set; }
        public string Instituicao { get; set; }
        public string ModPagamento { get; set; }
        public string NsuHost { get; set; }
        public string NsuSitef { get; set; }
        public string NomePortador { get; set; }
        public string NumeroCartao { get; set; }
    }
}
