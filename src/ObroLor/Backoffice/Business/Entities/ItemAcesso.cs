/*
 * Holds one module access item with its menu data and four integer Permite flags, the form in
 * which IUsuarioRepository.ObterDireitos returns them for a company, user and module.
 */
namespace ObroLor.Backoffice.Business.Entities
{
    /// <summary>
    /// Access item of a module with the permissions of the user.
    /// </summary>
    public class ItemAcesso
    {
        public decimal IdItemAcesso { get; set; }
        public string Descricao { get; set; }
        public int Sequencia { get; set; }
        public int Situacao { get; set; }
        /// <summary>
        /// A nullable decimal, the same type as IdItemAcesso.
        /// </summary>
        public decimal? IdPermissaoPai { get; set; }
        public string Url { get; set; }
        public int ExibeMenu { get; set; }
        public string TipoObj { get; set; }
        public string NomeObj { get; set; }
        public int PermiteVis { get; set; }
        public int PermiteInc { get; set; }
        public int PermiteAlt { get; set; }
        public int PermiteExc { get; set; }
    }
}
