/*
 * Holds an individual or company; Natureza is the PessoaNatureza enum, 1 Fisica or 2 Juridica,
 * with NaturezaDesc as its text, and IPessoaRepository.Obter can filter on it.
 */
using ObroLor.Backoffice.Business.Enums;

namespace ObroLor.Backoffice.Business.Entities
{
    /// <summary>
    /// Individual or company (PESSOA).
    /// </summary>
    public class Pessoas
    {
        public decimal IdPessoa { get; set; }
        public string NomeRSocial { get; set; }
        public PessoaNatureza Natureza { get; set; }
        public string NaturezaDesc { get; set; }
        public string CPFCNPJ { get; set; }
        public string NomeFantasia { get; set; }
    }
}
