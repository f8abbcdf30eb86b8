/*
 * Repeats an agent's identity fields from Agentes and adds its settings: a commission percentage,
 * the Bol-prefixed slip fields and a credit limit.
 */
namespace ObroLor.Backoffice.Business.Entities
{
    /// <summary>
    /// Agent settings (RECPOS_AGENTE_CFGT): commission, slips and credit limit.
    /// </summary>
    public class AgentesConfigs
    {
        /// <summary>
        /// The key that IAgenteConfigRepository.Obter(int) reads by, although it is stored here as
        /// a decimal.
        /// </summary>
        public decimal Agente_Id { get; set; }
        public decimal AgenteTipo_Id { get; set; }
        public string AgenteTipo { get; set; }
        public decimal IdPessoa { get; set; }
        public string Pessoa { get; set; }
        public string NomeFantasia { get; set; }
        public string CPFCNPJ { get; set; }
        public decimal PercComissao { get; set; }
        public decimal BolValMin { get; set; }
        public decimal BolValMax { get; set; }
        public decimal BolAlerta { get; set; }
        public decimal BolBloq { get; set; }
        /// <summary>
        /// The only integer among the Bol fields; all the others are decimals.
        /// </summary>
        public int BolVenctoDia { get; set; }
        public decimal BolValorTx { get; set; }
        public decimal CreditoValLimite { get; set; }
    }
}
