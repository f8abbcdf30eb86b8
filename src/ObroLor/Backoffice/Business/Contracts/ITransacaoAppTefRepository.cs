/*
 * Declares reads of app top-up card payments, by top-up id or by NSU and card number together, and
 * Conciliar, which takes the acquirer id and fee.
 */
using ObroLor.Backoffice.Business.Entities;

namespace ObroLor.Backoffice.Business.Contracts
{
    /// <summary>
    /// Contract of TransacaoAppTefRepository.
    /// </summary>
    public interface ITransacaoAppTefRepository
    {
        TransacoesAppTef Obter(decimal recarga_Id);
        TransacoesAppTef ObterByNsuAndNrCartao(string nsu, string nrcartao);
        void Conciliar(decimal idRecarga, string idTransacao_Adiq, decimal valorTaxa_Adiq);
    }
}
