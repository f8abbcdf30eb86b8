using System.ComponentModel;

namespace ObroLor.Backoffice.Business.Enums
{
    /// <summary>
    /// Payment method; the report filter takes a list of these single-digit values.
    /// </summary>
    public enum MeioPagamento
    {
        [Description("Dinheiro")]
        Dinheiro = 1,
        [Description("Débito")]
        Debito = 2,
        [Description("Crédito")]
        Credito = 3,
        [Description("Pix")]
        Pix = 4,
        [Description("Boleto")]
        Boleto = 5
    }
}
