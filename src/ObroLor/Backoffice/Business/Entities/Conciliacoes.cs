/*
 * Holds one acquirer record before import; its fields line up with AdiqTransacao, but Id and Nsu
 * are long here, while AdiqTransacao keeps Nsu as text.
 */
using System;

namespace ObroLor.Backoffice.Business.Entities
{
    /// <summary>
    /// Transaction record received from the acquirer, to be imported.
    /// </summary>
    public class Conciliacoes
    {
        public long Id { get; set; }
        public string MeioPagamento { get; set; }
        public DateTime DataHora { get; set; }
        public string Bandeira { get; set; }
        public long Nsu { get; set; }
        public string CartaoMask { get; set; }
        public string NomePagador { get; set; }
        public decimal ValorBruto { get; set; }
        public decimal ValorLiquido { get; set; }
    }
}
