/*
 * Checks TransacaoPixRepository on kiosk sales from Vendas.Quiosque. A pix payment stored with
 * Incluir is read by sale id and by integration id, and Conciliar marks the sale. The
 * integration-id lookup needs the whole id and a concluded sale.
 */
using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Data.Repository;
using System;
using Xunit;

namespace ObroLor.Backoffice.Tests
{
    public class TransacaoPixRepositoryTests
    {
        private static TransacoesPix Pagamento(decimal venda)
        {
            TransacoesPix pix = new TransacoesPix { AtmTransacao_Id = venda, Integracao_Id = Guid.NewGuid().ToString(), Tx_Id = "TX1", Valor = 6, Situacao = 1 };
            new TransacaoPixRepository().Incluir(pix);
            return pix;
        }

        [Fact]
        public void RegistraLePorVendaEPorNsuEConciliaPagamentoPix()
        {
            TransacaoPixRepository repositorio = new TransacaoPixRepository();
            decimal venda = Vendas.Quiosque(valPix: 6).Transacao_Id;
            TransacoesPix pix = Pagamento(venda);

            TransacoesPix lido = repositorio.Obter(venda);
            Assert.Equal(new object[] { pix.Atmtransacao_Pix_Id, venda, pix.Integracao_Id, "TX1", 6m }, new object[] { lido.Atmtransacao_Pix_Id, lido.AtmTransacao_Id, lido.Integracao_Id, lido.Tx_Id, lido.Valor });
            Assert.Equal(pix.Atmtransacao_Pix_Id, repositorio.ObterByNsu(pix.Integracao_Id).Atmtransacao_Pix_Id);

            string adiq = Guid.NewGuid().ToString();
            repositorio.Conciliar(venda, adiq, 0.06m);
            // Channel 1 is the kiosk; the flag and fee are as passed.
            Assert.Equal(new object[] { 1, venda, 1, 0.06m }, Vendas.Conciliada(adiq));
        }

        [Fact]
        public void BuscaNsuPeloIdDeIntegracaoInteiroEmVendasConcluidas()
        {
            TransacaoPixRepository repositorio = new TransacaoPixRepository();
            decimal venda = Vendas.Quiosque(valPix: 6).Transacao_Id;
            TransacoesPix pix = Pagamento(venda);

            // Unlike the app card lookup, a "0001" prefix is not stripped: the whole id must
            // match.
            Assert.Null(repositorio.ObterByNsu("0001" + pix.Integracao_Id));
            // Cancelling moves the sale to situação 2, after which its pix payment is no longer
            // found.
            new TransacaoRepository().Cancelar(venda, "teste");
            Assert.Null(repositorio.ObterByNsu(pix.Integracao_Id));
        }
    }
}
