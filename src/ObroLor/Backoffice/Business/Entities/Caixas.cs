/*
 * Holds a cash session and, in its nullable fields, its closing, which are nullable because a
 * session may not have a closing yet.
 */
using System;
using ObroLor.Backoffice.Business.Enums;

namespace ObroLor.Backoffice.Business.Entities
{
    /// <summary>
    /// Cash session (RECPOS_CAIXA) with its closing (RECPOS_CAIXA_FCHT), when there is one.
    /// </summary>
    public class Caixas
    {
        public decimal Caixa_Id { get; set; }
        public decimal AgenteTipo_Id { get; set; }
        public string AgenteTipo { get; set; }
        public decimal Agente_Id { get; set; }
        public string Agente { get; set; }
        public decimal Usuario_Id { get; set; }
        public string Usuario { get; set; }
        public decimal Dispositivo_Id { get; set; }
        public string Dispositivo { get; set; }
        public DateTime DataAbertura { get; set; }
        /// <summary>
        /// CaixaSituacao's summary ties the state to this date: the session counts as Aberto while
        /// it has no closing date.
        /// </summary>
        public DateTime? DataFch { get; set; }
        public int? FchAut { get; set; }
        /// <summary>
        /// Holds an enum value, with SituacaoDesc as its text; CaixasTitulos inherits this field
        /// and every other field of this class.
        /// </summary>
        public CaixaSituacao Situacao { get; set; }
        public string SituacaoDesc { get; set; }
        public decimal? Caixa_Fcht_Id { get; set; }
        public decimal? ValDin { get; set; }
        public decimal? ValDeb { get; set; }
        public decimal? ValCred { get; set; }
        public decimal? ValTotal { get; set; }
        public decimal? ValComissao { get; set; }
        public decimal? Identificador { get; set; }
    }
}
