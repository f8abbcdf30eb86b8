/*
 * Checks ConciliacaoRepository.AdicionarAdiq, which stores an acquirer record in ADIQTRANSACAO;
 * each record is read back through AdiqTransacaoRepository by its IDTRANSACAO. The tests cover the
 * field mapping and a single row however often one record is imported. They also cover the fee as
 * gross minus net, the reconciled flag when a sale or top-up is linked, and a failing insert that
 * leaves no row.
 */
using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Data.Repository;
using System;
using System.Linq;
using Xunit;

namespace ObroLor.Backoffice.Tests
{
    public class ConciliacaoRepositoryTests
    {
        private static readonly DateTime Dia = new DateTime(2021, 4, 20);

        /// <summary>
        /// Imports a new acquirer record and reads back, through AdiqTransacaoRepository, the rows
        /// stored under its IDTRANSACAO.
        /// </summary>
        private static AdiqTransacao[] Importar(decimal? atmTransacao_Id, decimal? recarga_Id, int vezes = 1)
        {
            // Taking the Id from the clock's ticks makes each call a separate record. DataHora at
            // noon keeps the record inside the Dia to Dia+1 read window.
            Conciliacoes c = new Conciliacoes { Id = DateTime.Now.Ticks, MeioPagamento = "Débito", DataHora = Dia.AddHours(12), Bandeira = "Elo", Nsu = 998877, CartaoMask = "5067****0001", NomePagador = "Bruno", ValorBruto = 100m, ValorLiquido = 97.5m };
            for (int i = 0; i < vezes; i++)
            {
                new ConciliacaoRepository().AdicionarAdiq(c, atmTransacao_Id, recarga_Id);
            }
            return new AdiqTransacaoRepository().Obter(Dia, Dia.AddDays(1), 2).Where(t => t.IdTransacao == c.Id.ToString()).ToArray();
        }

        [Fact]
        public void ImportaRegistroDoAdquirente()
        {
            // DataHoraReg is the time of import, not DataHora, so it is checked against now with a
            // second's slack.
            DateTime antes = DateTime.Now.AddSeconds(-1);
            AdiqTransacao lida = Importar(5, null).Single();

            Assert.Equal("Débito", lida.MeioPagamento);
            Assert.Equal("998877", lida.Nsu);
            Assert.Equal("5067****0001", lida.Cartao);
            Assert.Equal(100m, lida.ValBruto);
            Assert.Equal(5m, lida.AtmTransacao_Id);
            Assert.InRange(lida.DataHoraReg, antes, DateTime.Now.AddSeconds(1));
        }

        [Fact]
        public void ImportaUmaVezPorIdTransacaoComTaxaBrutoMenosLiquidoEConciliadoQuandoVinculado()
        {
            // Two imports leave one row. The fee is 100 − 97.5 = 2.5, and since nothing is linked,
            // Conciliado is 0.
            AdiqTransacao repetida = Importar(null, null, 2).Single();
            Assert.Equal(2.5m, repetida.ValTaxa);
            Assert.Equal(0, repetida.Conciliado);

            // Linking either a sale id or a top-up id sets Conciliado to 1.
            Assert.Equal(1, Importar(5, null).Single().Conciliado);
            AdiqTransacao recarga = Importar(null, 9).Single();
            Assert.Equal(1, recarga.Conciliado);
            Assert.Equal(9m, recarga.Recarga_Id);
        }

        [Fact]
        public void ErroDoBancoAoImportarChegaAoChamadorENadaFicaGravado()
        {
            // A 101-character payer name makes the insert fail on the NOMEPAGADOR column.
            Conciliacoes c = new Conciliacoes { Id = DateTime.Now.Ticks, MeioPagamento = "Pix", DataHora = Dia, Nsu = 1, NomePagador = new string('B', 101), ValorBruto = 10m, ValorLiquido = 9m };

            Assert.Contains("NOMEPAGADOR", Assert.ThrowsAny<Exception>(() => new ConciliacaoRepository().AdicionarAdiq(c, null, null)).Message);
            Assert.Equal(0, Banco.Valor<int>("SELECT COUNT(*) FROM ADIQTRANSACAO WHERE IDTRANSACAO = :id", new { id = c.Id.ToString() }));
        }
    }
}
