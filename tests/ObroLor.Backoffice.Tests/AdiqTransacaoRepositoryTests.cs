/*
 * Checks the acquirer-transaction repository on the shared database: Incluir writes a transaction
 * set on a fixed day, and Obter reads back the transactions of a period, filtered by the
 * conciliation flag. Each test finds its own rows by the AdiqTransacao_Id that Incluir leaves on
 * the entity, because rows from earlier runs can fall in the same period.
 */
using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Data.Repository;
using System;
using System.Linq;
using Xunit;

namespace ObroLor.Backoffice.Tests
{
    public class AdiqTransacaoRepositoryTests
    {
        private static readonly DateTime Dia = new DateTime(2021, 3, 15);

        private static AdiqTransacao Incluir(DateTime dataHora, int conciliado)
        {
            // IdTransacao is "T" plus the first 20 hex digits of a new Guid, 21 characters in all,
            // so repeated runs never write the same one.
            AdiqTransacao t = new AdiqTransacao { IdTransacao = "T" + Guid.NewGuid().ToString("N").Substring(0, 20), MeioPagamento = "Crédito", DataHora = dataHora, Bandeira = "Visa", Nsu = "123456", Cartao = "4111****1111", NomePagador = "Ana", ValBruto = 100m, ValLiquido = 97.5m, ValTaxa = 2.5m, DataHoraReg = dataHora, Conciliado = conciliado, AtmTransacao_Id = 7 };
            new AdiqTransacaoRepository().Incluir(t);
            return t;
        }

        [Fact]
        public void RegistraTransacaoDoAdquirenteELista()
        {
            AdiqTransacao t = Incluir(Dia.AddHours(10), 1);

            AdiqTransacao lida = new AdiqTransacaoRepository().Obter(Dia, Dia.AddDays(1), 1).Single(x => x.AdiqTransacao_Id == t.AdiqTransacao_Id);
            Assert.Equal(t.IdTransacao, lida.IdTransacao);
            Assert.Equal(Dia.AddHours(10), lida.DataHora);
            Assert.Equal("4111****1111", lida.Cartao);
            Assert.Equal(97.5m, lida.ValLiquido);
            Assert.Equal(2.5m, lida.ValTaxa);
            Assert.Equal(7m, lida.AtmTransacao_Id);
            // Recarga_Id is never set on the entity written, so it must come back null.
            Assert.Null(lida.Recarga_Id);
        }

        [Fact]
        public void ObterFiltraPeriodoEConciliado0Ou1EOutroNumeroListaAmbos()
        {
            AdiqTransacaoRepository repositorio = new AdiqTransacaoRepository();
            AdiqTransacao nao = Incluir(Dia.AddHours(8), 0);
            AdiqTransacao sim = Incluir(Dia.AddHours(9), 1);
            // This one is two days after Dia, outside every period asked below, so no listing may
            // hold it.
            AdiqTransacao fora = Incluir(Dia.AddDays(2), 0);

            var naoConciliadas = repositorio.Obter(Dia, Dia.AddDays(1), 0).ToList();
            Assert.Equal("Não Conciliado", naoConciliadas.Single(x => x.AdiqTransacao_Id == nao.AdiqTransacao_Id).ConciliadoDesc);
            Assert.DoesNotContain(naoConciliadas, x => x.AdiqTransacao_Id == sim.AdiqTransacao_Id || x.AdiqTransacao_Id == fora.AdiqTransacao_Id);

            var conciliadas = repositorio.Obter(Dia, Dia.AddDays(1), 1).ToList();
            Assert.Equal("Conciliado", conciliadas.Single(x => x.AdiqTransacao_Id == sim.AdiqTransacao_Id).ConciliadoDesc);
            Assert.DoesNotContain(conciliadas, x => x.AdiqTransacao_Id == nao.AdiqTransacao_Id);

            // A conciliation value other than 0 or 1, here 2, lists both kinds of transaction.
            var ids = repositorio.Obter(Dia, Dia.AddDays(1), 2).Select(x => x.AdiqTransacao_Id).ToList();
            Assert.Contains(nao.AdiqTransacao_Id, ids);
            Assert.Contains(sim.AdiqTransacao_Id, ids);
            Assert.DoesNotContain(fora.AdiqTransacao_Id, ids);
        }
    }
}
