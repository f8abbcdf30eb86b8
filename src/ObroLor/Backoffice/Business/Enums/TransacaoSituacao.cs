using System.ComponentModel;

namespace ObroLor.Backoffice.Business.Enums
{
    /// <summary>
    /// Status of a transaction.
    /// </summary>
    public enum TransacaoSituacao
    {
        [Description("Concluída")]
        Concluida = 1,
        [Description("Erro")]
        Erro = 2
    }
}
