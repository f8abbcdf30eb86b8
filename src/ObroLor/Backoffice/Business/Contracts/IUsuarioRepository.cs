/*
 * Declares reads of back-office users by int id, by login, or by login and password together, a
 * read of access rights per module, and Alterar.
 */
using System.Collections.Generic;
using ObroLor.Backoffice.Business.Entities;

namespace ObroLor.Backoffice.Business.Contracts
{
    /// <summary>
    /// Contract of UsuarioRepository.
    /// </summary>
    public interface IUsuarioRepository
    {
        Usuarios Obter(int idUsuario);
        Usuarios Obter(string login, string senha);
        Usuarios Obter(string login);
        /// <summary>
        /// Besides the user being changed, takes who is making the change: the logged-in company
        /// and user, the host name and the URL.
        /// </summary>
        void Alterar(decimal idEmpresaLogada, decimal idUsuarioLogado, string userHostName, string url, Usuarios usuario);
        IEnumerable<ItemAcesso> ObterDireitos(int idEmpresaLogada, int idUsuarioLogado, string siglaModulo);
    }
}
