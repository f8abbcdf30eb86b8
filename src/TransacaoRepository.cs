/*
 * Reads and writes transport-card recharge transactions in an Oracle database through Dapper,
 * across two sources: kiosk transactions in ATMTRANSACAO with their ATMTRANSACAO_CT card lines,
 * and app recharges in RECAPP_RECARGA with RECAPP_RECARGA_CT. The filtered search assembles one
 * SQL text at run time, picks one or both sources, adds refund and payment-method conditions, then
 * maps each row to TransacoesCT and fills the description fields from enum values. Insertion draws
 * the new id from SEQ_ATMTRANSACAO inside the same database transaction that writes both kiosk
 * rows. Every method takes its own connection from ObterConexao and closes and disposes it in a
 * finally block, so no connection state is kept between calls.
 */
using Dapper;
using ObroLor.Backoffice.Business.Contracts;
using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Business.Enums;
using ObroLor.Backoffice.Core.Extension;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace ObroLor.Backoffice.Data.Repository
{
    /// <summary>
    /// Implements ITransacaoRepository on RepositorioBase; the update methods Reembolsada and
    /// Cancelar touch only ATMTRANSACAO, so they change kiosk transactions and never app recharges.
    /// </summary>
    public class TransacaoRepository : RepositorioBase, ITransacaoRepository
    {
        #region Query
        /// <summary>
        /// Retorna as transações filtradas
        /// </summary>
        public IEnumerable<TransacoesCT> Obter(DateTime dataIni, DateTime dataFin, int? canal, string agenteTipo, string agente, string dispositivo, string caixa, string meioPagamento, int? situacao, int? reembolso)
        {
            // The connection is taken before the try, so if ObterConexao itself throws there is
            // nothing to close; on every later path the finally block releases it.
            IDbConnection conexao = ObterConexao();
            try
            {
                StringBuilder query = new StringBuilder();

                // The kiosk branch is included when no channel is given or the channel is WS_ATM.
                // Its select list fixes the column order the app branch must repeat, because UNION
                // ALL pairs columns by position and takes the column names from the first SELECT.
                if (!canal.HasValue || canal.Value == (int)TransacaoCanal.WS_ATM)
                {
                    query.AppendLine("SELECT ");
                    // The literal 1 tags the row's channel for the later Canal and CanalDesc
                    // mapping; the app branch uses 2 in the same position.
                    query.AppendLine("1 AS CANAL, ");
                    query.AppendLine("TR.ATMTRANSACAO_ID AS TRANSACAO_ID, ");
                    query.AppendLine("TR.DATA, ");
                    query.AppendLine("TR.ATM_ID AS DISPOSITIVO_ID, ");
                    query.AppendLine("D.NOME AS DISPOSITIVO, ");
                    query.AppendLine("D.TIPODISP, ");
                    query.AppendLine("TR.AGENTE_ID, ");
                    query.AppendLine("PAG.NOMEPESSOA AS AGENTE, ");
                    query.AppendLine("AG.AGENTETIPO_ID, ");
                    query.AppendLine("AGT.NOME AS AGENTETIPO, ");
                    query.AppendLine("TR.USUARIO_ID, ");
                    query.AppendLine("AGU.NOME AS USUARIO, ");
                    query.AppendLine("TR.CAIXA_ID, ");
                    // CAIXA is text, the opening date-time of the RECPOS_CAIXA record formatted as
                    // day/month/year hour:minute, and is null when the LEFT JOIN finds no matching
                    // cash register.
                    query.AppendLine("TO_CHAR(CX.DATAABERTURA,'DD/MM/YYYY HH24:MI') AS CAIXA, ");
                    query.AppendLine("TR.VALDIN, ");
                    query.AppendLine("TR.VALDEB, ");
                    query.AppendLine("TR.VALCRED, ");
                    query.AppendLine("TR.VALPIX, ");
                    // Kiosk transactions have no boleto amount, so a constant 0 keeps this column
                    // aligned with the app branch's VALBOLETO.
                    query.AppendLine("0 AS VALBOLETO, ");
                    // The total is the sum of the four stored amounts, for example VALDIN 10,
                    // VALDEB 0, VALCRED 5 and VALPIX 0 give 15.
                    query.AppendLine("TR.VALDIN + TR.VALDEB + TR.VALCRED + TR.VALPIX AS VALTRANSACAO, ");
                    query.AppendLine("TR.TIPO, ");
                    query.AppendLine("TR.SITUACAO, ");
                    // Builds a text key for the card line by joining the transaction id and the
                    // card number, for example id 1234 with CT_NUMERO 5678 gives 12345678, so two
                    // card lines of one transaction get different keys.
                    query.AppendLine("TO_CHAR(TRC.ATMTRANSACAO_ID) || TRC.CT_NUMERO AS Transacao_Ct_Id, ");
                    query.AppendLine("TRC.CT_NUMERO AS NUMEROCT, ");
                    query.AppendLine("TRC.VALOR AS VALCT, ");
                    query.AppendLine("TR.IDPARCEIRO AS PARCEIRO_ID, ");
                    query.AppendLine("TR.ATMCAIXA_ID, ");
                    query.AppendLine("TR.REEMBOLSADO, ");
                    // REEMBOLSO is derived from the existence of an ATMTRANSACAO_REEMBOLSO row and
                    // is separate from the REEMBOLSADO column that Reembolsada writes.
                    query.AppendLine("CASE WHEN TRR.ATMTRANSACAO_ID IS NOT NULL THEN 1 ELSE 0 END AS REEMBOLSO, ");
                    // The Pix record's INTEGRACAO_ID wins when present, then the TEF record's
                    // AUTORIZACAO, otherwise NSU is null.
                    query.AppendLine("CASE WHEN TR_PIX.ATMTRANSACAO_ID IS NOT NULL THEN TR_PIX.INTEGRACAO_ID ");
                    query.AppendLine("     WHEN TR_TEF.ATMTRANSACAO_ID IS NOT NULL THEN TR_TEF.AUTORIZACAO ");
                    query.AppendLine("     ELSE NULL END AS NSU, ");					
                    query.AppendLine("TR.CONCILIADO_ADIQ, ");
                    query.AppendLine("TR.ID_TRANSACAO_ADIQ, ");
                    query.AppendLine("TR.VALORTAXA_ADIQ ");
                    query.AppendLine("FROM ATMTRANSACAO TR ");
                    // The inner joins drop kiosk transactions lacking a card line or an ATM row,
                    // and a transaction with several card lines yields one row per line; the left
                    // joins keep rows without agent, user, cash register, refund, TEF or Pix data,
                    // leaving those columns null.
                    query.AppendLine("INNER JOIN ATMTRANSACAO_CT TRC ON TR.ATMTRANSACAO_ID = TRC.ATMTRANSACAO_ID ");
                    query.AppendLine("INNER JOIN ATM D ON TR.ATM_ID = D.ATM_ID ");
                    query.AppendLine("LEFT JOIN RECPOS_AGENTE AG ON TR.AGENTE_ID = AG.AGENTE_ID ");
                    query.AppendLine("LEFT JOIN PESSOA PAG ON AG.IDPESSOA = PAG.IDPESSOA ");
                    query.AppendLine("LEFT JOIN RECPOS_AGENTETIPO AGT ON AG.AGENTETIPO_ID = AGT.AGENTETIPO_ID ");
                    query.AppendLine("LEFT JOIN RECPOS_USUARIO AGU ON TR.USUARIO_ID = AGU.USUARIO_ID ");
                    query.AppendLine("LEFT JOIN RECPOS_CAIXA CX ON TR.CAIXA_ID = CX.CAIXA_ID ");
                    query.AppendLine("LEFT JOIN ATMTRANSACAO_REEMBOLSO TRR ON TR.ATMTRANSACAO_ID = TRR.ATMTRANSACAO_ID ");
                    query.AppendLine("LEFT JOIN ATMTRANSACAO_TEF TR_TEF ON TR.ATMTRANSACAO_ID = TR_TEF.ATMTRANSACAO_ID ");
                    query.AppendLine("LEFT JOIN ATMTRANSACAO_PIX TR_PIX ON TR.ATMTRANSACAO_ID = TR_PIX.ATMTRANSACAO_ID ");
                    // BETWEEN includes both limits and compares DATA with the values as passed, so
                    // a dataFin at midnight leaves out rows stored later on that day.
                    query.AppendLine("WHERE (TR.DATA BETWEEN :dataIni AND :dataFin) AND ");
                    // Each list filter is skipped when its parameter is null; otherwise the
                    // database function CASTSTRTOTABLE turns the string into a MYTABLENUMBER
                    // collection and the column must be one of its values. These four filters
                    // exist only in the kiosk branch.
                    query.AppendLine("(:agenteTipo IS NULL OR AG.AGENTETIPO_ID IN (SELECT * FROM THE (SELECT CAST(CASTSTRTOTABLE(:agenteTipo) AS MYTABLENUMBER) FROM DUAL))) AND ");
                    query.AppendLine("(:agente IS NULL OR TR.AGENTE_ID IN (SELECT * FROM THE (SELECT CAST(CASTSTRTOTABLE(:agente) AS MYTABLENUMBER) FROM DUAL))) AND ");
                    query.AppendLine("(:dispositivo IS NULL OR TR.ATM_ID IN (SELECT * FROM THE (SELECT CAST(CASTSTRTOTABLE(:dispositivo) AS MYTABLENUMBER) FROM DUAL))) AND ");
                    query.AppendLine("(:caixa IS NULL OR TR.CAIXA_ID IN (SELECT * FROM THE (SELECT CAST(CASTSTRTOTABLE(:caixa) AS MYTABLENUMBER) FROM DUAL))) AND ");
                    // The same situacao parameter is used twice; null disables the status filter.
                    query.AppendLine("(:situacao IS NULL OR TR.SITUACAO = :situacao) ");

                    // A null reembolso adds no condition; ComReembolso keeps only transactions
                    // with a refund row, and any other value keeps only those without one.
                    if (reembolso.HasValue)
                    {
                        if (reembolso.Value == (int)TransacaoReembolso.ComReembolso)
                        {
                            query.AppendLine(" AND (TRR.ATMTRANSACAO_ID IS NOT NULL) ");
                        }
                        else
                        {
                            query.AppendLine(" AND (TRR.ATMTRANSACAO_ID IS NULL) ");
                        }
                    }

                    // meioPagamento is searched as text for the decimal form of each MeioPagamento
                    // value; each match adds one condition, the first without a leading OR and the
                    // rest with it. A null string or no match leaves the builder empty and adds no
                    // filter.
                    StringBuilder meiosPagamento = new StringBuilder();
                    if (meioPagamento != null)
                    {
                        if (meioPagamento.Contains(((int)MeioPagamento.Dinheiro).ToString()))
                        {
                            meiosPagamento.Append("TR.VALDIN > 0 ");
                        }
                        if (meioPagamento.Contains(((int)MeioPagamento.Debito).ToString()))
                        {
                            if (meiosPagamento.Length == 0)
                            {
                                meiosPagamento.Append("TR.VALDEB > 0 ");
                            }
                            else
                            {
                                meiosPagamento.Append("OR TR.VALDEB > 0 ");
                            }
                        }
                        if (meioPagamento.Contains(((int)MeioPagamento.Credito).ToString()))
                        {
                            if (meiosPagamento.Length == 0)
                            {
                                meiosPagamento.Append("TR.VALCRED > 0 ");
                            }
                            else
                            {
                                meiosPagamento.Append("OR TR.VALCRED > 0 ");
                            }
                        }
                        if (meioPagamento.Contains(((int)MeioPagamento.Pix).ToString()))
                        {
                            if (meiosPagamento.Length == 0)
                            {
                                meiosPagamento.Append("TR.VALPIX > 0 ");
                            }
                            else
                            {
                                meiosPagamento.Append("OR TR.VALPIX > 0 ");
                            }
                        }
						if (meioPagamento.Contains(((int)MeioPagamento.Boleto).ToString()))
                        {
                            if (meiosPagamento.Length == 0)
                            {
                                meiosPagamento.Append("TR.VALPIX < 0 ");
                            }
                            else
                            {
                                meiosPagamento.Append("OR TR.VALPIX < 0 ");
                            }
                        }
                    }
                    // The group is wrapped in parentheses so its ORs stay inside the AND chain; it
                    // is appended without a newline, and the closing parenthesis still separates
                    // it from the UNION ALL or ORDER BY that follows.
                    if (meiosPagamento.Length > 0)
                    {
                        query.Append("AND (" + meiosPagamento.ToString() + ")");
                    }
                }
                // The app branch is included when no channel is given or the channel is APP.
                if (!canal.HasValue || canal.Value == (int)TransacaoCanal.APP)
                {
                    // UNION ALL is written only when both branches are present, that is when canal
                    // is null; with canal set to APP the app SELECT stands alone and names the
                    // columns itself. UNION ALL keeps every row without removing duplicates.
                    if (!canal.HasValue)
                    {
                        query.AppendLine("UNION ALL ");
                    }
                    query.AppendLine("SELECT ");
                    // App recharges have no ATM, agent or cash register, so constants 0 and empty
                    // text fill those positions; the client fills the device columns, and
                    // CLIENTE_ID also goes into TIPODISP, which the mapping later casts to
                    // DispositivoTipo for its description.
                    query.AppendLine("2 AS CANAL, ");
                    query.AppendLine("RR.RECARGA_ID AS TRANSACAO_ID, ");
                    query.AppendLine("RR.DATA_HORA AS DATA, ");
                    query.AppendLine("CL.CLIENTE_ID AS DISPOSITIVO_ID, ");
                    query.AppendLine("CL.NOME AS DISPOSITIVO, ");
                    query.AppendLine("CL.CLIENTE_ID AS TIPODISP, ");
                    query.AppendLine("0 AS AGENTE_ID, ");
                    query.AppendLine("'' AS AGENTE, ");
                    query.AppendLine("0 AS AGENTETIPO_ID, ");
                    query.AppendLine("'' AS AGENTETIPO, ");
                    query.AppendLine("RU.USUARIO_ID AS USUARIO_ID, ");
                    query.AppendLine("RU.NOME AS USUARIO, ");
                    query.AppendLine("0 AS CAIXA_ID, ");
                    // With no cash register for app rows, CAIXA holds the recharge's own date-time
                    // in the same text format as the kiosk branch.
                    query.AppendLine("TO_CHAR(RR.DATA_HORA, 'DD/MM/YYYY HH24:MI') AS CAIXA, ");
                    query.AppendLine("0 AS VALDIN, ");
                    query.AppendLine("0 AS VALDEB, ");
                    // The BOLETO code decides which amount receives TOTAL: 0 goes to VALCRED, 5 to
                    // VALPIX, 1 to VALBOLETO. For example BOLETO 5 with TOTAL 30 gives VALCRED 0,
                    // VALPIX 30, VALBOLETO 0 and VALTRANSACAO 30; any other code leaves all three
                    // at 0 while VALTRANSACAO still holds TOTAL.
                    query.AppendLine("CASE WHEN RR.BOLETO = 0 THEN RR.TOTAL ELSE 0 END AS VALCRED, ");
                    query.AppendLine("CASE WHEN RR.BOLETO = 5 THEN RR.TOTAL ELSE 0 END AS VALPIX, ");
                    query.AppendLine("CASE WHEN RR.BOLETO = 1 THEN RR.TOTAL ELSE 0 END AS VALBOLETO, ");
                    query.AppendLine("RR.TOTAL AS VALTRANSACAO, ");
                    // TIPO is fixed at 1 for every app row, and REEMBOLSADO and REEMBOLSO are
                    // fixed at 0, so the refund filter, applied only in the kiosk branch, never
                    // removes app rows.
                    query.AppendLine("1 AS TIPO, ");
                    query.AppendLine("RR.SITUACAO, ");
                    query.AppendLine("TO_CHAR(RRC.RECARGA_CT_ID) AS Transacao_Ct_Id, ");
                    query.AppendLine("RRC.CARTAO_TRANSPORTE AS NUMEROCT, ");
                    query.AppendLine("RRC.VALOR AS VALCT, ");
                    query.AppendLine("0 AS PARCEIRO_ID, ");
                    query.AppendLine("0 AS ATMCAIXA_ID, ");
                    query.AppendLine("0 AS REEMBOLSADO, ");
                    query.AppendLine("0 AS REEMBOLSO, ");
                    // NSU comes from the Pix record's INTEGRACAO_ID when there is one, otherwise
                    // from the recharge's AUTORIZACAO, otherwise null.
                    query.AppendLine("CASE WHEN RR_PIX.RECARGA_ID IS NOT NULL THEN RR_PIX.INTEGRACAO_ID ");
                    query.AppendLine("     WHEN RR.AUTORIZACAO IS NOT NULL THEN RR.AUTORIZACAO ");
                    query.AppendLine("     ELSE NULL END AS NSU, ");
                    query.AppendLine("RR.CONCILIADO_ADIQ, ");
                    query.AppendLine("RR.ID_TRANSACAO_ADIQ, ");
                    query.AppendLine("RR.VALORTAXA_ADIQ ");
                    query.AppendLine("FROM RECAPP_RECARGA RR ");
                    query.AppendLine("INNER JOIN RECAPP_RECARGA_CT RRC ON RR.RECARGA_ID = RRC.RECARGA_ID ");
                    query.AppendLine("INNER JOIN RECAPP_USUARIO RU ON RR.USUARIO_ID = RU.USUARIO_ID ");
                    query.AppendLine("INNER JOIN RECAPP_CLIENTE CL ON RR.CLIENTE_ID = CL.CLIENTE_ID ");
                    query.AppendLine("LEFT JOIN RECAPP_RECARGA_PIX RR_PIX ON RR.RECARGA_ID = RR_PIX.RECARGA_ID ");
                    // The app branch filters only by date range, status and payment method; the
                    // agent type, agent, device and cash register lists do not apply to it.
                    query.AppendLine("WHERE (RR.DATA_HORA BETWEEN :dataIni AND :dataFin) AND ");
                    query.AppendLine("(:situacao IS NULL OR RR.SITUACAO = :situacao) ");

                    // Builds the app branch's own payment conditions on the BOLETO code with the
                    // same OR assembly as the kiosk branch; Credito, Pix and Boleto map to codes
                    // 0, 5 and 1, the same codes used by the CASE columns above.
                    StringBuilder meiosPagamento = new StringBuilder();
                    if (meioPagamento != null)
                    {
                        if (meioPagamento.Contains(((int)MeioPagamento.Dinheiro).ToString()))
                        {
                            meiosPagamento.Append("RR.BOLETO < 0 ");
                        }
                        if (meioPagamento.Contains(((int)MeioPagamento.Debito).ToString()))
                        {
                            if (meiosPagamento.Length == 0)
                            {
                                meiosPagamento.Append("RR.BOLETO < 0 ");
                            }
                            else
                            {
                                meiosPagamento.Append("OR RR.BOLETO < 0 ");
                            }
                        }
                        if (meioPagamento.Contains(((int)MeioPagamento.Credito).ToString()))
                        {
                            if (meiosPagamento.Length == 0)
                            {
                                meiosPagamento.Append("RR.BOLETO = 0 ");
                            }
                            else
                            {
                                meiosPagamento.Append("OR RR.BOLETO = 0 ");
                            }
                        }
                        if (meioPagamento.Contains(((int)MeioPagamento.Pix).ToString()))
                        {
                            if (meiosPagamento.Length == 0)
                            {
                                meiosPagamento.Append("RR.BOLETO = 5 ");
                            }
                            else
                            {
                                meiosPagamento.Append("OR RR.BOLETO = 5 ");
                            }
                        }
                        if (meioPagamento.Contains(((int)MeioPagamento.Boleto).ToString()))
                        {
                            if (meiosPagamento.Length == 0)
                            {
                                meiosPagamento.Append("RR.BOLETO = 1 ");
                            }
                            else
                            {
                                meiosPagamento.Append("OR RR.BOLETO = 1 ");
                            }
                        }
                    }
                    if (meiosPagamento.Length > 0)
                    {
                        query.Append("AND (" + meiosPagamento.ToString() + ")");
                    }
                }

                // ORDER BY applies to the whole combined result and uses DATA, the name both
                // branches share, so the newest transactions come first.
                query.AppendLine("ORDER BY DATA DESC ");

                // The anonymous object's property names match the colon-prefixed names in the SQL
                // text. The projection copies each row and adds descriptions; the payment method
                // is the first positive amount in the order Dinheiro, Debito, Credito, Pix, else
                // Boleto. For example ValDin 0, ValDeb 12 and ValCred 8 give Debito, and an app
                // row with BOLETO 1 has all four amounts at 0 and so gives Boleto.
                return DapperInterceptor.Query<TransacoesCT>(conexao, query.ToString(), new { dataIni, dataFin, agenteTipo, agente, dispositivo, caixa, situacao }).Select(t => new TransacoesCT
                {
                    Canal = t.Canal,
                    CanalDesc = t.Canal.GetDescription(),
                    Transacao_Id = t.Transacao_Id,
                    Data = t.Data,
                    Dispositivo_Id = t.Dispositivo_Id,
                    Dispositivo = t.Dispositivo,
                    TipoDisp = t.TipoDisp,
                    TipoDispDesc = ((DispositivoTipo)t.TipoDisp).GetDescription(),
                    Agente_Id = t.Agente_Id,
                    Agente = t.Agente,
                    AgenteTipo_Id = t.AgenteTipo_Id,
                    AgenteTipo = t.AgenteTipo,
                    Usuario_Id = t.Usuario_Id,
                    Usuario = t.Usuario,
                    Caixa_Id = t.Caixa_Id,
                    Caixa = t.Caixa,
                    ValDin = t.ValDin,
                    ValDeb = t.ValDeb,
                    ValCred = t.ValCred,
                    ValPix = t.ValPix,
                    ValBoleto = t.ValBoleto,
                    ValTransacao = t.ValTransacao,
                    MeioPagamento = (t.ValDin > 0 ? MeioPagamento.Dinheiro : (t.ValDeb > 0 ? MeioPagamento.Debito : (t.ValCred > 0 ? MeioPagamento.Credito : (t.ValPix > 0 ? MeioPagamento.Pix : MeioPagamento.Boleto)))),
                    MeioPagamentoDesc = (t.ValDin > 0 ? MeioPagamento.Dinheiro : (t.ValDeb > 0 ? MeioPagamento.Debito : (t.ValCred > 0 ? MeioPagamento.Credito : (t.ValPix > 0 ? MeioPagamento.Pix : MeioPagamento.Boleto)))).GetDescription(),
                    Tipo = t.Tipo,
                    TipoDesc = ((TransacaoTipo)t.Tipo).GetDescription(),
                    Situacao = t.Situacao,
                    SituacaoDesc = ((TransacaoSituacao)t.Situacao).GetDescription(),
                    Transacao_Ct_Id = t.Transacao_Ct_Id,
                    NumeroCt = t.NumeroCt,
                    ValCt = t.ValCt,
                    Parceiro_Id = t.Parceiro_Id,
                    AtmCaixa_Id = t.AtmCaixa_Id,
                    Reembolsado = t.Reembolsado,
                    Reembolso = t.Reembolso,
                    Nsu = t.Nsu,
                    Conciliado_Adiq = t.Conciliado_Adiq,
                    Id_Transacao_Adiq = t.Id_Transacao_Adiq,
                    ValorTaxa_Adiq = t.ValorTaxa_Adiq,
                });
            }
            catch (Exception ex)
            {
                // Callers receive a plain Exception carrying the same message text, not the
                // original exception object or its type.
                throw new Exception(ex.Message);
            }
            finally
            {
                // Close and Dispose run on every path, including after an exception.
                conexao.Close();
                conexao.Dispose();
            }
        }

        #endregion
        #region Incluir

        /// <summary>
        /// Inclui a transação.
        /// </summary>
        public void Incluir(TransacoesCT transacao)
        {
            IDbConnection conexao = ObterConexao();
            // The transaction is started before the try so the catch block can roll back; the
            // sequence read and both inserts run inside it.
            IDbTransaction dbTransaction = conexao.BeginTransaction();

            try
            {
                // The new id is written into the caller's object so both inserts bind
                // :Transacao_Id from it and the caller sees the id after the call; it stays set
                // even when the inserts fail and are rolled back.
                transacao.Transacao_Id = ObterProximoId(conexao, dbTransaction);

                StringBuilder query = new StringBuilder();

                // Dapper binds each colon-prefixed name from the transacao property of the same
                // name. ERRO starts as NULL and is filled later by Cancelar; columns not listed,
                // such as REEMBOLSADO and the ADIQ columns, are left to the table's defaults.
                query.Append(" INSERT INTO ATMTRANSACAO (ATMTRANSACAO_ID, ATM_ID, ATMCAIXA_ID, DATA, VALDIN, VALDEB, VALCRED, VALPIX, TIPO, SITUACAO, IDPARCEIRO, TIPODISP, AGENTE_ID, USUARIO_ID, CAIXA_ID, ERRO) VALUES ");
                query.Append(" (:Transacao_Id, :Dispositivo_Id, :AtmCaixa_Id, :Data, :ValDin, :ValDeb, :ValCred, :ValPix, :Tipo, :Situacao, :Parceiro_Id, :TipoDisp, :Agente_Id, :Usuario_Id, :Caixa_Id, NULL)");
                conexao.Execute(query.ToString(), transacao, dbTransaction);

                // Clear reuses the builder for the second statement, which writes the single card
                // line this object carries, with NumeroCt and ValCt.
                query.Clear();

                query.Append("INSERT INTO ATMTRANSACAO_CT (ATMTRANSACAO_ID, CT_NUMERO, VALOR) VALUES (:Transacao_Id, :NumeroCt, :ValCt) ");

                conexao.Execute(query.ToString(), transacao, dbTransaction);

                // Commit runs only after both inserts succeed, so this method never leaves a
                // transaction row without its card line.
                dbTransaction.Commit();
            }
            catch
            {
                // Any failure, including the sequence read, undoes both inserts, and the bare
                // throw rethrows the original exception unchanged.
                dbTransaction.Rollback();
                throw;
            }
            finally
            {
                conexao.Close();
                conexao.Dispose();
            }
        }

        #endregion
        #region ObterProximoId

        /// <summary>
        /// Reads the next SEQ_ATMTRANSACAO value through DUAL inside the caller's transaction; an
        /// Oracle sequence value once taken is not given back when that transaction rolls back.
        /// AppendFormat with no arguments simply appends the text.
        /// </summary>
        private decimal ObterProximoId(IDbConnection conexao, IDbTransaction dbTransaction)
        {
            StringBuilder query = new StringBuilder();

            query.AppendFormat("SELECT SEQ_ATMTRANSACAO.NEXTVAL FROM DUAL");

            return conexao.ExecuteScalar<decimal>(query.ToString(), null, dbTransaction);
        }
        #endregion

        /// <summary>
        /// Loads one kiosk transaction by ATMTRANSACAO_ID. The query has no CANAL, VALBOLETO,
        /// REEMBOLSO or NSU column, so those properties keep their defaults, and CanalDesc is not
        /// filled. A transaction with several card lines returns whichever row the database yields
        /// first; with no catch block, exceptions reach the caller unchanged.
        /// </summary>
        public TransacoesCT Obter(decimal transacaoId)
        {
            IDbConnection conexao = ObterConexao();
            try
            {
                StringBuilder query = new StringBuilder();

                query.AppendLine("SELECT ");
                query.AppendLine("TR.ATMTRANSACAO_ID AS TRANSACAO_ID, ");
                query.AppendLine("TR.DATA, ");
                query.AppendLine("TR.ATM_ID AS DISPOSITIVO_ID, ");
                query.AppendLine("D.NOME AS DISPOSITIVO, ");
                query.AppendLine("D.TIPODISP, ");
                query.AppendLine("TR.AGENTE_ID, ");
                query.AppendLine("PAG.NOMEPESSOA AS AGENTE, ");
                query.AppendLine("AG.AGENTETIPO_ID, ");
                query.AppendLine("AGT.NOME AS AGENTETIPO, ");
                query.AppendLine("TR.USUARIO_ID, ");
                query.AppendLine("AGU.NOME AS USUARIO, ");
                query.AppendLine("TR.CAIXA_ID, ");
                query.AppendLine("TO_CHAR(CX.DATAABERTURA,'DD/MM/YYYY HH24:MI') AS CAIXA, ");
                query.AppendLine("TR.VALDIN, ");
                query.AppendLine("TR.VALDEB, ");
                query.AppendLine("TR.VALCRED, ");
                query.AppendLine("TR.VALPIX, ");
                query.AppendLine("TR.VALDIN + TR.VALDEB + TR.VALCRED + TR.VALPIX AS VALTRANSACAO, ");
                query.AppendLine("TR.TIPO, ");
                query.AppendLine("TR.SITUACAO, ");
                query.AppendLine("TO_CHAR(TRC.ATMTRANSACAO_ID) || TRC.CT_NUMERO AS Transacao_Ct_Id, ");
                query.AppendLine("TRC.CT_NUMERO AS NUMEROCT, ");
                query.AppendLine("TRC.VALOR AS VALCT, ");
                query.AppendLine("TR.IDPARCEIRO AS PARCEIRO_ID, ");
                query.AppendLine("TR.ATMCAIXA_ID, ");
                query.AppendLine("TR.REEMBOLSADO, ");
                query.AppendLine("TR.CONCILIADO_ADIQ, ");
                query.AppendLine("TR.ID_TRANSACAO_ADIQ, ");
                query.AppendLine("TR.VALORTAXA_ADIQ ");
                query.AppendLine("FROM ATMTRANSACAO TR ");
                query.AppendLine("INNER JOIN ATMTRANSACAO_CT TRC ON TR.ATMTRANSACAO_ID = TRC.ATMTRANSACAO_ID ");
                query.AppendLine("INNER JOIN ATM D ON TR.ATM_ID = D.ATM_ID ");
                query.AppendLine("LEFT JOIN RECPOS_AGENTE AG ON TR.AGENTE_ID = AG.AGENTE_ID ");
                query.AppendLine("LEFT JOIN PESSOA PAG ON AG.IDPESSOA = PAG.IDPESSOA ");
                query.AppendLine("LEFT JOIN RECPOS_AGENTETIPO AGT ON AG.AGENTETIPO_ID = AGT.AGENTETIPO_ID ");
                query.AppendLine("LEFT JOIN RECPOS_USUARIO AGU ON TR.USUARIO_ID = AGU.USUARIO_ID ");
                query.AppendLine("LEFT JOIN RECPOS_CAIXA CX ON TR.CAIXA_ID = CX.CAIXA_ID ");
                query.AppendLine("WHERE TR.ATMTRANSACAO_ID = :transacaoId ");
                
                // QueryFirstOrDefault returns null when no row matches, and that null is returned
                // as is.
                TransacoesCT entity = conexao.QueryFirstOrDefault<TransacoesCT>(query.ToString(), new { transacaoId });

                if (entity != null)
                {
                    entity.TipoDispDesc = ((DispositivoTipo)entity.TipoDisp).GetDescription();
                    // Without a boleto column the fallback here is Pix: a row whose first three
                    // amounts are all 0 is reported as Pix.
                    entity.MeioPagamento = (entity.ValDin > 0 ? MeioPagamento.Dinheiro : (entity.ValDeb > 0 ? MeioPagamento.Debito : (entity.ValCred > 0 ? MeioPagamento.Credito : MeioPagamento.Pix)));
                    entity.MeioPagamentoDesc = entity.MeioPagamento.GetDescription();
                    entity.TipoDesc = ((TransacaoTipo)entity.Tipo).GetDescription();
                    entity.SituacaoDesc = ((TransacaoSituacao)entity.Situacao).GetDescription();
                }

                return entity;
            }
            finally
            {
                conexao.Close();
                conexao.Dispose();
            }
        }

        #region Reembolsada
        /// <summary>
        /// Sets the REEMBOLSADO column of one kiosk transaction; an id with no row updates nothing
        /// and this code raises no error.
        /// </summary>
        public void Reembolsada(decimal transacaoId, bool reembolsada)
        {
            IDbConnection conexao = ObterConexao();
            try
            {
                StringBuilder query = new StringBuilder();
                query.Append(" UPDATE ATMTRANSACAO SET REEMBOLSADO = :reembolsada ");
                query.Append(" WHERE ATMTRANSACAO_ID = :transacaoId");

                // Convert.ToInt16 stores true as 1 and false as 0.
                DapperInterceptor.Execute(conexao, query.ToString(), new { transacaoId, reembolsada = Convert.ToInt16(reembolsada) });
            }
            finally
            {
                conexao.Close();
                conexao.Dispose();
            }
        }
        #endregion

        #region Cancelar
        /// <summary>
        /// Marks a kiosk transaction with the Erro status and keeps the reason in ERRO. App
        /// recharges are not affected.
        /// </summary>
        public void Cancelar(decimal transacaoId, string motivo)
        {
            IDbConnection conexao = ObterConexao();
            try
            {
                // The enum is cast to int so the status is bound as a number in the SITUACAO
                // column.
                int situacaoErro = (int)TransacaoSituacao.Erro;
                StringBuilder query = new StringBuilder();
                query.Append(" UPDATE ATMTRANSACAO SET SITUACAO = :situacaoErro, ERRO = :motivo ");
                query.Append(" WHERE ATMTRANSACAO_ID = :transacaoId");

                // The status and the reason are written in one statement, so both change together;
                // an unknown id changes nothing.
                DapperInterceptor.Execute(conexao, query.ToString(), new { transacaoId, situacaoErro, motivo });
            }
            finally
            {
                conexao.Close();
                conexao.Dispose();
            }
        }
        #endregion

        /// <summary>
        /// Looks up one transaction by ID_TRANSACAO_ADIQ in both kiosk and app tables. The query
        /// has no ORDER BY, so when rows match in both, which one comes first is not fixed by this
        /// code. The select list has no REEMBOLSO or NSU column, so those properties keep their
        /// defaults.
        /// </summary>
        public TransacoesCT ObterByIdTransacaoAdiq(string idTransacaoAdiq)
        {
            IDbConnection conexao = ObterConexao();
            try
            {
                StringBuilder query = new StringBuilder();

                query.AppendLine("SELECT ");
                query.AppendLine("1 AS CANAL, ");
                query.AppendLine("TR.ATMTRANSACAO_ID AS TRANSACAO_ID, ");
                query.AppendLine("TR.DATA, ");
                query.AppendLine("TR.ATM_ID AS DISPOSITIVO_ID, ");
                query.AppendLine("D.NOME AS DISPOSITIVO, ");
                query.AppendLine("D.TIPODISP, ");
                query.AppendLine("TR.AGENTE_ID, ");
                query.AppendLine("PAG.NOMEPESSOA AS AGENTE, ");
                query.AppendLine("AG.AGENTETIPO_ID, ");
                query.AppendLine("AGT.NOME AS AGENTETIPO, ");
                query.AppendLine("TR.USUARIO_ID, ");
                query.AppendLine("AGU.NOME AS USUARIO, ");
                query.AppendLine("TR.CAIXA_ID, ");
                query.AppendLine("TO_CHAR(CX.DATAABERTURA,'DD/MM/YYYY HH24:MI') AS CAIXA, ");
                query.AppendLine("TR.VALDIN, ");
                query.AppendLine("TR.VALDEB, ");
                query.AppendLine("TR.VALCRED, ");
                query.AppendLine("TR.VALPIX, ");
                query.AppendLine("0 AS VALBOLETO, ");
                query.AppendLine("TR.VALDIN + TR.VALDEB + TR.VALCRED + TR.VALPIX AS VALTRANSACAO, ");
                query.AppendLine("TR.TIPO, ");
                query.AppendLine("TR.SITUACAO, ");
                query.AppendLine("TO_CHAR(TRC.ATMTRANSACAO_ID) || TRC.CT_NUMERO AS Transacao_Ct_Id, ");
                query.AppendLine("TRC.CT_NUMERO AS NUMEROCT, ");
                query.AppendLine("TRC.VALOR AS VALCT, ");
                query.AppendLine("TR.IDPARCEIRO AS PARCEIRO_ID, ");
                query.AppendLine("TR.ATMCAIXA_ID, ");
                query.AppendLine("TR.REEMBOLSADO, ");
                query.AppendLine("TR.CONCILIADO_ADIQ, ");
                query.AppendLine("TR.ID_TRANSACAO_ADIQ, ");
                query.AppendLine("TR.VALORTAXA_ADIQ ");
                query.AppendLine("FROM ATMTRANSACAO TR ");
                query.AppendLine("INNER JOIN ATMTRANSACAO_CT TRC ON TR.ATMTRANSACAO_ID = TRC.ATMTRANSACAO_ID ");
                query.AppendLine("INNER JOIN ATM D ON TR.ATM_ID = D.ATM_ID ");
                query.AppendLine("LEFT JOIN RECPOS_AGENTE AG ON TR.AGENTE_ID = AG.AGENTE_ID ");
                query.AppendLine("LEFT JOIN PESSOA PAG ON AG.IDPESSOA = PAG.IDPESSOA ");
                query.AppendLine("LEFT JOIN RECPOS_AGENTETIPO AGT ON AG.AGENTETIPO_ID = AGT.AGENTETIPO_ID ");
                query.AppendLine("LEFT JOIN RECPOS_USUARIO AGU ON TR.USUARIO_ID = AGU.USUARIO_ID ");
                query.AppendLine("LEFT JOIN RECPOS_CAIXA CX ON TR.CAIXA_ID = CX.CAIXA_ID ");
                query.AppendLine("WHERE TR.ID_TRANSACAO_ADIQ = :idTransacaoAdiq ");
                query.AppendLine("UNION ALL ");
                query.AppendLine("SELECT ");
                // This branch repeats the app column layout of the filtered search minus REEMBOLSO
                // and NSU, so both SELECTs here have the same column count and order.
                query.AppendLine("2 AS CANAL, ");
                query.AppendLine("RR.RECARGA_ID AS TRANSACAO_ID, ");
                query.AppendLine("RR.DATA_HORA AS DATA, ");
                query.AppendLine("CL.CLIENTE_ID AS DISPOSITIVO_ID, ");
                query.AppendLine("CL.NOME AS DISPOSITIVO, ");
                query.AppendLine("CL.CLIENTE_ID AS TIPODISP, ");
                query.AppendLine("0 AS AGENTE_ID, ");
                query.AppendLine("'' AS AGENTE, ");
                query.AppendLine("0 AS AGENTETIPO_ID, ");
                query.AppendLine("'' AS AGENTETIPO, ");
                query.AppendLine("RU.USUARIO_ID AS USUARIO_ID, ");
                query.AppendLine("RU.NOME AS USUARIO, ");
                query.AppendLine("0 AS CAIXA_ID, ");
                query.AppendLine("TO_CHAR(RR.DATA_HORA, 'DD/MM/YYYY HH24:MI') AS CAIXA, ");
                query.AppendLine("0 AS VALDIN, ");
                query.AppendLine("0 AS VALDEB, ");
                query.AppendLine("CASE WHEN RR.BOLETO = 0 THEN RR.TOTAL ELSE 0 END AS VALCRED, ");
                query.AppendLine("CASE WHEN RR.BOLETO = 5 THEN RR.TOTAL ELSE 0 END AS VALPIX, ");
                query.AppendLine("CASE WHEN RR.BOLETO = 1 THEN RR.TOTAL ELSE 0 END AS VALBOLETO, ");
                query.AppendLine("RR.TOTAL AS VALTRANSACAO, ");
                query.AppendLine("1 AS TIPO, ");
                query.AppendLine("RR.SITUACAO, ");
                query.AppendLine("TO_CHAR(RRC.RECARGA_CT_ID) AS Transacao_Ct_Id, ");
                query.AppendLine("RRC.CARTAO_TRANSPORTE AS NUMEROCT, ");
                query.AppendLine("RRC.VALOR AS VALCT, ");
                query.AppendLine("0 AS PARCEIRO_ID, ");
                query.AppendLine("0 AS ATMCAIXA_ID, ");
                query.AppendLine("0 AS REEMBOLSADO, ");
                query.AppendLine("RR.CONCILIADO_ADIQ, ");
                query.AppendLine("RR.ID_TRANSACAO_ADIQ, ");
                query.AppendLine("RR.VALORTAXA_ADIQ ");
                query.AppendLine("FROM RECAPP_RECARGA RR ");
                query.AppendLine("INNER JOIN RECAPP_RECARGA_CT RRC ON RR.RECARGA_ID = RRC.RECARGA_ID ");
                query.AppendLine("INNER JOIN RECAPP_USUARIO RU ON RR.USUARIO_ID = RU.USUARIO_ID ");
                query.AppendLine("INNER JOIN RECAPP_CLIENTE CL ON RR.CLIENTE_ID = CL.CLIENTE_ID ");
                query.AppendLine("LEFT JOIN RECAPP_RECARGA_PIX RR_PIX ON RR.RECARGA_ID = RR_PIX.RECARGA_ID ");
                query.AppendLine("WHERE RR.ID_TRANSACAO_ADIQ = :idTransacaoAdiq ");

                // The same parameter feeds both branches' WHERE clauses; null is returned when
                // neither table has a match.
                TransacoesCT entity = conexao.QueryFirstOrDefault<TransacoesCT>(query.ToString(), new { idTransacaoAdiq });

                if (entity != null)
                {
                    entity.TipoDispDesc = ((DispositivoTipo)entity.TipoDisp).GetDescription();
                    // Uses the same payment priority as the filtered search, ending in Boleto,
                    // because this query does carry VALBOLETO.
                    entity.MeioPagamento = (entity.ValDin > 0 ? MeioPagamento.Dinheiro : (entity.ValDeb > 0 ? MeioPagamento.Debito : (entity.ValCred > 0 ? MeioPagamento.Credito : (entity.ValPix > 0 ? MeioPagamento.Pix : MeioPagamento.Boleto))));
                    entity.MeioPagamentoDesc = entity.MeioPagamento.GetDescription();
                    entity.TipoDesc = ((TransacaoTipo)entity.Tipo).GetDescription();
                    entity.SituacaoDesc = ((TransacaoSituacao)entity.Situacao).GetDescription();
                }

                return entity;
            }
            finally
            {
                conexao.Close();
                conexao.Dispose();
            }
        }

        /// <summary>
        /// Returns true when at least one kiosk transaction or app recharge has the given
        /// ID_TRANSACAO_ADIQ. Only the id column is read, and the rows are used only for the Any
        /// check. A null argument makes both comparisons with NULL, which SQL never treats as true,
        /// so the result is false.
        /// </summary>
        public bool ByIdTransacaoAdiq(string idTransacaoAdiq)
        {
            IDbConnection conexao = ObterConexao();
            try
            {
                StringBuilder query = new StringBuilder();

                query.AppendLine("SELECT ");
                query.AppendLine("TR.ATMTRANSACAO_ID AS TRANSACAO_ID ");
                query.AppendLine("FROM ATMTRANSACAO TR ");
                query.AppendLine("WHERE TR.ID_TRANSACAO_ADIQ = :idTransacaoAdiq ");
                query.AppendLine("UNION ALL ");
                query.AppendLine("SELECT ");
                query.AppendLine("RR.RECARGA_ID AS TRANSACAO_ID ");
                query.AppendLine("FROM RECAPP_RECARGA RR ");
                query.AppendLine("WHERE RR.ID_TRANSACAO_ADIQ = :idTransacaoAdiq ");

                return conexao.Query(query.ToString(), new { idTransacaoAdiq }).Any();
            }
            finally
            {
                conexao.Close();
                conexao.Dispose();
            }
        }
    }
}
