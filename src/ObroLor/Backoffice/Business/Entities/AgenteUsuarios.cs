/*
 * Holds a user who belongs to an agent, with contact and login fields and both the agent's id and
 * its text.
 */
namespace ObroLor.Backoffice.Business.Entities
{
    /// <summary>
    /// User of an agent (RECPOS_USUARIO).
    /// </summary>
    public class AgenteUsuarios
    {
        public decimal Usuario_Id { get; set; }
        public string Nome { get; set; }
        public string CPFCNPJ { get; set; }
        public string Email { get; set; }
        public string Celular { get; set; }
        public string Senha { get; set; }
        public string Token { get; set; }
        public int Ativo { get; set; }
        /// <summary>
        /// A decimal here, though IAgenteUsuarioRepository.ObterByAgente takes an int.
        /// </summary>
        public decimal Agente_Id { get; set; }
        public string Agente { get; set; }
    }
}
