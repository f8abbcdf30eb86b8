/*
 * An agent type with a numeric id, a name and an integer Situacao, which the example program sets
 * to 1 or 0.
 */
namespace ObroLor.Backoffice.Business.Entities
{
    /// <summary>
    /// Agent type (RECPOS_AGENTETIPO).
    /// </summary>
    public class AgenteTipos
    {
        public decimal AgenteTipo_Id { get; set; }
        public string Nome { get; set; }
        public int Situacao { get; set; }
    }
}
