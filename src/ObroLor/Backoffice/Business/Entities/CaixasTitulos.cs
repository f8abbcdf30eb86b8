/*
 * Extends Caixas, so each slip carries its whole cash session and closing alongside its own
 * fields.
 */
using System;

namespace ObroLor.Backoffice.Business.Entities
{
    /// <summary>
    /// Slip of a cash closing (RECPOS_CAIXA_FCHT_TIT) with its cash session and closing.
    /// </summary>
    public class CaixasTitulos : Caixas
    {
        /// <summary>
        /// The slip's own key; the key of its closing is the inherited Caixa_Fcht_Id, which is
        /// nullable in Caixas.
        /// </summary>
        public decimal Caixa_Fcht_Tit_Id { get; set; }
        public DateTime DataGeracao { get; set; }
        public DateTime? DataEmissao { get; set; }
        public DateTime DataVencimento { get; set; }
        public decimal ValorTx { get; set; }
        public decimal Valor { get; set; }
        public string Linha_Digitavel { get; set; }
        public string Codigo_Barra_Numerico { get; set; }
        public string Caminho_Boleto { get; set; }
        /// <summary>
        /// Pago and Vencido are integer flags, each with a text companion;
        /// ICaixaTituloRepository.Obter filters on both through nullable ints.
        /// </summary>
        public int Pago { get; set; }
        public string PagoDesc { get; set; }
        public int Vencido { get; set; }
        public string VencidoDesc { get; set; }
        public DateTime? DataPagamento { get; set; }
        public DateTime? DataBaixa { get; set; }
        public string Identificador_Geracao { get; set; }
        public string Identificador_Pagamento { get; set; }
        public decimal ValorPago { get; set; }
    }
}
