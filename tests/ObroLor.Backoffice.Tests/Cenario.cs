using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Data.Repository;
using System;

namespace ObroLor.Backoffice.Tests
{
    /// <summary>
    /// The rows most tests stand on: people, agents, their users and devices, made through the
    /// repositories where one writes them and directly where none does.
    /// </summary>
    public static class Cenario
    {
        /// <summary>
        /// A person of natureza 1 (with a PESSOAFISICA row holding the CPF) or 2 (with a
        /// PESSOAJURIDICA row holding the CNPJ and trade name); no detail row when documento is null.
        /// </summary>
        public static decimal Pessoa(int natureza, string documento, string nome = "Pessoa", DateTime? dataRegistro = null, string nomeFantasia = null)
        {
            decimal idPessoa = Banco.ProximoId("PESSOA", "IDPESSOA");
            Banco.Executar("INSERT INTO PESSOA (IDPESSOA, NOMEPESSOA, NATUREZA, DATAREGISTRO) VALUES (:idPessoa, :nome, :natureza, :dataRegistro)",
                new { idPessoa, nome, natureza, dataRegistro = dataRegistro ?? DateTime.Today });
            if (documento != null && natureza == 1)
            {
                Banco.Executar("INSERT INTO PESSOAFISICA (IDPESSOA, CPF) VALUES (:idPessoa, :documento)", new { idPessoa, documento });
            }
            else if (documento != null)
            {
                Banco.Executar("INSERT INTO PESSOAJURIDICA (IDPESSOA, CNPJ, NOMEFANTASIA) VALUES (:idPessoa, :documento, :nomeFantasia)", new { idPessoa, documento, nomeFantasia });
            }
            return idPessoa;
        }

        /// <summary>
        /// An active agent of a new type, for a company with the given name.
        /// </summary>
        public static Agentes Agente(string nome = "Agente")
        {
            AgenteTipos tipo = new AgenteTipos { Nome = "Tipo de " + nome, Situacao = 1 };
            new AgenteTipoRepository().Incluir(tipo);

            Agentes agente = new Agentes
            {
                AgenteTipo_Id = tipo.AgenteTipo_Id,
                IdPessoa = Pessoa(2, "12.345.678/0001-90", nome, nomeFantasia: nome + " Fantasia"),
                Email = "agente@exemplo.com",
                Celular = "11999990000",
                Observacao = "Teste",
                Situacao = 1
            };
            new AgenteRepository().Incluir(agente);
            return agente;
        }

        public static AgenteUsuarios Usuario(decimal agente_Id, string nome = "Operador")
        {
            AgenteUsuarios usuario = new AgenteUsuarios { Nome = nome, CPFCNPJ = "123.456.789-09", Email = nome + "@exemplo.com", Celular = "11988887777", Senha = "s3nha", Token = "tk", Ativo = 1, Agente_Id = agente_Id };
            new AgenteUsuarioRepository().Incluir(usuario);
            return usuario;
        }

        /// <summary>
        /// A device of type 1 in a new municipality, active unless situacao says otherwise.
        /// </summary>
        public static Dispositivos Dispositivo(string nome = "Quiosque", int situacao = 1)
        {
            decimal idMunicipio = Banco.ProximoId("MUNICIPIO", "IDMUNICIPIO");
            Banco.Executar("INSERT INTO MUNICIPIO (IDMUNICIPIO, NOME) VALUES (:idMunicipio, 'Campinas')", new { idMunicipio });

            Dispositivos dispositivo = new Dispositivos
            {
                Descricao = nome,
                IdMunicipio = idMunicipio,
                UF = "SP",
                Serial = "SN-" + Guid.NewGuid().ToString("N").Substring(0, 12),
                Situacao = situacao,
                TipoDisp = 1,
                TamanhoBobina = 300,
                PercentualAlertaBobina = 20
            };
            new DispositivoRepository().Incluir(dispositivo);
            return dispositivo;
        }
    }
}
