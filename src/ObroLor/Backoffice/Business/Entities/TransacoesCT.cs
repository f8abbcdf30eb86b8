/*
 * Holds one top-up from either channel, together with its device, agent, user and cash session,
 * its amounts per payment method, one transport-card line and the acquirer fields; each Desc field
 * is the text of the field before it.
 */
using System;
using ObroLor.Backoffice.Business.Enums;

namespace ObroLor.Backoffice.Business.Entities
{
    /// <summary>
    /// Top-up transaction, kiosk or app, with one transport-card line.
    /// </summary>
    public class TransacoesCT
    {
        /// <summary>
        /// TransacaoCanal names 1 WS_ATM (Terminal) and 2 APP (Aplicativo).
        /// </summary>
        public TransacaoCanal Canal { get; set; }
        public string CanalDesc { get; set; }
        public decimal Transacao_Id { get; set; }
        public DateTime Data { get; set; }
        public decimal Dispositivo_Id { get; set; }
        public string Dispositivo { get; set; }
        public int TipoDisp { get; set; }
        public string TipoDispDesc { get; set; }
        /// <summary>
        /// Nullable, as are the agent type, user and cash session ids that follow it.
        /// </summary>
        public decimal? Agente_Id { get; set; }
        public string Agente { get; set; }
        public decimal? AgenteTipo_Id { get; set; }
        public string AgenteTipo { get; set; }
        public decimal? Usuario_Id { get; set; }
        public string Usuario { get; set; }
        public decimal? Caixa_Id { get; set; }
        public string Caixa { get; set; }
        /// <summary>
        /// One amount per payment method; ValTransacao is a separate stored field and is not
        /// computed from these.
        /// </summary>
        public decimal ValDin { get; set; }
        public decimal ValDeb { get; set; }
        public decimal ValCred { get; set; }
        public decimal ValPix { get; set; }
        public decimal ValBoleto { get; set; }
        public decimal ValTransacao { get; set; }
        public MeioPagamento MeioPagamento { get; set; }
        public string MeioPagamentoDesc { get; set; }
        /// <summary>
        /// TransacaoTipo names only 1 Recarga, and TransacaoSituacao names 1 Concluida and 2 Erro,
        /// but Tipo and Situacao here are plain ints.
        /// </summary>
        public int Tipo { get; set; }
        public string TipoDesc { get; set; }
        public int Situacao { get; set; }
        public string SituacaoDesc { get; set; }
        public string Transacao_Ct_Id { get; set; }
        public string NumeroCt { get; set; }
        public decimal ValCt { get; set; }
        public decimal? Parceiro_Id { get; set; }
        public decimal? AtmCaixa_Id { get; set; }
        /// <summary>
        /// Reembolsado and Reembolso are separate ints; ITransacaoRepository.Reembolsada takes a
        /// bool, while Obter filters on an int? whose values TransacaoReembolso names 0 and 1.
        /// </summary>
        public int Reembolsado { get; set; }
        public int Reembolso { get; set; }
        public string Nsu { get; set; }
        /// <summary>
        /// The Conciliar methods of the Tef and Pix repositories take the same pair of values, an
        /// acquirer transaction id and a fee.
        /// </summary>
        public int Conciliado_Adiq { get; set; }
        public string Id_Transacao_Adiq { get; set; }
        public decimal? ValorTaxa_Adiq { get; set; }
    }
}
