/*
 * Checks the agent-user repository in three tests. One user goes through a change, every lookup
 * and a delete. Twenty users written at once must get distinct ids. Lookups with no match must
 * give null. Agents and users come from the scenario helpers.
 */
using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Data.Repository;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace ObroLor.Backoffice.Tests
{
    public class AgenteUsuarioRepositoryTests
    {
        [Fact]
        public void RegistraAlteraListaObtemPorIdDocumentoCelularEmailEExcluiUsuario()
        {
            AgenteUsuarioRepository repositorio = new AgenteUsuarioRepository();
            Agentes agente = Cenario.Agente("Posto Norte");
            AgenteUsuarios usuario = Cenario.Usuario(agente.Agente_Id, "Bruno");
            usuario.Agente = "Posto Norte";
            Assert.Equivalent(usuario, repositorio.Obter((int)usuario.Usuario_Id), true);

            // The first 14 hex digits of a new Guid serve as the document, the phone and the start
            // of the e-mail, so each lookup below can match only this user.
            string unico = Guid.NewGuid().ToString("N").Substring(0, 14);
            usuario.Nome = "Bruno Lima";
            usuario.CPFCNPJ = unico;
            usuario.Email = unico + "@exemplo.com";
            usuario.Celular = unico;
            usuario.Senha = "n0va";
            usuario.Token = "tk2";
            usuario.Ativo = 0;
            repositorio.Alterar(usuario);
            // Each lookup must return the changed user whole, password, token and Ativo included,
            // under strict comparison.
            Assert.Equivalent(usuario, Assert.Single(repositorio.ObterAll(), u => u.Usuario_Id == usuario.Usuario_Id), true);
            Assert.Equivalent(usuario, Assert.Single(repositorio.ObterByAgente((int)agente.Agente_Id)), true);
            Assert.Equivalent(usuario, repositorio.ObterByCpfCnpj(unico), true);
            Assert.Equivalent(usuario, repositorio.ObterByCelular(unico), true);
            Assert.Equivalent(usuario, repositorio.ObterByEmail(unico + "@exemplo.com"), true);

            repositorio.Excluir(usuario);
            Assert.Null(repositorio.Obter((int)usuario.Usuario_Id));
        }

        [Fact]
        public void UsuariosRegistradosAoMesmoTempoTemIdsDistintos()
        {
            Agentes agente = Cenario.Agente("Posto Sul");
            AgenteUsuarios[] usuarios = new AgenteUsuarios[20];
            // Twenty inserts run in parallel for one agent. The ids they hand back, sorted, must
            // equal the ids in the agent's listing, so a clash or a lost row fails the test.
            Parallel.For(0, usuarios.Length, i => usuarios[i] = Cenario.Usuario(agente.Agente_Id, "Operador " + i));

            Assert.Equal(usuarios.Select(u => u.Usuario_Id).OrderBy(id => id), new AgenteUsuarioRepository().ObterByAgente((int)agente.Agente_Id).Select(u => u.Usuario_Id).OrderBy(id => id));
        }

        [Fact]
        public void ConsultasDeUsuarioSemCorrespondenciaDevolvemNulo()
        {
            AgenteUsuarioRepository repositorio = new AgenteUsuarioRepository();
            // A fresh Guid prefix that no stored user carries.
            string inexistente = Guid.NewGuid().ToString("N").Substring(0, 14);

            Assert.Null(repositorio.ObterByCpfCnpj(inexistente));
            Assert.Null(repositorio.ObterByCelular(inexistente));
            Assert.Null(repositorio.ObterByEmail(inexistente));
        }
    }
}
