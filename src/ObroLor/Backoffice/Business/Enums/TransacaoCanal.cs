using System.ComponentModel;

namespace ObroLor.Backoffice.Business.Enums
{
    /// <summary>
    /// Channel a top-up came through.
    /// </summary>
    public enum TransacaoCanal
    {
        [Description("Terminal")]
        WS_ATM = 1,
        [Description("Aplicativo")]
        APP = 2
    }
}
