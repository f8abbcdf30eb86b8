using System;

namespace ObroLor.Backoffice.Business.Dtos
{
    /// <summary>
    /// An active device on the dashboard: paper-roll figures and the time of its latest transaction.
    /// </summary>
    public class DashboardDispositivoDto
    {
        public decimal DispositivoId { get; set; }
        public string Descricao { get; set; }
        public int TipoDisp { get; set; }
        public string Serial { get; set; }
        public int PercentualAlertaBobina { get; set; }
        public int TamanhoBobina { get; set; }
        public int ContagemBobina { get; set; }
        public int AlertaBobinaAcabando { get; set; }
        public int AlertaBobinaAcabou { get; set; }
        public decimal? UsuarioAutonomo_Id { get; set; }
        public DateTime? DataHoraUltimaTransacao { get; set; }
    }
}
