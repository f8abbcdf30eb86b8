/*
 * Reads, changes and deletes an agent that the scenario helper writes. The reads are expected to
 * carry the names of the agent's type and person and the person's document.
 */
using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Data.Repository;
using Xunit;

namespace ObroLor.Backoffice.Tests
{
    public class AgenteRepositoryTests
    {
        [Fact]
        public void RegistraAlteraListaComPessoaETipoEExcluiAgente()
        {
            AgenteRepository repositorio = new AgenteRepository();
            Agentes agente = Cenario.Agente("Banca Central");
            agente.AgenteTipo = "Tipo de Banca Central";
            agente.Pessoa = "Banca Central";
            agente.NomeFantasia = "Banca Central Fantasia";
            agente.CPFCNPJ = "12.345.678/0001-90";
            Assert.Equivalent(agente, repositorio.Obter((int)agente.Agente_Id), true);

            // Moving the agent to another person changes what the listing brings in with it:
            // Pessoa and CPFCNPJ become the new person's, and NomeFantasia becomes null, as set on
            // the expected entity below.
            agente.IdPessoa = Cenario.Pessoa(1, "123.456.789-09", "Ana Souza");
            agente.Email = "ana@exemplo.com";
            agente.Celular = "11977776666";
            agente.Observacao = "Mudou de dono";
            agente.Situacao = 0;
            repositorio.Alterar(agente);
            agente.Pessoa = "Ana Souza";
            agente.NomeFantasia = null;
            agente.CPFCNPJ = "123.456.789-09";
            Assert.Equivalent(agente, Assert.Single(repositorio.Obter(), a => a.Agente_Id == agente.Agente_Id), true);

            repositorio.Excluir(agente);
            Assert.Null(repositorio.Obter((int)agente.Agente_Id));
        }
    }
}
