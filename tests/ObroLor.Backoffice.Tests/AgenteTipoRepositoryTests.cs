/*
 * Writes two agent types, then changes, reads, lists and deletes the first, checking each step
 * against the entity held in memory.
 */
using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Data.Repository;
using Xunit;

namespace ObroLor.Backoffice.Tests
{
    public class AgenteTipoRepositoryTests
    {
        [Fact]
        public void RegistraAlteraListaObtemEExcluiTiposDeAgente()
        {
            AgenteTipoRepository repositorio = new AgenteTipoRepository();
            AgenteTipos quiosque = new AgenteTipos { Nome = "Quiosque", Situacao = 1 };
            AgenteTipos loterica = new AgenteTipos { Nome = "Lotérica", Situacao = 1 };

            repositorio.Incluir(quiosque);
            repositorio.Incluir(loterica);
            // Incluir sets AgenteTipo_Id on each entity, and two writes in a row are expected to
            // take consecutive ids, for example 41 then 42.
            Assert.Equal(quiosque.AgenteTipo_Id + 1, loterica.AgenteTipo_Id);

            quiosque.Nome = "Quiosque 24h";
            quiosque.Situacao = 0;
            repositorio.Alterar(quiosque);

            AgenteTipos lido = repositorio.Obter((int)quiosque.AgenteTipo_Id);
            Assert.Equal("Quiosque 24h", lido.Nome);
            Assert.Equal(0, lido.Situacao);
            Assert.Contains(repositorio.Obter(), t => t.AgenteTipo_Id == loterica.AgenteTipo_Id && t.Nome == "Lotérica" && t.Situacao == 1);

            repositorio.Excluir(quiosque);
            // After Excluir, the read by id gives null rather than throwing.
            Assert.Null(repositorio.Obter((int)quiosque.AgenteTipo_Id));
        }
    }
}
