/*
 * Has the same shape as ITransacaoAppPixRepository, but for kiosk transactions: store, read by
 * transaction id or NSU, and Conciliar with acquirer id and fee.
 */
using ObroLor.Backoffice.Business.Entities;

namespace ObroLor.Backoffice.Business.Contracts
{
    /// <summary>
    /// Contract of TransacaoPixRepository.
    /// </summary>
    public interface ITransacaoPixRepository
    {
        void Incluir(TransacoesPix transacoesPix);
        TransacoesPix Obter(decimal transacaoId);
        TransacoesPix ObterByNsu(string nsu);
        void Conciliar(decimal idTransacao, string idTransacao_Adiq, decimal valorTaxa_Adiq);
    }
}
