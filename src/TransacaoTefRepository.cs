/*
 * Reads and writes ATMTRANSACAO_TEF rows tied to ATMTRANSACAO records in an Oracle database
 * through Dapper. Each public method opens its own connection from the base class, builds SQL text
 * with colon-prefixed bind parameters, and disposes the connection when it is done. Lookups return
 * the matching row with the lowest TEF id, or null when nothing matches. Inserting draws the key
 * from a sequence on the same connection, and reconciliation updates the parent transaction row
 * rather than a TEF row.
 */
using System.Linq;
using System.Text;
using System.Data;
using Dapper;
using ObroLor.Backoffice.Business.Contracts;
using ObroLor.Backoffice.Business.Entities;

namespace ObroLor.Backoffice.Data.Repository
{
    public class TransacaoTefRepository : RepositorioBase, ITransacaoTefRepository
    {
        public TransacoesTef Obter(decimal transacao_Id)
        {
            using (IDbConnection con = ObterConexao())
            {
                // The aliases rename columns to TRANSACAO_TEF_ID and TRANSACAO_ID so that Dapper
                // can map them by name onto the entity's properties.
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT ");
                sql.AppendLine("T.ATMTRANSACAO_TEF_ID as TRANSACAO_TEF_ID, ");
                sql.AppendLine("T.ATMTRANSACAO_ID as TRANSACAO_ID, ");
                sql.AppendLine("T.AUTORIZACAO, ");
                sql.AppendLine("T.DATAAUTORIZACAO, ");
                sql.AppendLine("T.IDTRANSACAO, ");
                sql.AppendLine("T.INSTITUICAO, ");
                sql.AppendLine("T.MODPAGAMENTO, ");
                sql.AppendLine("T.NSUHOST, ");
                sql.AppendLine("T.NSUSITEF, ");
                sql.AppendLine("T.NOMEPORTADOR, ");
                sql.AppendLine("T.NUMEROCARTAO ");
                sql.AppendLine("FROM ATMTRANSACAO_TEF T ");
                sql.AppendLine("WHERE T.ATMTRANSACAO_ID = :transacao_Id ");
                sql.AppendLine("ORDER BY T.ATMTRANSACAO_TEF_ID ");


                var lista = con.Query<TransacoesTef>(sql.ToString(), new { @transacao_Id = transacao_Id });

                // Dapper buffers results by default, so calling Any and then First does not run
                // the query twice. With several TEF rows for one transaction, the ORDER BY makes
                // the lowest TEF id win.
                if (lista.Any())
                    return lista.First();
                else
                    return null;
            }
        }

        public TransacoesTef ObterByNsu(string nsu)
        {
            using (IDbConnection con = ObterConexao())
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT ");
                sql.AppendLine("TF.ATMTRANSACAO_TEF_ID as TRANSACAO_TEF_ID, ");
                sql.AppendLine("TF.ATMTRANSACAO_ID as TRANSACAO_ID, ");
                sql.AppendLine("TF.AUTORIZACAO, ");
                sql.AppendLine("TF.DATAAUTORIZACAO, ");
                sql.AppendLine("TF.IDTRANSACAO, ");
                sql.AppendLine("TF.INSTITUICAO, ");
                sql.AppendLine("TF.MODPAGAMENTO, ");
                sql.AppendLine("TF.NSUHOST, ");
                sql.AppendLine("TF.NSUSITEF, ");
                sql.AppendLine("TF.NOMEPORTADOR, ");
                sql.AppendLine("TF.NUMEROCARTAO ");
                sql.AppendLine("FROM ATMTRANSACAO_TEF TF ");
                sql.AppendLine("INNER JOIN ATMTRANSACAO T ON TF.ATMTRANSACAO_ID = T.ATMTRANSACAO_ID ");
                // SUBSTR is 1-based, so only characters 5 through 16 of the given NSU are
                // compared. For example, "ABCD123456789012" is matched as "123456789012". Rows
                // whose parent transaction has a SITUACAO other than 1 are excluded.
                sql.AppendLine("WHERE TF.NSUHOST = SUBSTR(:nsu,5,12) AND T.SITUACAO = 1 ");
                sql.AppendLine("ORDER BY TF.ATMTRANSACAO_TEF_ID ");


                var lista = con.Query<TransacoesTef>(sql.ToString(), new { @nsu = nsu });

                if (lista.Any())
                    return lista.First();
                else
                    return null;
            }
        }

        public void Incluir(TransacoesTef transacoesTef)
        {
            using (IDbConnection con = ObterConexao())
            {
                // The generated id is written back onto the caller's object before the insert, so
                // the caller can read the new key afterwards.
                transacoesTef.Transacao_Tef_Id = ObterProximoId(con);

                StringBuilder sql = new StringBuilder();
                sql.Append(" INSERT INTO ATMTRANSACAO_TEF (ATMTRANSACAO_TEF_ID, ATMTRANSACAO_ID, AUTORIZACAO, DATAAUTORIZACAO, IDTRANSACAO, INSTITUICAO, MODPAGAMENTO, NSUHOST, NSUSITEF, NOMEPORTADOR, NUMEROCARTAO) VALUES ");
                sql.Append(" (:Transacao_Tef_Id, :Transacao_Id, :Autorizacao, :DataAutorizacao, :IdTransacao, :Instituicao, :ModPagamento, :NsuHost, :NsuSitef, :NomePortador, :NumeroCartao) ");

                // Dapper binds each :Name placeholder to the entity property of the same name, so
                // renaming a property breaks the insert.
                con.Execute(sql.ToString(), transacoesTef);

            }
        }

        private decimal ObterProximoId(IDbConnection conexao)
        {
            StringBuilder sql = new StringBuilder();
            // NEXTVAL advances the sequence even if the following insert fails, so ids can have
            // gaps.
            sql.AppendFormat("SELECT SEQ_ATMTRANSACAO_TEF.NEXTVAL FROM DUAL");
            return conexao.ExecuteScalar<decimal>(sql.ToString());
        }

        /// <summary>
        /// If no ATMTRANSACAO row has the given id, the UPDATE affects zero rows and no error is
        /// raised.
        /// </summary>
        public void Conciliar(decimal idTransacao, string idTransacao_Adiq, decimal valorTaxa_Adiq)
        {
            using (IDbConnection con = ObterConexao())
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("UPDATE ATMTRANSACAO SET CONCILIADO_ADIQ = 1, ID_TRANSACAO_ADIQ = :idTransacao_Adiq, VALORTAXA_ADIQ = :valorTaxa_Adiq WHERE ATMTRANSACAO_ID = :idTransacao ");

                con.Execute(sql.ToString(), new { @idTransacao_Adiq = idTransacao_Adiq, @valorTaxa_Adiq = valorTaxa_Adiq, @idTransacao = idTransacao});
            }
        }
    }
}
