/*
 * Holds an agent with its type and its person, each given as a pair of an id and its text, beside
 * the agent's own contact fields and integer Situacao.
 */
namespace ObroLor.Backoffice.Business.Entities
{
    /// <summary>
    /// Agent (RECPOS_AGENTE) with its person and type.
    /// </summary>
    public class Agentes
    {
        public decimal Agente_Id { get; set; }
        /// <summary>
        /// Pairs with AgenteTipo, the type's text, just as IdPessoa pairs with Pessoa.
        /// </summary>
        public decimal AgenteTipo_Id { get; set; }
        public string AgenteTipo { get; set; }
        public decimal IdPessoa { get; set; }
        public string Pessoa { get; set; }
        public string NomeFantasia { get; set; }
        public string CPFCNPJ { get; set; }
        public string Email { get; set; }
        public string Celular { get; set; }
        public string Observacao { get; set; }
        public int Situacao { get; set; }
    }
}
