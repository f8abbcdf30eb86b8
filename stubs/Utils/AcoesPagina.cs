// Stands in for Utils.Classes.AcoesPagina, of the maker's utility library, which cannot be had here:
// only the action UsuarioRepository.Alterar uses.
namespace Utils.Classes
{
    /// <summary>
    /// What a page does with a row when it is saved.
    /// </summary>
    public enum AcoesPagina
    {
        /// <summary>The row exists: its values replace those stored.</summary>
        Alterar
    }
}
