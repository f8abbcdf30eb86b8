/*
 * Exercises UsuarioRepository against the database: user lookups, updates with the audit values
 * they set, and access rights per company and module. The helpers write rows directly with
 * Banco.Executar, each taking a fresh id from Banco.ProximoId, so tests don't share rows. A user
 * gets rights only through the PERFIL, PERFILEMPRESA, USUARIOPERFIL and PERFILITEMACESSO chain
 * that Perfil builds. Item ties each access item to a module, and ObterDireitos is queried by that
 * module's SIGLA.
 */
using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Data.Repository;
using System;
using Xunit;

namespace ObroLor.Backoffice.Tests
{
    public class UsuarioRepositoryTests
    {
        private readonly UsuarioRepository repositorio = new UsuarioRepository();

        private static Usuarios NovoUsuario()
        {
            // The login carries the new id so it stays unique across tests, and the returned
            // object mirrors the inserted columns for the equivalence checks.
            decimal id = Banco.ProximoId("USUARIO", "IDUSUARIO");
            Banco.Executar("INSERT INTO USUARIO (IDUSUARIO, LOGIN, NOMECOMPLETO, SENHA, SITUACAO, ALTSENHAPRXLOGIN, TIPOACESSO, CPF, EMAIL) VALUES (:id, :login, 'Ana Lima', 's3nha', 1, 0, 2, '123.456.789-09', 'ana@exemplo.com')",
                new { id, login = "ana" + id });
            return new Usuarios { IdUsuario = (int)id, Login = "ana" + id, NomeCompleto = "Ana Lima", Senha = "s3nha", Situacao = 1, TipoAcesso = 2, CPF = "123.456.789-09", Email = "ana@exemplo.com" };
        }

        private static decimal Modulo()
        {
            decimal idModulo = Banco.ProximoId("MODULO", "IDMODULO");
            Banco.Executar("INSERT INTO MODULO (IDMODULO, SIGLA) VALUES (:idModulo, :sigla)", new { idModulo, sigla = "M" + idModulo });
            return idModulo;
        }

        private static decimal Item(decimal idModulo)
        {
            decimal idItem = Banco.ProximoId("ITEMACESSO", "IDITEMACESSO");
            Banco.Executar("INSERT INTO ITEMACESSO (IDITEMACESSO, IDMODULO, DESCRICAO, SEQUENCIA, SITUACAO, IDPERMISSAOPAI, URL, EXIBEMENU, TIPOOBJ, NOMEOBJ) VALUES (:idItem, :idModulo, 'Usuários', 2, 1, 5, '/usuarios', 1, 'MENU', 'mnuUsuarios')",
                new { idItem, idModulo });
            return idItem;
        }

        /// <summary>
        /// A profile of the user in the company, giving the item.
        /// </summary>
        private static void Perfil(int idEmpresa, int idUsuario, decimal idItem, int vis, int inc, int alt, int exc)
        {
            // Each call creates a new profile, so calling it twice for the same user and item
            // gives two profiles whose flags ObterDireitos has to combine.
            decimal idPerfil = Banco.ProximoId("PERFIL", "IDPERFIL");
            Banco.Executar("INSERT INTO PERFIL (IDPERFIL) VALUES (:idPerfil)", new { idPerfil });
            Banco.Executar("INSERT INTO PERFILEMPRESA (IDPERFIL, IDEMPRESA) VALUES (:idPerfil, :idEmpresa)", new { idPerfil, idEmpresa });
            Banco.Executar("INSERT INTO USUARIOPERFIL (IDUSUARIO, IDPERFIL) VALUES (:idUsuario, :idPerfil)", new { idUsuario, idPerfil });
            Banco.Executar("INSERT INTO PERFILITEMACESSO (IDPERFIL, IDITEMACESSO, PERMITEVIS, PERMITEINC, PERMITEALT, PERMITEEXC) VALUES (:idPerfil, :idItem, :vis, :inc, :alt, :exc)",
                new { idPerfil, idItem, vis, inc, alt, exc });
        }

        [Fact]
        public void ObtemUsuarioPorIdPorLoginEPorLoginESenha()
        {
            Usuarios usuario = NovoUsuario();

            // Lookup by id, by login, and by login with password must each yield the same user.
            foreach (Usuarios lido in new[] { repositorio.Obter(usuario.IdUsuario), repositorio.Obter(usuario.Login), repositorio.Obter(usuario.Login, "s3nha") })
            {
                Assert.Equivalent(usuario, lido, true);
            }
        }

        [Fact]
        public void ObterComSenhaErradaDevolveNulo()
        {
            // Only the case of one letter differs from the stored password, so the password match
            // is case-sensitive.
            Assert.Null(repositorio.Obter(NovoUsuario().Login, "S3nha"));
        }

        [Fact]
        public void AlteraUsuario()
        {
            Usuarios usuario = NovoUsuario();
            Usuarios novo = new Usuarios { IdUsuario = usuario.IdUsuario, Login = usuario.Login + "b", NomeCompleto = "Ana Souza", Senha = "n0va", Situacao = 0, AltSenhaPrxLogin = 1, TipoAcesso = 3, CPF = "987.654.321-00", Email = "ana@souza.com" };

            // The first four arguments are audit values; the failing-update test shows them
            // reaching the session as audit values 1, 2, 4 and 5.
            repositorio.Alterar(7, 9, "estacao", "/usuarios", novo);

            Assert.Equivalent(novo, repositorio.Obter(usuario.IdUsuario), true);
        }

        [Fact]
        public void AlterarQueFalhaDeixaUsuarioComoEstavaEATriggerLeAAuditoria()
        {
            // A trigger that fails the write and tells the session's audit values; its DDL goes as a text,
            // where MySqlConnector takes no @AUDITORIA_n for a parameter.
            Banco.Executar(@"EXECUTE IMMEDIATE 'CREATE OR REPLACE TRIGGER TRG_USUARIO_FALHA BEFORE UPDATE ON USUARIO FOR EACH ROW
                DECLARE m VARCHAR2(300);
                BEGIN
                    IF NEW.NOMECOMPLETO = ''Falha'' THEN
                        m := @AUDITORIA_1 || '','' || @AUDITORIA_2 || '','' || @AUDITORIA_3 || '','' || @AUDITORIA_4 || '','' || @AUDITORIA_5 || '','' || @AUDITORIA_6;
                        SIGNAL SQLSTATE ''45000'' SET MESSAGE_TEXT = m;
                    END IF;
                END;'");
            // The trigger stays in place after this test, but it raises only on an update that
            // sets NOMECOMPLETO to Falha, so this insert and other tests' updates pass through.
            Usuarios usuario = NovoUsuario();

            Exception erro = Assert.Throws<Exception>(() => repositorio.Alterar(7, 9, "estacao", "/usuarios", new Usuarios { IdUsuario = usuario.IdUsuario, Login = "outro", NomeCompleto = "Falha" }));

            // Audit values 3 and 6, CA and s, are not passed in, so Alterar sets them itself
            // before the update runs.
            Assert.Equal("7,9,CA,estacao,/usuarios,s", erro.Message);
            // The rejected update leaves no trace: the login and name stay as inserted.
            Assert.Equivalent(usuario, repositorio.Obter(usuario.IdUsuario), true);
        }

        [Fact]
        public void ObtemDireitosDoUsuarioNoModulo()
        {
            Usuarios usuario = NovoUsuario();
            decimal idModulo = Modulo();
            decimal idItem = Item(idModulo);
            Perfil(1, usuario.IdUsuario, idItem, 1, 0, 1, 0);

            // One profile with view and change rights on one item in module M plus id yields
            // exactly one item.
            ItemAcesso item = Assert.Single(repositorio.ObterDireitos(1, usuario.IdUsuario, "M" + idModulo));

            Assert.Equivalent(new ItemAcesso { IdItemAcesso = idItem, Descricao = "Usuários", Sequencia = 2, Situacao = 1, IdPermissaoPai = 5, Url = "/usuarios", ExibeMenu = 1, TipoObj = "MENU", NomeObj = "mnuUsuarios", PermiteVis = 1, PermiteAlt = 1 }, item, true);
        }

        [Fact]
        public void DireitosSaoOMaiorDosPerfisDoUsuarioNaEmpresaENoModulo()
        {
            Usuarios usuario = NovoUsuario();
            decimal idModulo = Modulo();
            decimal idItem = Item(idModulo);
            // These two profiles belong to the same user on the same item; the next three are
            // decoys with every flag set, for another user, for company 2 and for an item in
            // another module.
            Perfil(1, usuario.IdUsuario, idItem, 1, 0, 1, 0);
            Perfil(1, usuario.IdUsuario, idItem, 0, 1, 0, 0);
            Perfil(1, usuario.IdUsuario + 1, Item(idModulo), 1, 1, 1, 1);
            Perfil(2, usuario.IdUsuario, Item(idModulo), 1, 1, 1, 1);
            Perfil(1, usuario.IdUsuario, Item(Modulo()), 1, 1, 1, 1);

            ItemAcesso item = Assert.Single(repositorio.ObterDireitos(1, usuario.IdUsuario, "M" + idModulo));

            // Each flag is the highest over the user's two profiles: vis max(1,0)=1, inc
            // max(0,1)=1, alt 1, exc 0. A decoy leaking in would set exc to 1 or add items.
            Assert.Equal(new[] { idItem, 1, 1, 1, 0 }, new[] { item.IdItemAcesso, item.PermiteVis, item.PermiteInc, item.PermiteAlt, item.PermiteExc });
        }
    }
}
