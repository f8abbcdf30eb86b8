/*
 * Instant payment of an app top-up, with the same fields as TransacoesPix except that it points to
 * Recarga_Id instead of AtmTransacao_Id.
 */
namespace ObroLor.Backoffice.Business.Entities
{
    /// <summary>
    /// Instant payment of an app top-up (RECAPP_RECARGA_PIX).
    /// </summary>
    public class TransacoesAppPix
    {
        public decimal Recarga_Pix_Id { get; set; }
        /// <summary>
        /// The top-up id that ITransacaoAppPixRepository.Obter reads by.
        /// </summary>
        public decimal Recarga_Id { get; set; }
        public string Numero_Serial { get; set; }
        public string Integracao_Id { get; set; }
        public string Tx_Id { get; set; }
        public decimal Valor { get; set; }
        public int Situacao { get; set; }
    }
}
