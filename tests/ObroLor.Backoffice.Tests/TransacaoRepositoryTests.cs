/*
 * Vendas builds sales on one day and reads them back. TransacaoRepositoryTests checks
 * TransacaoRepository's report, which joins kiosk sales (channel 1) and app top-ups (channel 2),
 * together with its filters and description columns. It also covers inserting and reading one
 * sale, a refused insert, and lookup by acquirer id. The database holds rows from other tests, so
 * each test checks only its own ids through Linha and Tem instead of whole results.
 */
using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Data.Repository;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace ObroLor.Backoffice.Tests
{
    /// <summary>
    /// Sales on one day for the transaction tests: at kiosks, through TransacaoRepository; in the app,
    /// written directly (no repository writes app rows).
    /// </summary>
    public static class Vendas
    {
        /// <summary>
        /// Kiosk sales at 10:00 and top-ups at 11:00 both fall inside the Dia to Dia+1 report
        /// window.
        /// </summary>
        public static readonly DateTime Dia = new DateTime(2021, 5, 10);

        public static TransacoesCT Quiosque(decimal valDin = 0, decimal valDeb = 0, decimal valCred = 0, decimal valPix = 0, decimal? caixa_Id = null)
        {
            // Each sale gets its own new device and agent, and so its own agent type, which lets
            // the filter tests single sales out. NumeroCt is eight random hex digits.
            TransacoesCT transacao = new TransacoesCT { Dispositivo_Id = Cenario.Dispositivo().Dispositivo_Id, Agente_Id = Cenario.Agente().Agente_Id, Caixa_Id = caixa_Id, Data = Dia.AddHours(10), ValDin = valDin, ValDeb = valDeb, ValCred = valCred, ValPix = valPix, Tipo = 1, Situacao = 1, NumeroCt = Guid.NewGuid().ToString("N").Substring(0, 8), ValCt = 1 };
            new TransacaoRepository().Incluir(transacao);
            return transacao;
        }

        /// <summary>
        /// A top-up with its card line, user, client (id 3 or more: no device type) and saved card
        /// 4111110000001234 of brand VISA; TRANSACAO is the id in six digits.
        /// </summary>
        public static decimal App(int boleto, decimal total, int situacao = 1)
        {
            // The user, brand, payment form and card line all take the top-up's own id as their
            // key, so one id ties the rows together.
            decimal id = Banco.ProximoId("RECAPP_RECARGA", "RECARGA_ID"), cliente = Banco.ProximoId("RECAPP_CLIENTE", "CLIENTE_ID") + 2;
            Banco.Executar("INSERT INTO RECAPP_CLIENTE (CLIENTE_ID, NOME) VALUES (:cliente, 'Cliente')", new { cliente });
            Banco.Executar("INSERT INTO RECAPP_USUARIO (USUARIO_ID, NOME) VALUES (:id, 'Usuario')", new { id });
            Banco.Executar("INSERT INTO RECAPP_BANDEIRA (BANDEIRA_ID, BANDEIRA) VALUES (:id, 'VISA')", new { id });
            Banco.Executar("INSERT INTO RECAPP_FORMA_PAGAMENTO (FORMA_PAGAMENTO_ID, BANDEIRA_ID, NOME, NUMERO) VALUES (:id, :id, 'Maria', '4111110000001234')", new { id });
            Banco.Executar("INSERT INTO RECAPP_RECARGA (RECARGA_ID, DATA_HORA, CLIENTE_ID, USUARIO_ID, FORMA_PAGAMENTO_ID, BOLETO, TOTAL, SITUACAO, AUTORIZACAO, TRANSACAO, TRANSACAO_UUID) VALUES (:id, :data, :cliente, :id, :id, :boleto, :total, :situacao, 'AUT1', :transacao, 'uuid-1')",
                new { id, data = Dia.AddHours(11), cliente, boleto, total, situacao, transacao = id.ToString("000000") });
            Banco.Executar("INSERT INTO RECAPP_RECARGA_CT (RECARGA_CT_ID, RECARGA_ID, CARTAO_TRANSPORTE, VALOR) VALUES (:id, :id, 'CT', :total)", new { id, total });
            return id;
        }

        /// <summary>
        /// Channel, id, reconciled flag and fee of the sale found by the acquirer's id.
        /// </summary>
        public static object[] Conciliada(string idAdiq)
        {
            // Canal is cast to int, which is 1 for kiosk sales and 2 for app top-ups in these
            // tests.
            TransacoesCT transacao = new TransacaoRepository().ObterByIdTransacaoAdiq(idAdiq);
            return new object[] { (int)transacao.Canal, transacao.Transacao_Id, transacao.Conciliado_Adiq, transacao.ValorTaxa_Adiq };
        }

        public static List<TransacoesCT> Relatorio(int? canal = null, string agenteTipo = null, string agente = null, string dispositivo = null, string caixa = null, string meioPagamento = null, int? situacao = null, int? reembolso = null)
        {
            return new TransacaoRepository().Obter(Dia, Dia.AddDays(1), canal, agenteTipo, agente, dispositivo, caixa, meioPagamento, situacao, reembolso).ToList();
        }

        public static TransacoesCT Linha(this List<TransacoesCT> lista, int canal, decimal id)
        {
            // Matches on channel as well as id, since kiosk and app rows take their ids from
            // different tables. It returns null when the row is absent and throws if a row
            // repeats.
            return lista.SingleOrDefault(t => (int)t.Canal == canal && t.Transacao_Id == id);
        }

        public static bool Tem(this List<TransacoesCT> lista, int canal, decimal id)
        {
            return lista.Linha(canal, id) != null;
        }
    }

    public class TransacaoRepositoryTests
    {
        [Fact]
        public void RelatorioJuntaQuiosqueEAppEFiltraPorCanalComDescricoes()
        {
            // With cash 0.5 and credit 5, ValTransacao is their sum, 5.5, and MeioPagamentoDesc
            // reads "Dinheiro" although credit is larger.
            TransacoesCT quiosque = Vendas.Quiosque(valDin: 0.5m, valCred: 5);
            decimal app = Vendas.App(1, 30);

            List<TransacoesCT> todos = Vendas.Relatorio();
            TransacoesCT q = todos.Linha(1, quiosque.Transacao_Id);
            Assert.Equal(new[] { "Terminal", "Terminal de Autoatendimento", "Dinheiro", "Recarga", "Concluída" }, new[] { q.CanalDesc, q.TipoDispDesc, q.MeioPagamentoDesc, q.TipoDesc, q.SituacaoDesc });
            // Transacao_Ct_Id is the id followed by NumeroCt, e.g. 42 and "ab12cd34" give
            // "42ab12cd34".
            Assert.Equal(new object[] { 5.5m, quiosque.Transacao_Id + quiosque.NumeroCt }, new object[] { q.ValTransacao, q.Transacao_Ct_Id });
            TransacoesCT a = todos.Linha(2, app);
            // For the app row, TipoDispDesc is the Dispositivo_Id as text and BOLETO 1 shows as
            // "Boleto". ValBoleto carries the total of 30.
            Assert.Equal(new object[] { "Aplicativo", a.Dispositivo_Id.ToString(), "Boleto", "Recarga", "Concluída", 30m }, new object[] { a.CanalDesc, a.TipoDispDesc, a.MeioPagamentoDesc, a.TipoDesc, a.SituacaoDesc, a.ValBoleto });

            List<TransacoesCT> quiosques = Vendas.Relatorio(canal: 1), apps = Vendas.Relatorio(canal: 2);
            Assert.True(quiosques.Tem(1, quiosque.Transacao_Id) && apps.Tem(2, app) && quiosques.All(t => (int)t.Canal == 1) && apps.All(t => (int)t.Canal == 2));
        }

        [Fact]
        public void RelatorioFiltraPorListasDeTiposAgentesDispositivosECaixas()
        {
            // Three consecutive caixa ids are inserted directly, one per sale.
            decimal caixa = Banco.ProximoId("RECPOS_CAIXA", "CAIXA_ID");
            for (int i = 0; i < 3; i++)
            {
                Banco.Executar("INSERT INTO RECPOS_CAIXA (CAIXA_ID) VALUES (:id)", new { id = caixa + i });
            }
            TransacoesCT[] v = { Vendas.Quiosque(caixa_Id: caixa), Vendas.Quiosque(caixa_Id: caixa + 1), Vendas.Quiosque(caixa_Id: caixa + 2) };
            decimal app = Vendas.App(0, 4);
            // The report is read once to learn each sale's AgenteTipo_Id, which Quiosque does not
            // return.
            List<TransacoesCT> r = Vendas.Relatorio(canal: 1);
            // Joins one field of the first two sales into an "x,y" list.
            Func<Func<TransacoesCT, decimal?>, string> dois = campo => campo(v[0]) + "," + campo(v[1]);

            foreach (List<TransacoesCT> filtrado in new[]
            {
                Vendas.Relatorio(agenteTipo: dois(t => r.Linha(1, t.Transacao_Id).AgenteTipo_Id)),
                Vendas.Relatorio(agente: dois(t => t.Agente_Id)),
                Vendas.Relatorio(dispositivo: dois(t => t.Dispositivo_Id)),
                Vendas.Relatorio(caixa: dois(t => t.Caixa_Id))
            })
            {
                // Each list keeps v[0] and v[1] and drops v[2]. The app top-up stays in every
                // result, so these filters leave channel 2 untouched.
                Assert.True(filtrado.Tem(1, v[0].Transacao_Id) && filtrado.Tem(1, v[1].Transacao_Id) && !filtrado.Tem(1, v[2].Transacao_Id) && filtrado.Tem(2, app));
            }
        }

        [Fact]
        public void RelatorioFiltraPorMeiosDePagamentoNosDoisCanais()
        {
            decimal[] q = { Vendas.Quiosque(valDin: 1).Transacao_Id, Vendas.Quiosque(valDeb: 1).Transacao_Id, Vendas.Quiosque(valCred: 1).Transacao_Id, Vendas.Quiosque(valPix: 1).Transacao_Id };
            // BOLETO 0, 5 and 1 make card, pix and boleto top-ups, in the order the comment below
            // names them.
            decimal[] a = { Vendas.App(0, 1), Vendas.App(5, 1), Vendas.App(1, 1) };
            // Returns seven digits, the four kiosk sales followed by the three top-ups, with 1
            // where the filtered report holds that sale.
            Func<string, string> achados = meios =>
            {
                List<TransacoesCT> r = Vendas.Relatorio(meioPagamento: meios);
                return string.Concat(q.Select(id => r.Tem(1, id) ? "1" : "0").Concat(a.Select(id => r.Tem(2, id) ? "1" : "0")));
            };

            // Kiosk: cash, debit, credit, pix; app: credit, pix, boleto.
            Assert.Equal("1010100", achados("1,3"));
            // Codes 2 and 4 pick kiosk debit and pix and app pix. With "1,3" taking app credit and
            // "5" app boleto, the codes apply across both channels.
            Assert.Equal("0101010", achados("2,4"));
            Assert.Equal("0000001", achados("5"));
            List<TransacoesCT> todos = Vendas.Relatorio(canal: 1);
            // Kiosk sales paid one way show that way's name.
            Assert.Equal(new[] { "Débito", "Crédito", "Pix" }, q.Skip(1).Select(id => todos.Single(t => t.Transacao_Id == id).MeioPagamentoDesc));
        }

        [Fact]
        public void RelatorioFiltraPorSituacaoNosDoisCanais()
        {
            // The kiosk sale is cancelled through the repository, while the top-up is written in
            // situação 2 directly.
            decimal concluida = Vendas.Quiosque().Transacao_Id, cancelada = Vendas.Quiosque().Transacao_Id, appErro = Vendas.App(0, 3, situacao: 2);
            new TransacaoRepository().Cancelar(cancelada, "teste");

            List<TransacoesCT> erro = Vendas.Relatorio(situacao: 2), concluidas = Vendas.Relatorio(situacao: 1);
            Assert.True(erro.Tem(1, cancelada) && erro.Tem(2, appErro) && !erro.Tem(1, concluida));
            Assert.True(concluidas.Tem(1, concluida) && !concluidas.Tem(1, cancelada) && !concluidas.Tem(2, appErro));
            // An app top-up in situação 2 also reads "Erro".
            Assert.Equal("Erro", erro.Linha(2, appErro).SituacaoDesc);
        }

        [Fact]
        public void RegistraTransacaoDeQuiosqueComCartaoELeDeVolta()
        {
            TransacoesCT gravada = Vendas.Quiosque(valDin: 0.5m, valDeb: 20);
            TransacoesCT lida = new TransacaoRepository().Obter(gravada.Transacao_Id);

            // ValTransacao 20.5 is cash plus debit, ValCt 1 comes from Quiosque, and Reembolsado
            // starts at 0. Cash makes the description "Dinheiro" here too.
            Assert.Equal(new object[] { gravada.Dispositivo_Id, gravada.Agente_Id, gravada.Data, 20.5m, gravada.NumeroCt, 1m, "Dinheiro", "Terminal de Autoatendimento", 0 },
                new object[] { lida.Dispositivo_Id, lida.Agente_Id, lida.Data, lida.ValTransacao, lida.NumeroCt, lida.ValCt, lida.MeioPagamentoDesc, lida.TipoDispDesc, lida.Reembolsado });
        }

        [Fact]
        public void TransacaoSemLinhaDeCartaoNaoFicaGravada()
        {
            TransacoesCT transacao = new TransacoesCT { Dispositivo_Id = 1, Data = Vendas.Dia, NumeroCt = null };

            // The error names CT_NUMERO, and no ATMTRANSACAO row exists under the id the object
            // holds after the failure.
            Assert.Contains("CT_NUMERO", Assert.ThrowsAny<Exception>(() => new TransacaoRepository().Incluir(transacao)).Message);
            Assert.Equal(0, Banco.Valor<int>("SELECT COUNT(*) FROM ATMTRANSACAO WHERE ATMTRANSACAO_ID = :id", new { id = transacao.Transacao_Id }));
        }

        [Fact]
        public void EncontraTransacaoPeloIdDaAdquirenteNosDoisCanais()
        {
            TransacaoRepository repositorio = new TransacaoRepository();
            decimal quiosque = Vendas.Quiosque(valCred: 7).Transacao_Id, app = Vendas.App(5, 8);
            string idQuiosque = Guid.NewGuid().ToString(), idApp = Guid.NewGuid().ToString();
            // One sale per channel is reconciled through its own repository; both are then found
            // by the acquirer id alone.
            new TransacaoTefRepository().Conciliar(quiosque, idQuiosque, 0.2m);
            new TransacaoAppPixRepository().Conciliar(app, idApp, 0.3m);

            Assert.Equal(new object[] { 1, quiosque, 1, 0.2m, 2, app, 1, 0.3m }, Vendas.Conciliada(idQuiosque).Concat(Vendas.Conciliada(idApp)));
            // ByIdTransacaoAdiq only reports presence, and an unknown id gives false here and null
            // below.
            Assert.True(repositorio.ByIdTransacaoAdiq(idQuiosque) && repositorio.ByIdTransacaoAdiq(idApp) && !repositorio.ByIdTransacaoAdiq("nenhum"));
            Assert.Null(repositorio.ObterByIdTransacaoAdiq("nenhum"));

            string idBoleto = Guid.NewGuid().ToString();
            // A boleto top-up reconciled through the pix repository still reads "Boleto", so the
            // description follows BOLETO, not the repository used.
            new TransacaoAppPixRepository().Conciliar(Vendas.App(1, 9), idBoleto, 0.4m);
            Assert.Equal("Boleto", repositorio.ObterByIdTransacaoAdiq(idBoleto).MeioPagamentoDesc);
        }
    }
}
