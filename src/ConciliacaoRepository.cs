/*
 * Records an acquirer transaction in ADIQTRANSACAO, but skips it when a row with the same
 * IDTRANSACAO already exists. The method first counts matching rows, then takes the next
 * SEQ_ADIQTRANSACAO value and inserts the row. It computes the fee and the reconciliation flag
 * from its inputs.
 */
using System;
using Dapper;
using ObroLor.Backoffice.Business.Contracts;
using ObroLor.Backoffice.Business.Entities;
using System.Linq;
using System.Text;

namespace ObroLor.Backoffice.Data.Repository
{
    public class ConciliacaoRepository : RepositorioBase, IConciliacaoRepository
    {
        /// <summary>
        /// atmTransacao_Id and recarga_Id are stored as given. When both are null the row gets
        /// CONCILIADO = 0; when either is set it gets 1.
        /// </summary>
        public void AdicionarAdiq(Conciliacoes conciliacao, decimal? atmTransacao_Id, decimal? recarga_Id)
        {
            using (var conn = ObterConexao())
            {
                try
                {
                    //Verificar antes de inserir se a transação já foi inserida
                    StringBuilder sql = new StringBuilder();
                    sql.AppendFormat("SELECT COUNT(*) AS QTDE FROM ADIQTRANSACAO WHERE IDTRANSACAO = :idtransacao");

                    // The Id is converted with ToString both here and in the insert, so the lookup
                    // compares the same text form that gets stored. A nonzero count makes the call
                    // return without doing anything.
                    if (conn.ExecuteScalar<int>(sql.ToString(), new { idtransacao = conciliacao.Id.ToString() }) == 0)
                    {
                        sql.Clear();
                        sql.AppendFormat("SELECT SEQ_ADIQTRANSACAO.NEXTVAL FROM DUAL");
                        // Sequence values are drawn only after the duplicate check has passed, so
                        // a skipped transaction does not consume an id.
                        decimal idAdiqTransacao = conn.ExecuteScalar<decimal>(sql.ToString());
                        sql.Clear();

                        sql.Append("INSERT INTO ADIQTRANSACAO (");
                        sql.Append(" ADIQTRANSACAO_ID,");
                        sql.Append(" IDTRANSACAO,");
                        sql.Append(" MEIOPAGAMENTO,");
                        sql.Append(" DATAHORA,");
                        sql.Append(" BANDEIRA,");
                        sql.Append(" NSU,");
                        sql.Append(" CARTAO,");
                        sql.Append(" NOMEPAGADOR,");
                        sql.Append(" VALBRUTO,");
                        sql.Append(" VALLIQUIDO,");
                        sql.Append(" VALTAXA,");
                        sql.Append(" DATAHORAREG,");
                        sql.Append(" CONCILIADO,");
                        sql.Append(" ATMTRANSACAO_ID,");
                        sql.Append(" RECARGA_ID)");
                        sql.Append(" VALUES(");
                        sql.Append(" :idAdiqTransacao,");
                        sql.Append(" :Id,");
                        sql.Append(" :MeioPagamento,");
                        sql.Append(" :DataHora,");
                        sql.Append(" :Bandeira,");
                        sql.Append(" :Nsu,");
                        sql.Append(" :CartaoMask,");
                        sql.Append(" :NomePagador,");
                        sql.Append(" :ValorBruto,");
                        sql.Append(" :ValorLiquido,");
                        sql.Append(" :ValorTaxa,");
                        sql.Append(" :dataHoraReg,");
                        sql.Append(" :conciliado,");
                        sql.Append(" :atmTransacao_Id,");
                        sql.Append(" :recarga_Id)");


                        // The fee is gross minus net; for example, ValorBruto 100.00 and
                        // ValorLiquido 97.50 give VALTAXA 2.50.
                        decimal valTaxa = conciliacao.ValorBruto - conciliacao.ValorLiquido;
                        // DATAHORAREG takes the local clock at insert time, which is separate from
                        // the transaction time stored in DataHora.
                        DateTime dthr = DateTime.Now;
                        int conc = (atmTransacao_Id == null && recarga_Id == null ? 0 : 1);

                        // This binds to DapperInterceptor.Execute as plain text. Nsu is stored in
                        // its string form, like Id.
                        conn.Execute(sql.ToString(), new
                        {
                            idAdiqTransacao,
                            Id = conciliacao.Id.ToString(),
                            MeioPagamento = conciliacao.MeioPagamento,
                            DataHora = conciliacao.DataHora,
                            Bandeira = conciliacao.Bandeira,
                            Nsu = conciliacao.Nsu.ToString(),
                            CartaoMask = conciliacao.CartaoMask,
                            NomePagador = conciliacao.NomePagador,
                            ValorBruto = conciliacao.ValorBruto,
                            ValorLiquido = conciliacao.ValorLiquido,
                            ValorTaxa = valTaxa,
                            DataHoraReg = dthr,
                            conciliado = conc,
                            atmTransacao_Id,
                            recarga_Id
                        });
                    }                    
                }

                catch (Exception ex)
                {
                    // Only the message survives the rethrow.
                    throw new Exception(ex.Message);
                }
                // This line is reached only on success; after an exception, the using block still
                // disposes the connection.
                conn.Close();
            }
        }
    }
}
