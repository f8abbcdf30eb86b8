using System.ComponentModel;

namespace ObroLor.Backoffice.Business.Enums
{
    /// <summary>
    /// Type of a device (ATM.TIPODISP).
    /// </summary>
    public enum DispositivoTipo
    {
        [Description("Terminal de Autoatendimento")]
        ATM = 1,
        [Description("POS")]
        POS = 2
    }
}
