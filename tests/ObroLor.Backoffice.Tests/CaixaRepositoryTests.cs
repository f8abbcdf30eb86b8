/*
 * Checks the cash-register listing and the open-register lookup. The registers are written
 * straight into RECPOS_CAIXA and RECPOS_CAIXA_FCHT, since no repository writes them. Obter takes a
 * period, comma-separated agent and user ids and a situation, and lists registers with the newest
 * opening first. ObterCaixaAberto finds the register still open. The helpers take their ids from
 * Banco.ProximoId, which relies on the tests running one at a time.
 */
using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Business.Enums;
using ObroLor.Backoffice.Data.Repository;
using System;
using System.Linq;
using Xunit;

namespace ObroLor.Backoffice.Tests
{
    public class CaixaRepositoryTests
    {
        [Fact]
        public void ListaCaixasDoPeriodoComSituacaoEObtemOCaixaAberto()
        {
            var repositorio = new CaixaRepository();
            Agentes agente = Cenario.Agente();
            AgenteUsuarios usuario = Cenario.Usuario(agente.Agente_Id);
            Dispositivos pos = Cenario.Dispositivo();
            DateTime dia = new DateTime(2023, 3, 10, 8, 0, 0);
            decimal fechado = Caixa(agente, usuario, pos, dia, dia.AddHours(9));
            decimal fechamento = Fechamento(fechado);
            decimal aberto = Caixa(agente, usuario, pos, dia.AddDays(1));

            Caixas[] lidos = repositorio.Obter(dia, dia.AddDays(2), agente.Agente_Id.ToString(), null, null).ToArray();

            // The open register, opened a day later, comes before the closed one.
            Assert.Equal(new[] { aberto, fechado }, lidos.Select(c => c.Caixa_Id));
            // Only the listed members are compared. The closed register must carry the names of
            // its agent, user and device and the fixed totals that Fechamento writes.
            Assert.Equivalent(new { AgenteTipo = "Tipo de Agente", Agente = "Agente", Usuario = "Operador", Dispositivo = "Quiosque", DataAbertura = dia, DataFch = dia.AddHours(9), FchAut = 0, Situacao = CaixaSituacao.Fechado,
                SituacaoDesc = "Fechado", Caixa_Fcht_Id = fechamento, ValDin = 10m, ValDeb = 20m, ValCred = 30m, ValTotal = 60m, ValComissao = 1.5m, Identificador = 77m }, lidos[1]);
            Assert.Equal((CaixaSituacao.Aberto, "Aberto", null), (lidos[0].Situacao, lidos[0].SituacaoDesc, lidos[0].Caixa_Fcht_Id));

            Caixas lido = repositorio.ObterCaixaAberto(agente.Agente_Id, usuario.Usuario_Id, pos.Dispositivo_Id);
            Assert.Equal((aberto, pos.Dispositivo_Id), (lido.Caixa_Id, lido.Dispositivo_Id));
        }

        [Fact]
        public void FiltraPorPeriodoListasDeAgentesEUsuariosESituacao()
        {
            Dispositivos pos = Cenario.Dispositivo();
            DateTime dia = new DateTime(2023, 4, 10);
            Agentes[] a = { Cenario.Agente(), Cenario.Agente(), Cenario.Agente() };
            AgenteUsuarios[] u = a.Select(x => Cenario.Usuario(x.Agente_Id)).ToArray();
            // Register i opens at hour i of the day, and only c[1] gets a closing time, five hours
            // in. So situation 1 gives c[1] and situation 0 gives c[0] and c[2], even though c[1]
            // has no RECPOS_CAIXA_FCHT row.
            decimal[] c = Enumerable.Range(0, 3).Select(i => Caixa(a[i], u[i], pos, dia.AddHours(i), i == 1 ? dia.AddHours(5) : null)).ToArray();
            // This register opens one second before the period under agent a[1], so the agent
            // filter must still leave it out.
            decimal antes = Caixa(a[1], u[1], pos, dia.AddSeconds(-1));
            // Keeps only this test's registers, since the shared database holds others in the same
            // period.
            Func<string, string, int?, decimal[]> ids = (ag, us, st) => new CaixaRepository()
                .Obter(dia, dia.AddDays(1), ag, us, st).Select(x => x.Caixa_Id).Where(x => c.Contains(x) || x == antes).ToArray();

            Assert.Equal(new[] { c[2], c[1] }, ids(a[1].Agente_Id + "," + a[2].Agente_Id, null, null));
            Assert.Equal(new[] { c[1], c[0] }, ids(null, u[0].Usuario_Id + "," + u[1].Usuario_Id, null));
            Assert.Equal(new[] { c[2], c[0] }, ids(null, null, 0));
            Assert.Equal(new[] { c[1] }, ids(null, null, 1));
            // Empty lists must filter the same way as null.
            Assert.Equal(ids(null, null, null), ids("", "", null));
        }

        public static decimal Caixa(Agentes agente, AgenteUsuarios usuario, Dispositivos pos, DateTime abertura, DateTime? fechamento = null)
        {
            decimal id = Banco.ProximoId("RECPOS_CAIXA", "CAIXA_ID");
            Banco.Executar("INSERT INTO RECPOS_CAIXA (CAIXA_ID, AGENTE_ID, USUARIO_ID, POS_ID, DATAABERTURA, DATAFCH, FCHAUT) VALUES (:id, :a, :u, :p, :abertura, :fechamento, 0)",
                new { id, a = agente.Agente_Id, u = usuario.Usuario_Id, p = pos.Dispositivo_Id, abertura, fechamento });
            return id;
        }

        public static decimal Fechamento(decimal caixaId)
        {
            decimal id = Banco.ProximoId("RECPOS_CAIXA_FCHT", "CAIXA_FCHT_ID");
            Banco.Executar("INSERT INTO RECPOS_CAIXA_FCHT (CAIXA_FCHT_ID, CAIXA_ID, VALDIN, VALDEB, VALCRED, VALTOTAL, VALCOMISSAO, IDENTIFICADOR) VALUES (:id, :caixaId, 10, 20, 30, 60, 1.5, 77)",
                new { id, caixaId });
            return id;
        }
    }
}
