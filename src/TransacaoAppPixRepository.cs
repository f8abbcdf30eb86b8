/*
 * Stores and looks up PIX payment records for app recharges in RECAPP_RECARGA_PIX, and marks the
 * related recharge as reconciled with the acquirer. Incluir takes a key from an Oracle sequence on
 * the same connection it then uses for the insert. The lookups return the first matching row or
 * null. Conciliar writes to the parent RECAPP_RECARGA row rather than to the PIX table. Each
 * public method opens its own connection and closes it in finally, and exceptions pass to the
 * caller unchanged.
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
    public class TransacaoAppPixRepository : RepositorioBase, ITransacaoAppPixRepository
    {
        public void Incluir(TransacoesAppPix transacoesAppPix)
        {
            IDbConnection conexao = ObterConexao();
            try
            {
                // The key is written onto the entity before the insert, so Dapper binds it along
                // with the other properties and the caller can read it afterwards.
                transacoesAppPix.Recarga_Pix_Id = ObterProximoId(conexao);

                StringBuilder strInsert = new StringBuilder();
                strInsert.AppendLine(" INSERT INTO RECAPP_RECARGA_PIX (RECARGA_PIX_ID, RECARGA_ID, NUMERO_SERIAL, INTEGRACAO_ID, TX_ID, VALOR, SITUACAO) VALUES ");
                strInsert.AppendLine(" (:Recarga_Pix_Id, :Recarga_Id, :Numero_Serial, :Integracao_ID, :Tx_Id, :Valor, :Situacao) ");

                // Dapper takes each parameter value from the TransacoesAppPix property with the
                // same name.
                conexao.Execute(strInsert.ToString(), transacoesAppPix);
            }
            finally
            {
                conexao.Close();
                conexao.Dispose();
            }
        }
        public TransacoesAppPix Obter(decimal recargaId)
        {
            IDbConnection conexao = ObterConexao();
            try
            {
                StringBuilder query = new StringBuilder();
                query.AppendLine(" SELECT RECARGA_PIX_ID, RECARGA_ID, NUMERO_SERIAL, INTEGRACAO_ID, TX_ID, VALOR, SITUACAO ");
                query.AppendLine(" FROM RECAPP_RECARGA_PIX ");
                query.AppendLine("WHERE RECARGA_ID = :recargaId ");

                // Returns null when the recharge has no PIX row; otherwise it returns the first
                // row the database yields.
                return conexao.QueryFirstOrDefault<TransacoesAppPix>(query.ToString(), new { recargaId = recargaId });
            }
            finally
            {
                conexao.Close();
                conexao.Dispose();
            }
        }

        public TransacoesAppPix ObterByNsu(string nsu)
        {
            IDbConnection conexao = ObterConexao();
            try
            {
                StringBuilder query = new StringBuilder();
                query.AppendLine("SELECT P.RECARGA_PIX_ID, P.RECARGA_ID, P.NUMERO_SERIAL, P.INTEGRACAO_ID, P.TX_ID, P.VALOR, P.SITUACAO ");
                query.AppendLine("FROM RECAPP_RECARGA_PIX P ");
                query.AppendLine("INNER JOIN RECAPP_RECARGA R ON P.RECARGA_ID = R.RECARGA_ID ");
                // Only PIX rows whose recharge has SITUACAO 1 match. There is no ORDER BY, so when
                // several rows match, the first one returned is used; no match gives null.
                query.AppendLine("WHERE P.INTEGRACAO_ID = :nsu AND R.SITUACAO = 1 ");

                IEnumerable<TransacoesAppPix> resultado = conexao.Query<TransacoesAppPix>(query.ToString(), new { nsu = nsu });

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
        /// Runs on the caller's open connection and leaves closing it to the caller.
        /// </summary>
        private decimal ObterProximoId(IDbConnection conexao)
        {
            StringBuilder strSQL = new StringBuilder();
            strSQL.AppendFormat("SELECT RECAPP_RECARGA_PIX_ID.NEXTVAL FROM DUAL");
            return conexao.ExecuteScalar<decimal>(strSQL.ToString());
        }

        /// <summary>
        /// Sets CONCILIADO_ADIQ to 1 and stores the acquirer's transaction id and fee on the
        /// recharge. An unknown idRecarga updates no rows and raises no error.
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
