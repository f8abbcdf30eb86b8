/*
 * Runs one device through DispositivoRepository from insert to delete. The test reads it by id
 * after Incluir, by serial after Alterar and in the full list, then checks it is gone after
 * Excluir. Preencher fills every field from n and a random suffix, so the second fill changes them
 * all, and each read-back is compared member by member.
 */
using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Data.Repository;
using System;
using Xunit;

namespace ObroLor.Backoffice.Tests
{
    public class DispositivoRepositoryTests
    {
        [Fact]
        public void RegistraAlteraListaObtemPorIdESerialEExcluiDispositivos()
        {
            var repositorio = new DispositivoRepository();
            Dispositivos outro = Cenario.Dispositivo();
            // Borrows the municipality another device created. Municipio matches the name
            // Cenario.Dispositivo inserted for it, so the read-back comparison holds.
            Dispositivos dispositivo = new Dispositivos { IdMunicipio = outro.IdMunicipio, Municipio = "Campinas" };

            Preencher(dispositivo, 1);
            repositorio.Incluir(dispositivo);
            Assert.Equivalent(dispositivo, repositorio.Obter((int)dispositivo.Dispositivo_Id), true);

            Preencher(dispositivo, 2);
            repositorio.Alterar(dispositivo);
            Assert.Equivalent(dispositivo, repositorio.Obter(dispositivo.Serial), true);
            Assert.Contains(repositorio.Obter(), d => d.Dispositivo_Id == dispositivo.Dispositivo_Id);

            repositorio.Excluir(dispositivo);
            Assert.Null(repositorio.Obter((int)dispositivo.Dispositivo_Id));
        }

        private static void Preencher(Dispositivos d, int n)
        {
            // A real user is made per fill, so both UsuarioAutonomo_Id and its name read back.
            AgenteUsuarios usuario = Cenario.Usuario(0, "A" + n);
            // For n = 1 this gives "1" followed by eight hex digits, new on each call.
            string s = n + Guid.NewGuid().ToString("N").Substring(0, 8);
            d.Descricao = "D" + s; d.UF = "U" + n; d.Logradouro = "L" + s; d.Numero = "N" + s; d.Bairro = "B" + s;
            d.Complemento = "C" + s; d.CEP = "0" + n + "000-000"; d.LAT = "-23." + s; d.LNG = "-46." + s; d.Serial = "SN" + s;
            d.SuporteCelular = "119" + n; d.SuporteEmail = "E" + s; d.SenhaTrocaBobina = "P" + s;
            // Constants plus n make every value differ between the two fills, e.g. ValMinSangria
            // is 41.5 and then 42.5.
            d.IdPais = 10 + n; d.IdParceiro_Bil = 20 + n; d.IdUsuario_Bil = 30 + n; d.ValMinSangria = 40.5m + n; d.ValMaxSangria = 50.25m + n;
            d.UsuarioAutonomo_Id = usuario.Usuario_Id; d.UsuarioAutonomo_Nome = usuario.Nome;
            d.RecDin = n; d.RecDeb = n + 1; d.RecCred = n + 2; d.Situacao = n + 3; d.RecDinCel = n + 4;
            // Modulo 10 keeps these to one digit: n = 1 gives 9 and 0, and n = 2 gives 0 and 1.
            d.RecDebCel = n + 5; d.RecCredCel = n + 6; d.TelaSempreLigada = n + 7; d.ImpReciboCliente = (n + 8) % 10; d.RecPix = (n + 9) % 10;
            d.TipoDisp = 60 + n; d.IntegradorTEF = 70 + n; d.Tempo_Sessao = 800 + n; d.TamanhoBobina = 900 + n; d.PercentualAlertaBobina = 100 + n;
        }
    }
}
