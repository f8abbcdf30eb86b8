/*
 * Runs one agent configuration through Incluir, Obter by agent id, Alterar, the full listing and
 * Excluir. Assert.Equivalent is strict here, so every member read must match the expected entity.
 */
using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Data.Repository;
using Xunit;

namespace ObroLor.Backoffice.Tests
{
    public class AgenteConfigRepositoryTests
    {
        [Fact]
        public void RegistraAlteraListaEExcluiConfiguracaoDoAgente()
        {
            AgenteConfigRepository repositorio = new AgenteConfigRepository();
            Agentes agente = Cenario.Agente("Mercado Bom");
            AgentesConfigs config = new AgentesConfigs
            {
                Agente_Id = agente.Agente_Id, AgenteTipo_Id = agente.AgenteTipo_Id, AgenteTipo = "Tipo de Mercado Bom",
                IdPessoa = agente.IdPessoa, Pessoa = "Mercado Bom", PercComissao = 2.5m, BolValMin = 50, BolValMax = 5000,
                BolAlerta = 1000, BolBloq = 3000, BolVenctoDia = 10, BolValorTx = 3.9m, CreditoValLimite = 800
            };
            repositorio.Incluir(config);
            // NomeFantasia and CPFCNPJ are still unset, so under the strict comparison the read by
            // id must leave them null.
            Assert.Equivalent(config, repositorio.Obter((int)config.Agente_Id), true);

            config.PercComissao = 3.75m;
            config.BolValMin = 20;
            config.BolValMax = 9000;
            config.BolAlerta = 1500;
            config.BolBloq = 4000;
            config.BolVenctoDia = 15;
            config.BolValorTx = 2.5m;
            config.CreditoValLimite = 1200.5m;
            repositorio.Alterar(config);
            // Only the full listing is expected to fill these two from the agent's data, so they
            // are set on the expected entity after Alterar has written it.
            config.NomeFantasia = "Mercado Bom Fantasia";
            config.CPFCNPJ = "12.345.678/0001-90";
            Assert.Equivalent(config, Assert.Single(repositorio.Obter(), c => c.Agente_Id == config.Agente_Id), true);

            repositorio.Excluir(config);
            Assert.Null(repositorio.Obter((int)config.Agente_Id));
        }
    }
}
