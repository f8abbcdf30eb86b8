/*
 * Checks how TEF card payments tied to a kiosk sale are stored, looked up and reconciled through
 * TransacaoTefRepository. Each test creates a sale with Vendas.Quiosque and attaches payments
 * through Pagamento. It then reads them back by sale id or by NSU, and finally reconciles or
 * cancels the sale to see how the lookups react.
 */
using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Data.Repository;
using System;
using Xunit;

namespace ObroLor.Backoffice.Tests
{
    public class TransacaoTefRepositoryTests
    {
        private static TransacoesTef Pagamento(decimal venda)
        {
            // Twelve hex characters of a new Guid give each payment its own NSU, so a lookup by
            // NSU finds only the payment made here.
            TransacoesTef tef = new TransacoesTef { Transacao_Id = venda, DataAutorizacao = Vendas.Dia, Instituicao = "VISA", NsuHost = Guid.NewGuid().ToString("N").Substring(0, 12), NumeroCartao = "411111******1111" };
            new TransacaoTefRepository().Incluir(tef);
            return tef;
        }

        [Fact]
        public void RegistraLePorVendaEPorNsuEConciliaPagamentoComCartao()
        {
            TransacaoTefRepository repositorio = new TransacaoTefRepository();
            decimal venda = Vendas.Quiosque(valCred: 12).Transacao_Id;
            TransacoesTef tef = Pagamento(venda);

            TransacoesTef lido = repositorio.Obter(venda);
            Assert.Equal(new object[] { tef.Transacao_Tef_Id, tef.NsuHost, "VISA", "411111******1111", Vendas.Dia }, new object[] { lido.Transacao_Tef_Id, lido.NsuHost, lido.Instituicao, lido.NumeroCartao, lido.DataAutorizacao });
            // The NSU follows a four-character prefix and still matches, so the lookup reads the
            // twelve characters from the fifth position on.
            Assert.Equal(tef.Transacao_Tef_Id, repositorio.ObterByNsu("0001" + tef.NsuHost).Transacao_Tef_Id);

            string adiq = Guid.NewGuid().ToString();
            repositorio.Conciliar(venda, adiq, 0.35m);
            Assert.Equal(new object[] { 1, venda, 1, 0.35m }, Vendas.Conciliada(adiq));
        }

        [Fact]
        public void ObtemOPrimeiroPagamentoEBuscaNsuPelosDozeCaracteresDaQuintaPosicaoEmVendasConcluidas()
        {
            TransacaoTefRepository repositorio = new TransacaoTefRepository();
            decimal venda = Vendas.Quiosque(valCred: 12).Transacao_Id;
            TransacoesTef primeiro = Pagamento(venda), segundo = Pagamento(venda);

            // With two payments on one sale, Obter returns the one inserted first, while a
            // cash-only sale has no payment and gives null.
            Assert.Equal(primeiro.Transacao_Tef_Id, repositorio.Obter(venda).Transacao_Tef_Id);
            Assert.Null(repositorio.Obter(Vendas.Quiosque(valDin: 1).Transacao_Id));
            // Characters after those twelve are ignored as well.
            Assert.Equal(segundo.Transacao_Tef_Id, repositorio.ObterByNsu("XXXX" + segundo.NsuHost + "99").Transacao_Tef_Id);

            new TransacaoRepository().Cancelar(venda, "teste");
            // Once the sale is cancelled the same NSU finds nothing, so only payments of concluded
            // sales are searched.
            Assert.Null(repositorio.ObterByNsu("0001" + segundo.NsuHost));
        }
    }
}
