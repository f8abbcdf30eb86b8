/*
 * Holds one acquirer transaction row; its last two nullable ids are the same pair
 * IConciliacaoRepository.AdicionarAdiq takes, and many of its fields match Conciliacoes, though
 * under different names or types.
 */
using System;

namespace ObroLor.Backoffice.Business.Entities
{
    /// <summary>
    /// Acquirer transaction (ADIQTRANSACAO).
    /// </summary>
    public class AdiqTransacao
    {
        public decimal AdiqTransacao_Id { get; set; }
        public string IdTransacao { get; set; }
        public string MeioPagamento { get; set; }
        public DateTime DataHora { get; set; }
        public string Bandeira { get; set; }
        public string Nsu { get; set; }
        public string Cartao { get; set; }
        public string NomePagador { get; set; }
        public decimal ValBruto { get; set; }
        public decimal ValLiquido { get; set; }
        public decimal ValTaxa { get; set; }
        public DateTime DataHoraReg { get; set; }
        /// <summary>
        /// An integer flag of the same kind that IAdiqTransacaoRepository.Obter filters on;
        /// ConciliadoDesc holds its text.
        /// </summary>
        public int Conciliado { get; set; }
        public string ConciliadoDesc { get; set; }
        public decimal? AtmTransacao_Id { get; set; }
        public decimal? Recarga_Id { get; set; }
    }
}
