/*
 * Declares adding one acquirer record together with two optional ids, a kiosk transaction's and a
 * top-up's, the same pair AdiqTransacao carries.
 */
using ObroLor.Backoffice.Business.Entities;

namespace ObroLor.Backoffice.Business.Contracts
{
    /// <summary>
    /// Contract of ConciliacaoRepository.
    /// </summary>
    public interface IConciliacaoRepository
    {
        void AdicionarAdiq(Conciliacoes conciliacao, decimal? atmTransacao_Id, decimal? recarga_Id);
    }
}
