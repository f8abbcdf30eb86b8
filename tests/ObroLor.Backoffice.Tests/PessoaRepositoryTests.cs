/*
 * Checks the three PessoaRepository reads: by id, the full listing and by natureza. People come
 * from Cenario.Pessoa, natureza 1 with a CPF row or natureza 2 with a CNPJ row. The tests add
 * mismatched rows to show that NATUREZA decides which document is returned and whether a person
 * appears at all.
 */
using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Business.Enums;
using ObroLor.Backoffice.Data.Repository;
using System;
using System.Linq;
using Xunit;

namespace ObroLor.Backoffice.Tests
{
    public class PessoaRepositoryTests
    {
        [Fact]
        public void ConsultaUnicaTrazCpfOuCnpjConformeANatureza()
        {
            PessoaRepository repositorio = new PessoaRepository();
            decimal fisica = Cenario.Pessoa(1, "111.222.333-44", "Carla Dias");
            // Adds a CNPJ row to a física; the read by id still returns the CPF.
            Banco.Executar("INSERT INTO PESSOAJURIDICA (IDPESSOA, CNPJ) VALUES (:fisica, '99.888.777/0001-66')", new { fisica });
            decimal juridica = Cenario.Pessoa(2, "11.222.333/0001-44", "Dias Ltda", nomeFantasia: "Loja Dias");

            // Natureza maps both to PessoaNatureza and to NaturezaDesc "F" or "J".
            Assert.Equivalent(new Pessoas { IdPessoa = fisica, NomeRSocial = "Carla Dias", Natureza = PessoaNatureza.Fisica, NaturezaDesc = "F", CPFCNPJ = "111.222.333-44" },
                repositorio.Obter((int)fisica), true);
            Assert.Equivalent(new Pessoas { IdPessoa = juridica, NomeRSocial = "Dias Ltda", Natureza = PessoaNatureza.Juridica, NaturezaDesc = "J", CPFCNPJ = "11.222.333/0001-44", NomeFantasia = "Loja Dias" },
                repositorio.Obter((int)juridica), true);
        }

        [Fact]
        public void ListagemTrazSoRegistradosDesde01062020ComODocumentoDaSuaNatureza()
        {
            // A person registered exactly at 01/06/2020 00:00 is listed, while antes, at 23:59 the
            // evening before, is not, so the cutoff is inclusive.
            decimal noDia = Cenario.Pessoa(1, "222.333.444-55", "Davi Reis", new DateTime(2020, 6, 1));
            decimal empresa = Cenario.Pessoa(2, "22.333.444/0001-55", "Reis SA", nomeFantasia: "Reis");
            decimal antes = Cenario.Pessoa(1, "333.444.555-66", "Eva Reis", new DateTime(2020, 5, 31, 23, 59, 0));
            // A física with no CPF row is left out of the listing, and so is a jurídica with no
            // CNPJ row.
            decimal semCpf = Cenario.Pessoa(1, null, "Fabio Reis");
            decimal cnpjDeFisica = Cenario.Pessoa(2, "33.444.555/0001-66", "Gil Reis");
            // This person is now a física with only a CNPJ row; the listing does not fall back to
            // the CNPJ and drops them.
            Banco.Executar("UPDATE PESSOA SET NATUREZA = 1 WHERE IDPESSOA = :cnpjDeFisica", new { cnpjDeFisica });
            decimal semCnpj = Cenario.Pessoa(2, null, "Hugo Reis");

            Pessoas[] lista = new PessoaRepository().Obter().ToArray();

            Assert.Equivalent(new Pessoas { IdPessoa = noDia, NomeRSocial = "Davi Reis", Natureza = PessoaNatureza.Fisica, NaturezaDesc = "F", CPFCNPJ = "222.333.444-55" },
                Assert.Single(lista, p => p.IdPessoa == noDia), true);
            Assert.Equivalent(new Pessoas { IdPessoa = empresa, NomeRSocial = "Reis SA", Natureza = PessoaNatureza.Juridica, NaturezaDesc = "J", CPFCNPJ = "22.333.444/0001-55", NomeFantasia = "Reis" },
                Assert.Single(lista, p => p.IdPessoa == empresa), true);
            Assert.DoesNotContain(lista, p => p.IdPessoa == antes || p.IdPessoa == semCpf || p.IdPessoa == cnpjDeFisica || p.IdPessoa == semCnpj);
        }

        [Fact]
        public void ListaPorNaturezaFisicasPeloCpfEJuridicasPeloCnpj()
        {
            PessoaRepository repositorio = new PessoaRepository();
            // Dated 2019, before the listing cutoff, yet listed by natureza, so that read has no
            // date filter.
            decimal fisica = Cenario.Pessoa(1, "444.555.666-77", "Ines Melo", new DateTime(2019, 1, 1));
            // The extra CNPJ row must not bring this física into the jurídica list.
            Banco.Executar("INSERT INTO PESSOAJURIDICA (IDPESSOA, CNPJ) VALUES (:fisica, '55.666.777/0001-88')", new { fisica });
            decimal juridica = Cenario.Pessoa(2, "44.555.666/0001-77", "Melo ME", new DateTime(2019, 1, 1), "Melo");
            decimal semCpf = Cenario.Pessoa(1, null, "Joao Melo");
            decimal semCnpj = Cenario.Pessoa(2, null, "Lia Melo");

            Pessoas[] fisicas = repositorio.Obter(PessoaNatureza.Fisica).ToArray();
            Pessoas[] juridicas = repositorio.Obter(PessoaNatureza.Juridica).ToArray();

            Assert.Equivalent(new Pessoas { IdPessoa = fisica, NomeRSocial = "Ines Melo", Natureza = PessoaNatureza.Fisica, NaturezaDesc = "F", CPFCNPJ = "444.555.666-77" },
                Assert.Single(fisicas, p => p.IdPessoa == fisica), true);
            Assert.Equivalent(new Pessoas { IdPessoa = juridica, NomeRSocial = "Melo ME", Natureza = PessoaNatureza.Juridica, NaturezaDesc = "J", CPFCNPJ = "44.555.666/0001-77", NomeFantasia = "Melo" },
                Assert.Single(juridicas, p => p.IdPessoa == juridica), true);
            Assert.DoesNotContain(fisicas, p => p.IdPessoa == juridica || p.IdPessoa == semCpf);
            Assert.DoesNotContain(juridicas, p => p.IdPessoa == fisica || p.IdPessoa == semCnpj);
        }
    }
}
