namespace ObroLor.Backoffice.Business.Entities
{
    /// <summary>
    /// Balance of the agent account before a date.
    /// </summary>
    public class SaldoInicial
    {
        public decimal ValorSaldoInicial { get; set; }
    }
}
