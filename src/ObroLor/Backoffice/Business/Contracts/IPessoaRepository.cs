/*
 * Declares read-only access to persons: one by int id, all of them, or all of one PessoaNatureza,
 * individual or company.
 */
using System.Collections.Generic;
using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Business.Enums;

namespace ObroLor.Backoffice.Business.Contracts
{
    /// <summary>
    /// Contract of PessoaRepository.
    /// </summary>
    public interface IPessoaRepository
    {
        Pessoas Obter(int id);
        IEnumerable<Pessoas> Obter();
        IEnumerable<Pessoas> Obter(PessoaNatureza natureza);
    }
}
