/*
 * Holds a back-office user; IdUsuario is an int, which is what IUsuarioRepository.Obter takes,
 * unlike the decimal ids of the other entities.
 */
namespace ObroLor.Backoffice.Business.Entities
{
    /// <summary>
    /// Back-office user (USUARIO).
    /// </summary>
    public class Usuarios
    {
        public int IdUsuario { get; set; }
        public string Login { get; set; }
        public string NomeCompleto { get; set; }
        /// <summary>
        /// IUsuarioRepository.Obter(login, senha) takes a value of this kind together with the
        /// login.
        /// </summary>
        public string Senha { get; set; }
        public int Situacao { get; set; }
        public int AltSenhaPrxLogin { get; set; }
        public int TipoAcesso { get; set; }
        public string CPF { get; set; }
        public string Email { get; set; }
    }
}
