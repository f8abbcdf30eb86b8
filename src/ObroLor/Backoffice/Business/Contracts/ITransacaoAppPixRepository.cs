/*
 * Declares storing instant payments of app top-ups, reading them by top-up id or by NSU, and
 * Conciliar, which takes the acquirer transaction id and fee.
 */
using ObroLor.Backoffice.Business.Entities;

namespace ObroLor.Backoffice.Business.Contracts
{
    /// <summary>
    /// Contract of TransacaoAppPixRepository.
    /// </summary>
    public interface ITransacaoAppPixRepository
    {
        void Incluir(TransacoesAppPix transacoesAppPix);
        TransacoesAppPix Obter(decimal recargaId);
        TransacoesAppPix ObterByNsu(string nsu);
        void Conciliar(decimal idRecarga, string idTransacao_Adiq, decimal valorTaxa_Adiq);
    }
}
