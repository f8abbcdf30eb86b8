/*
 * Checks TransacaoAppPixRepository on app top-ups made by Vendas.App. A pix payment stored with
 * Incluir is read by top-up id and by integration id, and Conciliar marks the top-up reconciled.
 * The integration-id lookup ignores top-ups that are not concluded.
 */
using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Data.Repository;
using System;
using Xunit;

namespace ObroLor.Backoffice.Tests
{
    public class TransacaoAppPixRepositoryTests
    {
        private static TransacoesAppPix Pagamento(decimal recarga)
        {
            TransacoesAppPix pix = new TransacoesAppPix { Recarga_Id = recarga, Integracao_Id = Guid.NewGuid().ToString(), Tx_Id = "TX2", Valor = 15, Situacao = 1 };
            new TransacaoAppPixRepository().Incluir(pix);
            return pix;
        }

        [Fact]
        public void RegistraLePorRecargaEPorNsuEConciliaPagamentoPixDoApp()
        {
            TransacaoAppPixRepository repositorio = new TransacaoAppPixRepository();
            // BOLETO 5 is the app's pix, as RelatorioFiltraPorMeiosDePagamentoNosDoisCanais shows.
            decimal recarga = Vendas.App(5, 15);
            TransacoesAppPix pix = Pagamento(recarga);

            TransacoesAppPix lido = repositorio.Obter(recarga);
            Assert.Equal(new object[] { pix.Recarga_Pix_Id, recarga, pix.Integracao_Id, "TX2", 15m }, new object[] { lido.Recarga_Pix_Id, lido.Recarga_Id, lido.Integracao_Id, lido.Tx_Id, lido.Valor });
            Assert.Equal(pix.Recarga_Pix_Id, repositorio.ObterByNsu(pix.Integracao_Id).Recarga_Pix_Id);

            string adiq = Guid.NewGuid().ToString();
            repositorio.Conciliar(recarga, adiq, 0.15m);
            // Channel 2 is the app; the flag is 1 and the fee is 0.15, as passed.
            Assert.Equal(new object[] { 2, recarga, 1, 0.15m }, Vendas.Conciliada(adiq));
        }

        [Fact]
        public void BuscaNsuSoEmRecargasConcluidas()
        {
            // Situação 2 shows as "Erro" in the report.
            TransacoesAppPix pix = Pagamento(Vendas.App(5, 15, situacao: 2));

            Assert.Null(new TransacaoAppPixRepository().ObterByNsu(pix.Integracao_Id));
        }
    }
}
