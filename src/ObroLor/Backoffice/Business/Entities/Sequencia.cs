namespace ObroLor.Backoffice.Business.Entities
{
    /// <summary>
    /// Next value of a sequence or of a MAX+1.
    /// </summary>
    public class Sequencia
    {
        public decimal Proximo_Id { get; set; }
    }
}
