/*
 * Holds one agent account movement: its type as id and text, the agent, two dates, a text DC and
 * three amounts.
 */
using System;

namespace ObroLor.Backoffice.Business.Entities
{
    /// <summary>
    /// Movement of the agent account (RECPOS_MOV).
    /// </summary>
    public class Movimentos
    {
        public decimal Mov_Id { get; set; }
        public decimal MovTipo_Id { get; set; }
        public string MovTipo { get; set; }
        public decimal Agente_Id { get; set; }
        public string Agente { get; set; }
        public DateTime DataMov { get; set; }
        public DateTime DataLanc { get; set; }
        public string DC { get; set; }
        public decimal Valor { get; set; }
        public decimal ValorD { get; set; }
        public decimal ValorC { get; set; }
        public decimal Identificador { get; set; }
        public string Historico { get; set; }
        /// <summary>
        /// Nullable ids that share their names with Caixas.Caixa_Fcht_Id and
        /// CaixasTitulos.Caixa_Fcht_Tit_Id; Dispositivo_Id below is nullable too.
        /// </summary>
        public decimal? Caixa_Fcht_Id { get; set; }
        public decimal? Caixa_Fcht_Tit_Id { get; set; }
        public int Consolidado { get; set; }
        public decimal? Dispositivo_Id { get; set; }
    }
}
