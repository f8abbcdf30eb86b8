namespace ObroLor.Backoffice.Business.Entities
{
    /// <summary>
    /// Next value of a sequence.
    /// </summary>
    public class Sequencia
    {
        public decimal Proximo_Id { get; set; }
    }
}
