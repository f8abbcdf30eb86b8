/*
 * Instant payment of a kiosk transaction; AtmTransacao_Id is the transaction id that
 * ITransacaoPixRepository.Obter reads by.
 */
namespace ObroLor.Backoffice.Business.Entities
{
    /// <summary>
    /// Instant payment of a kiosk transaction (ATMTRANSACAO_PIX).
    /// </summary>
    public class TransacoesPix
    {
        public decimal Atmtransacao_Pix_Id { get; set; }
        public decimal AtmTransacao_Id { get; set; }
        public string Numero_Serial { get; set; }
        public string Integracao_Id { get; set; }
        public string Tx_Id { get; set; }
        public decimal Valor { get; set; }
        public int Situacao { get; set; }
    }
}
