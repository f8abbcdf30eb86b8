using System.ComponentModel;

namespace ObroLor.Backoffice.Business.Enums
{
    /// <summary>
    /// Refund filter of the transaction report.
    /// </summary>
    public enum TransacaoReembolso
    {
        [Description("Sem Reembolso")]
        SemReembolso = 0,
        [Description("Com Reembolso")]
        ComReembolso = 1
    }
}
