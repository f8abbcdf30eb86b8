/*
 * Stores and looks up PIX payment records for ATM transactions in ATMTRANSACAO_PIX, and marks the
 * parent ATMTRANSACAO row as reconciled with the acquirer. It follows the same steps as the app
 * recharge PIX repository, on different tables and a different sequence. Incluir draws a key from
 * SEQ_ATMTRANSACAO_PIX on its own connection and inserts the entity, the lookups return the first
 * matching row or null, and Conciliar updates the transaction rather than the PIX row. Each public
 * method closes and disposes its connection in finally, and exceptions reach the caller unchanged.
 */
using Dapper;
using ObroLor.Backoffice.Business.Contracts;
using ObroLor.Backoffice.Business;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using ObroLor.Backoffice.Business.Entities;

namespace ObroLor.Backoffice.Data.Repository
{
    public class TransacaoPixRepository : RepositorioBase, ITransacaoPixRepository
    {
        public void Incluir(TransacoesPix transacoesPix)
        {
            IDbConnection conexao = ObterConexao();
            try
            {
                // Assigned before the insert, so the entity carries the key into the parameter
                // binding and back to the caller.
                transacoesPix.Atmtransacao_Pix_Id = ObterProximoId(conexao);

                StringBuilder strInsert = new StringBuilder();
                strInsert.AppendLine("INSERT INTO ATMTRANSACAO_PIX (ATMTRANSACAO_PIX_ID, ATMTRANSACAO_ID, NUMERO_SERIAL, INTEGRACAO_ID, TX_ID, VALOR, SITUACAO) VALUES ");
                // Dapper takes each value from the TransacoesPix property with the same name.
                strInsert.AppendLine("(:AtmTransacao_Pix_Id, :AtmTransacao_id, :Numero_Serial, :Integracao_id, :Tx_Id, :Valor, :Situacao) ");

                conexao.Execute(strInsert.ToString(), transacoesPix);
            }
            finally
            {
                conexao.Close();
                conexao.Dispose();
            }
        }
        public TransacoesPix Obter(decimal transacaoId)
        {
            IDbConnection conexao = ObterConexao();
            try
            {
                StringBuilder query = new StringBuilder();
                query.AppendLine("SELECT ATMTRANSACAO_PIX_ID, ATMTRANSACAO_ID, NUMERO_SERIAL, INTEGRACAO_ID, TX_ID, VALOR, SITUACAO ");
                query.AppendLine("FROM ATMTRANSACAO_PIX ");
                query.AppendLine("WHERE ATMTRANSACAO_ID = :transacaoId ");

                // Returns null when the transaction has no PIX row; otherwise it returns the first
                // row the database yields.
                return conexao.QueryFirstOrDefault<TransacoesPix>(query.ToString(), new { transacaoId = transacaoId });
            }
            finally
            {
                conexao.Close();
                conexao.Dispose();
            }
        }

        public TransacoesPix ObterByNsu(string nsu)
        {
            IDbConnection conexao = ObterConexao();
            try
            {
                StringBuilder query = new StringBuilder();
                query.AppendLine("SELECT P.ATMTRANSACAO_PIX_ID, P.ATMTRANSACAO_ID, P.NUMERO_SERIAL, P.INTEGRACAO_ID, P.TX_ID, P.VALOR, P.SITUACAO ");
                query.AppendLine("FROM ATMTRANSACAO_PIX P ");
                query.AppendLine("INNER JOIN ATMTRANSACAO T ON P.ATMTRANSACAO_ID = T.ATMTRANSACAO_ID ");
                // Matches on INTEGRACAO_ID, limited to transactions with SITUACAO 1. There is no
                // ORDER BY, so among several matches the first row returned is used; no match
                // gives null.
                query.AppendLine("WHERE P.INTEGRACAO_ID = :nsu AND T.SITUACAO = 1 ");

                IEnumerable<TransacoesPix> resultado = conexao.Query<TransacoesPix>(query.ToString(), new { nsu = nsu });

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
        /// Runs on the caller's connection, which stays open for the insert that follows.
        /// </summary>
        private decimal ObterProximoId(IDbConnection conexao)
        {
            StringBuilder strSQL = new StringBuilder();
            strSQL.AppendFormat("SELECT SEQ_ATMTRANSACAO_PIX.NEXTVAL FROM DUAL");
            return conexao.ExecuteScalar<decimal>(strSQL.ToString());
        }

        /// <summary>
        /// Sets CONCILIADO_ADIQ to 1 and records the acquirer's transaction id and fee on
        /// ATMTRANSACAO. An unknown idTransacao updates no rows and raises no error.
        /// </summary>
        public void Conciliar(decimal idTransacao, string idTransacao_Adiq, decimal valorTaxa_Adiq)
        {
            IDbConnection conexao = this.ObterConexao();
            try
            {
                StringBuilder query = new StringBuilder();
                query.AppendLine("UPDATE ATMTRANSACAO SET CONCILIADO_ADIQ = 1, ID_TRANSACAO_ADIQ = :idTransacao_Adiq, VALORTAXA_ADIQ = :valorTaxa_Adiq WHERE ATMTRANSACAO_ID = :idTransacao ");

                conexao.Execute(query.ToString(), new
                {
                    idTransacao_Adiq = idTransacao_Adiq,
                    valorTaxa_Adiq = valorTaxa_Adiq,
                    idTransacao = idTransacao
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
