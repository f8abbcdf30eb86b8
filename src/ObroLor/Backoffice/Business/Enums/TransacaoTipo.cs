using System.ComponentModel;

namespace ObroLor.Backoffice.Business.Enums
{
    /// <summary>
    /// Type of a transaction.
    /// </summary>
    public enum TransacaoTipo
    {
        [Description("Recarga")]
        Recarga = 1
    }
}
