/*
 * Checks TransacaoAppTefRepository on card top-ups made by Vendas.App with BOLETO 0. Nothing is
 * inserted through the repository: it reads the card details Vendas.App writes directly, looks a
 * top-up up by NSU and card pattern, and reconciles it.
 */
using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Data.Repository;
using System;
using Xunit;

namespace ObroLor.Backoffice.Tests
{
    public class TransacaoAppTefRepositoryTests
    {
        [Fact]
        public void LePorRecargaEPorNsuECartaoEConciliaPagamentoComCartaoDoApp()
        {
            TransacaoAppTefRepository repositorio = new TransacaoAppTefRepository();
            decimal recarga = Vendas.App(0, 25);

            TransacoesAppTef lido = repositorio.Obter(recarga);
            // NsuHost comes from TRANSACAO_UUID. The card reads back masked, keeping the first six
            // and last four digits of 4111110000001234.
            Assert.Equal(new object[] { recarga, "AUT1", recarga.ToString("000000"), "VISA", "CREDITO", "uuid-1", "Maria", "411111******1234" },
                new object[] { lido.Transacao_Id, lido.Autorizacao, lido.IdTransacao, lido.Instituicao, lido.ModPagamento, lido.NsuHost, lido.NomePortador, lido.NumeroCartao });
            // The NSU must be "0000" plus the six-digit TRANSACAO, and the card pattern carries
            // "41111" and "1234".
            Assert.Equal(recarga, repositorio.ObterByNsuAndNrCartao("0000" + recarga.ToString("000000"), "***41111*******1234").Transacao_Id);

            string adiq = Guid.NewGuid().ToString();
            repositorio.Conciliar(recarga, adiq, 0.5m);
            Assert.Equal(new object[] { 2, recarga, 1, 0.5m }, Vendas.Conciliada(adiq));
        }

        [Fact]
        public void BuscaPorNsuECartaoComparaNsuEAsDuasPartesDoCartaoEmRecargasConcluidas()
        {
            TransacaoAppTefRepository repositorio = new TransacaoAppTefRepository();
            decimal recarga = Vendas.App(0, 25), erro = Vendas.App(0, 25, situacao: 2);
            string nsu = "0000" + recarga.ToString("000000");

            // A wrong leading part, wrong last four digits, an NSU without the prefix, or a top-up
            // in situação 2 each find nothing.
            Assert.Null(repositorio.ObterByNsuAndNrCartao(nsu, "***51111*******1234"));
            Assert.Null(repositorio.ObterByNsuAndNrCartao(nsu, "***41111*******4321"));
            Assert.Null(repositorio.ObterByNsuAndNrCartao(recarga.ToString("000000"), "***41111*******1234"));
            Assert.Null(repositorio.ObterByNsuAndNrCartao("0000" + erro.ToString("000000"), "***41111*******1234"));
        }
    }
}
