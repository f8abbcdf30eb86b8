/*
 * Lists RECPOS_CAIXA_FCHT_TIT titles together with their closing record, caixa, agent, user and
 * device. The results can be filtered by generation and due date ranges, agent type, agent, paid
 * state and overdue state. The overdue flag is computed in SQL: an unpaid title is overdue when
 * its due date is before today, and a paid one when its due date is before the payment day. Obter
 * maps each row into a new CaixasTitulos, taking the caixa status from DataFch and the text labels
 * from Pago and Vencido.
 */
using Dapper;
using ObroLor.Backoffice.Business.Contracts;
using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Business.Enums;
using ObroLor.Backoffice.Core.Extension;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ObroLor.Backoffice.Data.Repository
{
    public class CaixaTituloRepository : RepositorioBase, ICaixaTituloRepository
    {
        /// <summary>
        /// The four date bounds are nullable in the signature, but the SQL has no IS NULL branch
        /// for them. A null bound therefore makes BETWEEN unknown, and the call returns no rows.
        /// agenteTipo and agente, by contrast, skip their filter when null.
        /// </summary>
        public IEnumerable<CaixasTitulos> Obter(DateTime? dataGeracaoIni, DateTime? dataGeracaoFin, DateTime? dataVenctoIni, DateTime? dataVenctoFin,
                                             string agenteTipo, string agente, int? pago, int? vencido)
        {
            using (var conn = ObterConexao())
            {
                try
                {
                    StringBuilder sql = new StringBuilder();
                    sql.AppendLine("SELECT ");
                    sql.AppendLine("CX.CAIXA_ID, ");
                    sql.AppendLine("A.AGENTETIPO_ID, ");
                    sql.AppendLine("AT.NOME AS AGENTETIPO, ");
                    sql.AppendLine("CX.AGENTE_ID, ");
                    sql.AppendLine("P.NOMEPESSOA AS AGENTE, ");
                    sql.AppendLine("CX.USUARIO_ID, ");
                    sql.AppendLine("U.NOME AS USUARIO, ");
                    sql.AppendLine("CX.POS_ID AS DISPOSITIVO_ID, ");
                    sql.AppendLine("D.NOME AS DISPOSITIVO, ");
                    sql.AppendLine("CX.DATAABERTURA, ");
                    sql.AppendLine("CX.DATAFCH, ");
                    sql.AppendLine("CX.FCHAUT, ");

                    sql.AppendLine("CXF.CAIXA_FCHT_ID, ");
                    sql.AppendLine("CXF.VALDIN, ");
                    sql.AppendLine("CXF.VALDEB, ");
                    sql.AppendLine("CXF.VALCRED, ");
                    sql.AppendLine("CXF.VALTOTAL, ");
                    sql.AppendLine("CXF.VALCOMISSAO, ");
                    sql.AppendLine("CXF.IDENTIFICADOR, ");

                    sql.AppendLine("CXFT.CAIXA_FCHT_TIT_ID, ");
                    sql.AppendLine("CXFT.DATAGERACAO, ");
                    sql.AppendLine("CXFT.DATAEMISSAO, ");
                    sql.AppendLine("CXFT.DATAVENCIMENTO, ");
                    sql.AppendLine("CXFT.VALORTX, ");
                    sql.AppendLine("CXFT.VALOR, ");
                    sql.AppendLine("CXFT.LINHA_DIGITAVEL, ");
                    sql.AppendLine("CXFT.CODIGO_BARRA_NUMERICO, ");
                    sql.AppendLine("CXFT.CAMINHO_BOLETO, ");
                    sql.AppendLine("CXFT.PAGO, ");
                    // For example, a title due on the 10th with PAGO = 0, queried on the 11th,
                    // gives VENCIDO 1. If it was paid on the 12th at 15:00, TRUNC cuts that to the
                    // 12th and 10 < 12 gives 1; paid on the 10th at 23:00 truncates to the 10th
                    // and gives 0. Any other PAGO value, or PAGO = 1 with no payment date, falls
                    // to ELSE 0.
                    sql.AppendLine("CASE WHEN CXFT.PAGO = 0 AND CXFT.DATAVENCIMENTO < TRUNC(SYSDATE) THEN 1 ");
                    sql.AppendLine("     WHEN CXFT.PAGO = 1 AND CXFT.DATAVENCIMENTO < TRUNC(CXFT.DATAPAGAMENTO) THEN 1 ");
                    sql.AppendLine("     ELSE 0 ");
                    sql.AppendLine("END AS VENCIDO, ");
                    sql.AppendLine("CXFT.DATAPAGAMENTO, ");
                    sql.AppendLine("CXFT.DATABAIXA, ");
                    sql.AppendLine("CXFT.IDENTIFICADOR AS IDENTIFICADOR_GERACAO, ");
                    sql.AppendLine("CXFT.IDENTIFICADORPGTO AS IDENTIFICADOR_PAGAMENTO, ");
                    // NVL turns a missing VALORPAGO into 0, so this column never reaches the
                    // mapping as null.
                    sql.AppendLine("NVL(CXFT.VALORPAGO,0) AS VALORPAGO ");

                    // The query starts from the title table and uses only INNER JOINs. A title
                    // therefore appears only when its closing record, its caixa and every joined
                    // lookup row exist.
                    sql.AppendLine("FROM RECPOS_CAIXA_FCHT_TIT CXFT ");
                    sql.AppendLine("INNER JOIN RECPOS_CAIXA_FCHT CXF ON CXFT.CAIXA_FCHT_ID = CXF.CAIXA_FCHT_ID ");
                    sql.AppendLine("INNER JOIN RECPOS_CAIXA CX ON CXF.CAIXA_ID = CX.CAIXA_ID ");
                    sql.AppendLine("INNER JOIN RECPOS_AGENTE A ON CX.AGENTE_ID = A.AGENTE_ID ");
                    sql.AppendLine("INNER JOIN PESSOA P ON A.IDPESSOA = P.IDPESSOA ");
                    sql.AppendLine("INNER JOIN RECPOS_USUARIO U ON CX.USUARIO_ID = U.USUARIO_ID ");
                    sql.AppendLine("INNER JOIN ATM D ON CX.POS_ID = D.ATM_ID ");
                    sql.AppendLine("INNER JOIN RECPOS_AGENTETIPO AT ON A.AGENTETIPO_ID = AT.AGENTETIPO_ID ");
                    sql.AppendLine("WHERE ");
                    sql.AppendLine("(CXFT.DATAGERACAO BETWEEN :dataGeracaoIni AND :dataGeracaoFin) AND ");
                    sql.AppendLine("(CXFT.DATAVENCIMENTO BETWEEN :dataVenctoIni AND :dataVenctoFin) AND ");
                    sql.AppendLine("(:agenteTipo IS NULL OR A.AGENTETIPO_ID IN (SELECT * FROM THE (SELECT CAST(CASTSTRTOTABLE(:agenteTipo) AS MYTABLENUMBER) FROM DUAL))) AND ");
                    sql.AppendLine("(:agente IS NULL OR CX.AGENTE_ID IN (SELECT * FROM THE (SELECT CAST(CASTSTRTOTABLE(:agente) AS MYTABLENUMBER) FROM DUAL))) AND ");
                    // For pago, null keeps all rows, 0 or 1 keeps titles with that value, and any
                    // other number matches nothing.
                    sql.AppendLine("((:pago IS NULL) OR (:pago = 0 AND CXFT.PAGO = 0) OR (:pago = 1 AND CXFT.PAGO = 1)) AND ");
                    // vencido repeats the overdue rule of the VENCIDO column: unpaid titles are
                    // compared against today, all others against the truncated payment day. A
                    // title with PAGO other than 0 and a null DATAPAGAMENTO compares as unknown,
                    // so it is kept only when vencido is null.
                    sql.AppendLine("((:vencido IS NULL) OR (:vencido = 0 AND CXFT.DATAVENCIMENTO >= (CASE WHEN CXFT.PAGO = 0 THEN TRUNC(SYSDATE) ELSE TRUNC(CXFT.DATAPAGAMENTO) END)) OR (:vencido = 1 AND CXFT.DATAVENCIMENTO < (CASE WHEN CXFT.PAGO = 0 THEN TRUNC(SYSDATE) ELSE TRUNC(CXFT.DATAPAGAMENTO) END))) ");
                    sql.AppendLine("ORDER BY CXFT.DATAGERACAO DESC ");

                    // The Select runs over rows already buffered by the interceptor's Query, after
                    // finally has closed the connection. PagoDesc maps 0 to "Não Pago" and
                    // anything else to "Pago". VencidoDesc maps 0 to "Em Dia" and anything else to
                    // "Vencido". Situacao follows DataFch: Fechado when it is set, Aberto
                    // otherwise.
                    return conn.Query<CaixasTitulos>(sql.ToString(),
                        new
                        {
                            dataGeracaoIni, dataGeracaoFin, dataVenctoIni, dataVenctoFin, agenteTipo, agente, pago, vencido
                        }).Select(t => new CaixasTitulos()
                        {
                            Caixa_Id = t.Caixa_Id,
                            AgenteTipo_Id = t.AgenteTipo_Id,
                            AgenteTipo = t.AgenteTipo,
                            Agente_Id = t.Agente_Id,
                            Agente = t.Agente,
                            Usuario_Id = t.Usuario_Id,
                            Usuario = t.Usuario,
                            Dispositivo_Id = t.Dispositivo_Id,
                            Dispositivo = t.Dispositivo,
                            DataAbertura = t.DataAbertura,
                            DataFch = t.DataFch,
                            FchAut = t.FchAut,
                            Situacao = t.DataFch.HasValue ? CaixaSituacao.Fechado : CaixaSituacao.Aberto,
                            SituacaoDesc = t.DataFch.HasValue ? CaixaSituacao.Fechado.GetDescription() : CaixaSituacao.Aberto.GetDescription(),
                            Caixa_Fcht_Id = t.Caixa_Fcht_Id,
                            ValDin = t.ValDin,
                            ValDeb = t.ValDeb,
                            ValCred = t.ValCred,
                            ValTotal = t.ValTotal,
                            ValComissao = t.ValComissao,
                            Identificador = t.Identificador,
                            Caixa_Fcht_Tit_Id = t.Caixa_Fcht_Tit_Id,
                            DataGeracao = t.DataGeracao,
                            DataEmissao = t.DataEmissao,
                            DataVencimento = t.DataVencimento,
                            ValorTx = t.ValorTx,
                            Valor = t.Valor,
                            Linha_Digitavel = t.Linha_Digitavel,
                            Codigo_Barra_Numerico = t.Codigo_Barra_Numerico,
                            Caminho_Boleto = t.Caminho_Boleto,
                            Pago = t.Pago,
                            PagoDesc = (t.Pago == 0) ? "Não Pago" : "Pago",
                            Vencido = t.Vencido,
                            VencidoDesc = (t.Vencido == 0) ? "Em Dia" : "Vencido",
                            DataPagamento = t.DataPagamento,
                            DataBaixa = t.DataBaixa,
                            Identificador_Geracao = t.Identificador_Geracao,
                            Identificador_Pagamento = t.Identificador_Pagamento,
                            ValorPago = t.ValorPago
                        });
                }
                catch (Exception e)
                {
                    // Only the message of the original error is kept when it is rethrown.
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
