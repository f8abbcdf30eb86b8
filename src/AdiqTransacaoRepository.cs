/*
 * Stores and reads rows of the ADIQTRANSACAO table, using connections from the base class's
 * ObterConexao. Incluir takes the key from the SEQ_ADIQTRANSACAO sequence before it inserts. Obter
 * selects rows by date range and reconciliation flag, then builds a fresh entity for each row with
 * a readable status text. Each method opens its own connection and closes it in a finally block,
 * so calls share no connection or state.
 */
using Dapper;
using ObroLor.Backoffice.Business.Contracts;
using ObroLor.Backoffice.Business.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ObroLor.Backoffice.Data.Repository
{
    public class AdiqTransacaoRepository : RepositorioBase, IAdiqTransacaoRepository
    {
        /// <summary>
        /// The sequence value is written back onto the passed entity before the insert runs. After
        /// a successful call the caller's object therefore carries its new ADIQTRANSACAO_ID. If the
        /// insert then fails, the entity still holds that id, although no row was stored.
        /// </summary>
        public void Incluir(AdiqTransacao adiqTransacao)
        {
            using (var conn = ObterConexao())
            {
                try
                {
                    adiqTransacao.AdiqTransacao_Id = conn.ExecuteScalar<decimal>("SELECT SEQ_ADIQTRANSACAO.NEXTVAL FROM DUAL");

                    string sql = @"INSERT INTO ADIQTRANSACAO (ADIQTRANSACAO_ID, IDTRANSACAO, MEIOPAGAMENTO, DATAHORA, BANDEIRA, NSU, CARTAO, NOMEPAGADOR,
                                                             VALBRUTO, VALLIQUIDO, VALTAXA, DATAHORAREG, CONCILIADO, ATMTRANSACAO_ID, RECARGA_ID)
                                   VALUES (:adiqTransacao_Id, :idTransacao, :meioPagamento, :dataHora, :bandeira, :nsu, :cartao, :nomePagador,
                                           :valBruto, :valLiquido, :valTaxa, :dataHoraReg, :conciliado, :atmTransacao_Id, :recarga_Id)";
                    // This binds to DapperInterceptor.Execute, which runs the statement as plain
                    // text. The anonymous object's property names match the :name placeholders one
                    // for one.
                    conn.Execute(sql, new
                    {
                        adiqTransacao_Id = adiqTransacao.AdiqTransacao_Id,
                        idTransacao = adiqTransacao.IdTransacao,
                        meioPagamento = adiqTransacao.MeioPagamento,
                        dataHora = adiqTransacao.DataHora,
                        bandeira = adiqTransacao.Bandeira,
                        nsu = adiqTransacao.Nsu,
                        cartao = adiqTransacao.Cartao,
                        nomePagador = adiqTransacao.NomePagador,
                        valBruto = adiqTransacao.ValBruto,
                        valLiquido = adiqTransacao.ValLiquido,
                        valTaxa = adiqTransacao.ValTaxa,
                        dataHoraReg = adiqTransacao.DataHoraReg,
                        conciliado = adiqTransacao.Conciliado,
                        atmTransacao_Id = adiqTransacao.AtmTransacao_Id,
                        recarga_Id = adiqTransacao.Recarga_Id
                    });
                }
                catch (Exception e)
                {
                    // Only the message is carried into the new exception; the original exception
                    // type and stack trace are not kept.
                    throw new Exception(e.Message);
                }
                finally
                {
                    // The connection is closed here and disposed again when the using block ends;
                    // both steps run on success and on failure.
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// conciliado chooses the reconciliation state: 0 or 1 filters to that value, and any other
        /// number returns both. Both date bounds are inclusive because the query uses BETWEEN.
        /// </summary>
        public IEnumerable<AdiqTransacao> Obter(DateTime dataIni, DateTime dataFin, int conciliado)
        {
            // For example, conciliado = 1 gives IN(1) and conciliado = 5 gives IN(0, 1). The text
            // is spliced into the SQL instead of bound, and it is built only from an int's
            // ToString or the fixed list "0, 1".
            string param = conciliado == 0 || conciliado == 1 ? conciliado.ToString() : "0, 1";

            using (var conn = ObterConexao())
            {
                try
                {
                    StringBuilder sql = new StringBuilder($@"SELECT 
                                ADIQTRANSACAO_ID,
                                IDTRANSACAO,
                                MEIOPAGAMENTO,
                                DATAHORA,
                                BANDEIRA,
                                NSU,
                                CARTAO,
                                NOMEPAGADOR,
                                VALBRUTO,
                                VALLIQUIDO,
                                VALTAXA,
                                DATAHORAREG,
                                CONCILIADO,
                                ATMTRANSACAO_ID,
                                RECARGA_ID
                              FROM ADIQTRANSACAO
                              WHERE (DATAHORA BETWEEN :dataIni AND :dataFin)
                              AND CONCILIADO IN({param})");


                    // Resolves to DapperInterceptor's Query, which the enclosing Data namespace
                    // brings in ahead of Dapper's.
                    var retorno = conn.Query<AdiqTransacao>(sql.ToString(), new { dataIni, dataFin });

                    // This projection runs lazily, after the finally block has closed the
                    // connection. It still works because the interceptor's Query buffers all rows
                    // first. ConciliadoDesc maps 0 to "Não Conciliado" and every other value to
                    // "Conciliado".
                    return retorno.Select(t => new AdiqTransacao {
                        AdiqTransacao_Id = t.AdiqTransacao_Id,
                        IdTransacao = t.IdTransacao,
                        MeioPagamento = t.MeioPagamento,
                        DataHora = t.DataHora,
                        Bandeira = t.Bandeira,
                        Nsu = t.Nsu,
                        Cartao = t.Cartao,
                        NomePagador = t.NomePagador,
                        ValBruto = t.ValBruto,
                        ValLiquido = t.ValLiquido,
                        ValTaxa = t.ValTaxa,
                        DataHoraReg = t.DataHoraReg,
                        Conciliado = t.Conciliado,
                        ConciliadoDesc = t.Conciliado == 0 ? "Não Conciliado" : "Conciliado",
                        AtmTransacao_Id = t.AtmTransacao_Id,
                        Recarga_Id = t.Recarga_Id
                    });
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message);
                }
                finally
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }
    }
}
