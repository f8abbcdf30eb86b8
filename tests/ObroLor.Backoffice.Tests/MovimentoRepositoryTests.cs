/*
 * Checks MovimentoRepository: the numbering done by Incluir, Obter by date range and agent, and
 * ObterSaldoInicial as the balance before a given moment. Each movement gets its own new
 * RECPOS_MOVTIPO row through Movimento, and each test gets its own agent.
 */
using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Data.Repository;
using System;
using System.Linq;
using Xunit;

namespace ObroLor.Backoffice.Tests
{
    public class MovimentoRepositoryTests
    {
        private static readonly DateTime Dia = new DateTime(2024, 2, 10, 9, 30, 0);

        [Fact]
        public void RegistraMovimentoEOLeNoExtratoENoSaldo()
        {
            var repositorio = new MovimentoRepository();
            Agentes agente = Cenario.Agente();
            Movimentos credito = Movimento(agente, 0, "C", 100m);
            // These fields are set to what the read joins back, including the 'Comissão' type
            // description and the agent name 'Agente', so the whole object compares.
            credito.Historico = "H"; credito.Caixa_Fcht_Id = 7; credito.Caixa_Fcht_Tit_Id = 8; credito.Consolidado = 1; credito.Dispositivo_Id = 9;
            credito.MovTipo = "Comissão"; credito.Agente = "Agente"; credito.ValorC = 100m;

            repositorio.Incluir(credito);

            Assert.Equivalent(credito, repositorio.Obter(Dia, Dia, agente.Agente_Id).Single(), true);
            // This is one second after the credit's DataMov, so the 100 counts toward the balance.
            Assert.Equal(100m, repositorio.ObterSaldoInicial(Dia.AddSeconds(1), agente.Agente_Id));
        }

        [Fact]
        public void NumeraPorDuasSequenciasSeparaDebitosECreditosESomaOSaldoAnterior()
        {
            var repositorio = new MovimentoRepository();
            Agentes agente = Cenario.Agente();
            Assert.Equal(0m, repositorio.ObterSaldoInicial(Dia, agente.Agente_Id));

            Movimentos[] m = { Movimento(agente, 0, "C", 300m), Movimento(agente, 1, "D", 120m), Movimento(agente, 2, "C", 50m), Movimento(agente, 3, "D", 10m) };
            Array.ForEach(m, repositorio.Incluir);

            // Each insert advances both Mov_Id and Identificador by one.
            Assert.Equal((m[0].Mov_Id + 1, m[0].Identificador + 1), (m[1].Mov_Id, m[1].Identificador));
            // Both ends of the range are inclusive: m[1] sits exactly at Dia+1 and m[2] exactly at
            // Dia+2. Debits read back as a negative ValorD with ValorC 0.
            Assert.Equal(new[] { (m[1].Mov_Id, -120m, 0m), (m[2].Mov_Id, 0m, 50m) },
                repositorio.Obter(Dia.AddDays(1), Dia.AddDays(2), agente.Agente_Id).Select(x => (x.Mov_Id, x.ValorD, x.ValorC)));
            // 300 − 120 = 180, because m[2], dated exactly Dia+2, is left out: only earlier
            // movements count.
            Assert.Equal(180m, repositorio.ObterSaldoInicial(Dia.AddDays(2), agente.Agente_Id));
        }

        private static Movimentos Movimento(Agentes agente, int dia, string dc, decimal valor)
        {
            DateTime data = Dia.AddDays(dia);
            decimal tipo = Banco.ProximoId("RECPOS_MOVTIPO", "MOVTIPO_ID");
            Banco.Executar("INSERT INTO RECPOS_MOVTIPO (MOVTIPO_ID, DESCRICAO) VALUES (:tipo, 'Comissão')", new { tipo });
            return new Movimentos { MovTipo_Id = tipo, Agente_Id = agente.Agente_Id, DataMov = data, DataLanc = data.AddHours(1), DC = dc, Valor = valor };
        }
    }
}
