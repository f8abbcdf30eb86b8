/*
 * Declares only the insertion of a refund record; no method on this contract reads refunds back.
 */
using ObroLor.Backoffice.Business.Entities;

namespace ObroLor.Backoffice.Business.Contracts
{
    /// <summary>
    /// Contract of TransacaoReembolsoRepository.
    /// </summary>
    public interface ITransacaoReembolsoRepository
    {
        void Incluir(TransacoesReembolso transacoesReembolso);
    }
}
