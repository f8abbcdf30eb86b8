/*
 * Checks CaixaTituloRepository.Obter on cash-closing titles. Each test makes agents, users and a
 * device through Cenario, then a caixa and closing per agent through the Caixa and Fechamento
 * helpers imported from CaixaRepositoryTests. It then writes titles directly with Titulo. One test
 * reads a title back field by field; the other traces six titles through the date windows, the
 * filters and the paid and overdue descriptions.
 */
using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Data.Repository;
using System;
using System.Linq;
using Xunit;
using static ObroLor.Backoffice.Tests.CaixaRepositoryTests;

namespace ObroLor.Backoffice.Tests
{
    public class CaixaTituloRepositoryTests
    {
        private static readonly DateTime Geracao = new DateTime(2022, 7, 1, 6, 0, 0);

        [Fact]
        public void ListaTitulosDoAgenteComCaixaEFechamento()
        {
            Agentes agente = Cenario.Agente();
            decimal caixa = Caixa(agente, Cenario.Usuario(agente.Agente_Id), Cenario.Dispositivo(), Geracao.AddDays(-1), Geracao);
            decimal fechamento = Fechamento(caixa);
            DateTime hoje = DateTime.Today;
            decimal titulo = Titulo(fechamento, Geracao, hoje, 0, null);

            // The first date pair bounds the generation date and the second the due date. The
            // agent filter is a string of ids, and this agent is new, so Single finds just this
            // title.
            CaixasTitulos lido = new CaixaTituloRepository().Obter(Geracao, Geracao, hoje, hoje, null, agente.Agente_Id.ToString(), null, null).Single();

            // Agente comes back as the person's name given to Cenario.Agente, not the trade name.
            // DataEmissao equals Geracao because Titulo binds one date to both columns.
            Assert.Equivalent(new { Caixa_Id = caixa, Agente = "Agente", Caixa_Fcht_Id = fechamento, Caixa_Fcht_Tit_Id = titulo, DataGeracao = Geracao,
                DataEmissao = Geracao, DataVencimento = hoje, ValorTx = 2.5m, Valor = 60m, Linha_Digitavel = "LD", Codigo_Barra_Numerico = "CB",
                Caminho_Boleto = "/b", Identificador_Geracao = "G", Identificador_Pagamento = "P", ValorPago = 0m }, lido);
        }

        [Fact]
        public void FiltraPorDatasTiposAgentesPagoEVencidoComSuasDescricoes()
        {
            DateTime hoje = DateTime.Today;
            Agentes[] a = { Cenario.Agente(), Cenario.Agente(), Cenario.Agente() };
            Dispositivos pos = Cenario.Dispositivo();
            decimal[] f = a.Select(x => Fechamento(Caixa(x, Cenario.Usuario(x.Agente_Id), pos, Geracao, Geracao))).ToArray();
            // Title 0 is due yesterday and unpaid, and title 1 is due today and unpaid. Title 2
            // was due three days ago and paid a day late, while title 3 has the same due date and
            // was paid at 20:00 on that day. Title 4 was generated the day before Geracao and
            // title 5 falls due in 31 days, so both lie outside the windows lidos uses.
            decimal[] t =
            {
                Titulo(f[0], Geracao, hoje.AddDays(-1), 0, null),
                Titulo(f[1], Geracao.AddHours(1), hoje, 0, null),
                Titulo(f[2], Geracao.AddHours(2), hoje.AddDays(-3), 1, hoje.AddDays(-2)),
                Titulo(f[2], Geracao.AddHours(3), hoje.AddDays(-3), 1, hoje.AddDays(-3).AddHours(20)),
                Titulo(f[0], Geracao.AddDays(-1), hoje, 0, null),
                Titulo(f[0], Geracao, hoje.AddDays(31), 0, null)
            };
            // Keeps only this test's titles, since the table holds rows from other tests, and
            // renders each as its index plus the overdue and paid descriptions. The expected
            // strings list them newest first.
            Func<string, string, int?, int?, string> lidos = (tp, ag, pg, vc) => string.Join(", ", new CaixaTituloRepository()
                .Obter(Geracao, Geracao.AddDays(1), hoje.AddDays(-30), hoje.AddDays(30), tp, ag, pg, vc).Where(x => t.Contains(x.Caixa_Fcht_Tit_Id))
                .Select(x => Array.IndexOf(t, x.Caixa_Fcht_Tit_Id) + " " + x.VencidoDesc + " " + x.PagoDesc));

            // A title due today counts as Em Dia, and so does one paid on its due day, even late
            // in that day. One paid after its due day counts as Vencido.
            Assert.Equal("3 Em Dia Pago, 2 Vencido Pago, 1 Em Dia Não Pago, 0 Vencido Não Pago", lidos(null, null, null, null));
            // Each Cenario.Agente has its own type, so these two types select titles 0 and 1.
            Assert.Equal("1 Em Dia Não Pago, 0 Vencido Não Pago", lidos(a[0].AgenteTipo_Id + "," + a[1].AgenteTipo_Id, null, null, null));
            Assert.Equal("3 Em Dia Pago, 2 Vencido Pago, 1 Em Dia Não Pago", lidos(null, a[1].Agente_Id + "," + a[2].Agente_Id, null, null));
            Assert.Equal("1 Em Dia Não Pago, 0 Vencido Não Pago", lidos(null, null, 0, null));
            Assert.Equal("3 Em Dia Pago, 2 Vencido Pago", lidos(null, null, 1, null));
            Assert.Equal("3 Em Dia Pago, 1 Em Dia Não Pago", lidos(null, null, null, 0));
            Assert.Equal("2 Vencido Pago, 0 Vencido Não Pago", lidos(null, null, null, 1));
        }

        private static decimal Titulo(decimal fechamento, DateTime geracao, DateTime vencimento, int pago, DateTime? pagamento)
        {
            decimal id = Banco.ProximoId("RECPOS_CAIXA_FCHT_TIT", "CAIXA_FCHT_TIT_ID");
            Banco.Executar("INSERT INTO RECPOS_CAIXA_FCHT_TIT (CAIXA_FCHT_TIT_ID, CAIXA_FCHT_ID, DATAGERACAO, DATAEMISSAO, DATAVENCIMENTO, VALORTX, VALOR, LINHA_DIGITAVEL, " +
                "CODIGO_BARRA_NUMERICO, CAMINHO_BOLETO, PAGO, DATAPAGAMENTO, IDENTIFICADOR, IDENTIFICADORPGTO) VALUES (:id, :fechamento, :geracao, :geracao, :vencimento, 2.5, 60, " +
                "'LD', 'CB', '/b', :pago, :pagamento, 'G', 'P')", new { id, fechamento, geracao, vencimento, pago, pagamento });
            return id;
        }
    }
}
