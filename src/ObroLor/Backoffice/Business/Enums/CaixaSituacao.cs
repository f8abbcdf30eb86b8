using System.ComponentModel;

namespace ObroLor.Backoffice.Business.Enums
{
    /// <summary>
    /// State of a cash session: open until it has a closing date.
    /// </summary>
    public enum CaixaSituacao
    {
        [Description("Aberto")]
        Aberto = 0,
        [Description("Fechado")]
        Fechado = 1
    }
}
