/*
 * Reads card payment details for app recharges from RECAPP_RECARGA, joined with its payment method
 * and card brand, and marks recharges as reconciled. Both lookups return the same columns: the
 * recharge id becomes TRANSACAO_ID, the payment mode is fixed to 'CREDITO', NSUSITEF is always
 * null and the card number comes back masked. Obter finds a recharge by its id, while
 * ObterByNsuAndNrCartao matches one using pieces cut from an NSU string and a card number string.
 * Each method opens its own connection and closes it in finally.
 */
using Dapper;
using ObroLor.Backoffice.Business;
using ObroLor.Backoffice.Business.Contracts;
using ObroLor.Backoffice.Business.Entities;
using System.Data;
using System.Linq;
using System.Text;

namespace ObroLor.Backoffice.Data.Repository
{
    public class TransacaoAppTefRepository : RepositorioBase, ITransacaoAppTefRepository
    {
        public TransacoesAppTef Obter(decimal recarga_Id)
        {
            IDbConnection conexao = ObterConexao();
            try
            {
                StringBuilder strSQL = new StringBuilder();
                
                strSQL.AppendLine("SELECT ");
                strSQL.AppendLine("T.RECARGA_ID as TRANSACAO_ID, ");
                strSQL.AppendLine("T.AUTORIZACAO, ");
                strSQL.AppendLine("T.AUTORIZACAO_DATA_HORA AS DATAAUTORIZACAO, ");
                strSQL.AppendLine("T.TRANSACAO AS IDTRANSACAO, ");
                strSQL.AppendLine("B.BANDEIRA AS INSTITUICAO, ");
                strSQL.AppendLine("'CREDITO' AS MODPAGAMENTO, ");
                strSQL.AppendLine("T.TRANSACAO_UUID AS NSUHOST, ");
                strSQL.AppendLine("NULL AS NSUSITEF, ");
                strSQL.AppendLine("C.NOME AS NOMEPORTADOR, ");
                // Masks the stored number as its first six characters, then six asterisks, then
                // characters 13 to 16; a 16-digit number therefore keeps its first six and last
                // four digits.
                strSQL.AppendLine("SUBSTR(C.NUMERO, 1, 6) || '******' || SUBSTR(C.NUMERO, 13, 4) AS NUMEROCARTAO ");
                strSQL.AppendLine("FROM RECAPP_RECARGA T ");
                // AppendLine ends each fragment with a newline, so these JOIN clauses stay
                // separate tokens even without a trailing space.
                strSQL.AppendLine("INNER JOIN RECAPP_FORMA_PAGAMENTO C ON T.FORMA_PAGAMENTO_ID = C.FORMA_PAGAMENTO_ID");
                strSQL.AppendLine("INNER JOIN RECAPP_BANDEIRA B ON C.BANDEIRA_ID = B.BANDEIRA_ID");
                strSQL.AppendLine("WHERE T.RECARGA_ID = :recarga_Id ");

                // Returns null when no recharge has this id, and also when its payment method or
                // brand row is missing, since both joins are inner.
                return conexao.QueryFirstOrDefault<TransacoesAppTef>(strSQL.ToString(), new { recarga_Id = recarga_Id });
            }
            finally
            {
                conexao.Close();
                conexao.Dispose();
            }
        }

        public TransacoesAppTef ObterByNsuAndNrCartao(string nsu, string nrcartao)
        {
            IDbConnection conexao = ObterConexao();
            try
            {
                StringBuilder query = new StringBuilder();
                query.AppendLine("SELECT ");
                query.AppendLine("T.RECARGA_ID as TRANSACAO_ID, ");
                query.AppendLine("T.AUTORIZACAO, ");
                query.AppendLine("T.AUTORIZACAO_DATA_HORA AS DATAAUTORIZACAO, ");
                query.AppendLine("T.TRANSACAO AS IDTRANSACAO, ");
                query.AppendLine("B.BANDEIRA AS INSTITUICAO, ");
                query.AppendLine("'CREDITO' AS MODPAGAMENTO, ");
                query.AppendLine("T.TRANSACAO_UUID AS NSUHOST, ");
                query.AppendLine("NULL AS NSUSITEF, ");
                query.AppendLine("C.NOME AS NOMEPORTADOR, ");
                query.AppendLine("SUBSTR(C.NUMERO, 1, 6) || '******' || SUBSTR(C.NUMERO, 13, 4) AS NUMEROCARTAO ");
                query.AppendLine("FROM RECAPP_RECARGA T ");
                query.AppendLine("INNER JOIN RECAPP_FORMA_PAGAMENTO C ON T.FORMA_PAGAMENTO_ID = C.FORMA_PAGAMENTO_ID");
                query.AppendLine("INNER JOIN RECAPP_BANDEIRA B ON C.BANDEIRA_ID = B.BANDEIRA_ID");
                // Oracle SUBSTR counts from 1, so T.TRANSACAO is compared with characters 5 to 10
                // of nsu.
                query.AppendLine("WHERE T.TRANSACAO = SUBSTR(:nsu,5,6) ");
                // The first five characters of the stored card number must equal characters 4 to 8
                // of nrCartao, and stored characters 13 to 16 must equal characters 16 to 19 of
                // nrCartao. An nrCartao shorter than 16 characters yields null for the last piece,
                // which matches nothing.
                query.AppendLine("AND SUBSTR(C.NUMERO,1,5) = SUBSTR(:nrCartao,4,5) AND SUBSTR(C.NUMERO,13,4) = SUBSTR(:nrCartao, 16,4) ");
                // Only recharges with SITUACAO 1 are returned. When several match, the first row
                // returned is used; no match gives null.
                query.AppendLine("AND T.SITUACAO = 1 ");

                var resultado = conexao.Query<TransacoesAppTef>(query.ToString(), new { nsu = nsu, nrCartao = nrcartao });

                if (resultado.Any())
                {
                    return resultado.First();
                }
                else
                {
                    return null;
                }
            }
            finally
            {
                conexao.Close();
                conexao.Dispose();
            }
        }

        /// <summary>
        /// Performs the same update as the PIX repository's Conciliar, on the same RECAPP_RECARGA
        /// row: it sets the flag to 1 and stores the acquirer id and fee. An unknown id changes
        /// nothing and raises no error.
        /// </summary>
        public void Conciliar(decimal idRecarga, string idTransacao_Adiq, decimal valorTaxa_Adiq)
        {
            IDbConnection conexao = this.ObterConexao();
            try
            {
                StringBuilder query = new StringBuilder();
                query.AppendLine("UPDATE RECAPP_RECARGA SET CONCILIADO_ADIQ = 1, ID_TRANSACAO_ADIQ = :idTransacao_Adiq, VALORTAXA_ADIQ = :valorTaxa_Adiq WHERE RECARGA_ID = :idRecarga ");

                conexao.Execute(query.ToString(), new
                {
                    idTransacao_Adiq = idTransacao_Adiq,
                    valorTaxa_Adiq = valorTaxa_Adiq,
                    idRecarga = idRecarga
                });
            }
            finally
            {
                conexao.Close();
                conexao.Dispose();
            }
        }
    }
}
