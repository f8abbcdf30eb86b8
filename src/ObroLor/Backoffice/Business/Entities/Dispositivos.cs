/*
 * Holds a device's address, its per-method acceptance flags, its Sangria limits, its paper-roll
 * settings and its support contacts.
 */
namespace ObroLor.Backoffice.Business.Entities
{
    /// <summary>
    /// Device: self-service kiosk or POS terminal (ATM).
    /// </summary>
    public class Dispositivos
    {
        /// <summary>
        /// The key that IDispositivoRepository.Obter(int) reads by.
        /// </summary>
        public decimal Dispositivo_Id { get; set; }
        public string Descricao { get; set; }
        public decimal? IdPais { get; set; }
        public string UF { get; set; }
        public decimal IdMunicipio { get; set; }
        public string Municipio { get; set; }
        public string Logradouro { get; set; }
        public string Numero { get; set; }
        public string Bairro { get; set; }
        public string Complemento { get; set; }
        public string CEP { get; set; }
        public string LAT { get; set; }
        public string LNG { get; set; }
        /// <summary>
        /// A second lookup key, used through IDispositivoRepository.Obter(string);
        /// DashboardDispositivoDto carries it as well.
        /// </summary>
        public string Serial { get; set; }
        public decimal? IdParceiro_Bil { get; set; }
        public decimal? IdUsuario_Bil { get; set; }
        /// <summary>
        /// Integer flags, one per payment method; RecDinCel, RecDebCel and RecCredCel repeat this
        /// set, while RecPix has no Cel counterpart.
        /// </summary>
        public int RecDin { get; set; }
        public int RecDeb { get; set; }
        public int RecCred { get; set; }
        public decimal ValMinSangria { get; set; }
        public int Situacao { get; set; }
        public decimal ValMaxSangria { get; set; }
        public int RecDinCel { get; set; }
        public int RecDebCel { get; set; }
        public int RecCredCel { get; set; }
        /// <summary>
        /// An int whose values the DispositivoTipo enum names as 1 ATM and 2 POS.
        /// </summary>
        public int TipoDisp { get; set; }
        public int IntegradorTEF { get; set; }
        public int TelaSempreLigada { get; set; }
        public int ImpReciboCliente { get; set; }
        /// <summary>
        /// Nullable, so a device may have no such user; UsuarioAutonomo_Nome holds the matching
        /// name.
        /// </summary>
        public decimal? UsuarioAutonomo_Id { get; set; }
        public string UsuarioAutonomo_Nome { get; set; }
        public int RecPix { get; set; }
        public int Tempo_Sessao { get; set; }
        /// <summary>
        /// TamanhoBobina and PercentualAlertaBobina also appear in DashboardDispositivoDto, which
        /// adds a count and two alert flags.
        /// </summary>
        public int TamanhoBobina { get; set; }
        public string SuporteCelular { get; set; }
        public string SuporteEmail { get; set; }
        public int PercentualAlertaBobina { get; set; }
        public string SenhaTrocaBobina { get; set; }
    }
}
