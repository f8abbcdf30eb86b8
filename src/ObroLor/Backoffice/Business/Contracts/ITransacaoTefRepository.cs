/*
 * Declares reads of kiosk card payments by transaction id or NSU, their insertion, and Conciliar,
 * which takes an acquirer transaction id and fee for a transaction.
 */
using ObroLor.Backoffice.Business.Entities;

namespace ObroLor.Backoffice.Business.Contracts
{
    /// <summary>
    /// Contract of TransacaoTefRepository.
    /// </summary>
    public interface ITransacaoTefRepository
    {
        TransacoesTef Obter(decimal transacao_Id);
        TransacoesTef ObterByNsu(string nsu);
        void Incluir(TransacoesTef transacoesTef);
        void Conciliar(decimal idTransacao, string idTransacao_Adiq, decimal valorTaxa_Adiq);
    }
}
