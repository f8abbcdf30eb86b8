using System.ComponentModel;

namespace ObroLor.Backoffice.Business.Enums
{
    /// <summary>
    /// Nature of a person: individual (CPF) or company (CNPJ).
    /// </summary>
    public enum PessoaNatureza
    {
        [Description("Física")]
        Fisica = 1,
        [Description("Jurídica")]
        Juridica = 2
    }
}
