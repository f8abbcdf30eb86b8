/*
 * Checks DashboardRepository.DadosDispositivos: it lists active devices with their bobbin settings
 * and counters and the time of their latest transaction, or null when they have none. Inactive
 * devices are left out even when they have transactions. Devices come from Cenario, counters are
 * set directly on ATM, and transactions go through TransacaoRepository.
 */
using ObroLor.Backoffice.Business.Dtos;
using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Data.Repository;
using System;
using System.Linq;
using Xunit;

namespace ObroLor.Backoffice.Tests
{
    public class DashboardRepositoryTests
    {
        [Fact]
        public void ListaSoDispositivosAtivosComBobinaEHoraDaUltimaTransacaoQuandoHa()
        {
            Dispositivos ativo = Cenario.Dispositivo();
            Dispositivos semTransacao = Cenario.Dispositivo();
            Dispositivos inativo = Cenario.Dispositivo(situacao: 0);
            // ATM_ID is the device id; Cenario.Dispositivo does not set these counters.
            Banco.Executar("UPDATE ATM SET CONT_BOBINA = 120, ALERTA_BOBINA_1 = 1 WHERE ATM_ID = :Dispositivo_Id", new { ativo.Dispositivo_Id });
            DateTime ultima = new DateTime(2024, 5, 2, 14, 30, 15);
            Transacao(ativo.Dispositivo_Id, ultima);
            // This transaction is inserted after the later one, so the expected time is the
            // maximum date, not the last insert.
            Transacao(ativo.Dispositivo_Id, ultima.AddDays(-1));
            Transacao(inativo.Dispositivo_Id, ultima);

            DashboardDispositivoDto[] lidos = new DashboardRepository().DadosDispositivos().ToArray();

            Assert.Equivalent(new { ativo.Descricao, ativo.TipoDisp, ativo.Serial, PercentualAlertaBobina = 20, TamanhoBobina = 300, ContagemBobina = 120,
                AlertaBobinaAcabando = 1, AlertaBobinaAcabou = 0, DataHoraUltimaTransacao = ultima }, lidos.Single(d => d.DispositivoId == ativo.Dispositivo_Id));
            Assert.Null(lidos.Single(d => d.DispositivoId == semTransacao.Dispositivo_Id).DataHoraUltimaTransacao);
            Assert.DoesNotContain(lidos, d => d.DispositivoId == inativo.Dispositivo_Id);
        }

        /// <summary>
        /// NumeroCt is filled because a transaction without it is refused, as
        /// TransacaoSemLinhaDeCartaoNaoFicaGravada shows.
        /// </summary>
        private static void Transacao(decimal atmId, DateTime data)
        {
            new TransacaoRepository().Incluir(new TransacoesCT { Dispositivo_Id = atmId, Data = data, NumeroCt = "CT" });
        }
    }
}
