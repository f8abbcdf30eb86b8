/*
 * Reads caixa rows from RECPOS_CAIXA in two ways: as a filtered list joined with agent, person,
 * user, device and agent type plus closing totals, or as one row with no DATAFCH for a given
 * agent, user and POS. Obter runs a fixed Oracle query whose optional filters are switched off by
 * null parameters. It then maps each row to a new Caixas whose Situacao depends on whether DATAFCH
 * is set. ObterCaixaAberto returns the first row without a DATAFCH for the given ids. Both methods
 * open their own connection and close it in finally.
 */
using Dapper;
using ObroLor.Backoffice.Business.Contracts;
using ObroLor.Backoffice.Business.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using ObroLor.Backoffice.Business.Enums;
using ObroLor.Backoffice.Core.Extension;

namespace ObroLor.Backoffice.Data.Repository
{
    public class CaixaRepository : RepositorioBase, ICaixaRepository
    {
        /// <summary>
        /// agente and usuario are strings passed to the database function CASTSTRTOTABLE and cast
        /// to MYTABLENUMBER; a null value turns that filter off. For situacao, null returns all
        /// rows, 0 returns only rows with no DATAFCH, 1 returns only rows with a DATAFCH, and any
        /// other value matches nothing.
        /// </summary>
        public IEnumerable<Caixas> Obter(DateTime dataAberturaIni, DateTime dataAberturaFin, string agente, string usuario, int? situacao)
        {
            using (var conn = ObterConexao())
            {
                try
                {
                    StringBuilder sql = new StringBuilder();
                    sql.AppendLine("SELECT CX.CAIXA_ID, ");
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
                    sql.AppendLine("CXF.IDENTIFICADOR ");
                    sql.AppendLine("FROM RECPOS_CAIXA CX ");
                    sql.AppendLine("INNER JOIN RECPOS_AGENTE A ON CX.AGENTE_ID = A.AGENTE_ID ");
                    sql.AppendLine("INNER JOIN PESSOA P ON A.IDPESSOA = P.IDPESSOA ");
                    sql.AppendLine("INNER JOIN RECPOS_USUARIO U ON CX.USUARIO_ID = U.USUARIO_ID ");
                    sql.AppendLine("INNER JOIN ATM D ON CX.POS_ID = D.ATM_ID ");
                    sql.AppendLine("INNER JOIN RECPOS_AGENTETIPO AT ON A.AGENTETIPO_ID = AT.AGENTETIPO_ID ");
                    // The LEFT JOIN keeps caixas that have no RECPOS_CAIXA_FCHT row; for those,
                    // CAIXA_FCHT_ID and the VAL* columns come back null. The INNER JOINs above
                    // drop any caixa whose agent, person, user, device or agent type row is
                    // missing.
                    sql.AppendLine("LEFT JOIN RECPOS_CAIXA_FCHT CXF ON CX.CAIXA_ID = CXF.CAIXA_ID ");
                    sql.AppendLine("WHERE (CX.DATAABERTURA BETWEEN :dataAberturaIni AND :dataAberturaFin) AND ");
                    sql.AppendLine("(:agente IS NULL OR CX.AGENTE_ID IN (SELECT * FROM THE (SELECT CAST(CASTSTRTOTABLE(:agente) AS MYTABLENUMBER) FROM DUAL))) AND ");
                    sql.AppendLine("(:usuario IS NULL OR CX.USUARIO_ID IN (SELECT * FROM THE (SELECT CAST(CASTSTRTOTABLE(:usuario) AS MYTABLENUMBER) FROM DUAL))) AND ");
                    // For example, situacao = 2 fails all three branches, so the query returns no
                    // rows.
                    sql.AppendLine("((:situacao IS NULL) OR (:situacao = 0 AND CX.DATAFCH IS NULL) OR (:situacao = 1 AND CX.DATAFCH IS NOT NULL)) ");
                    sql.AppendLine("ORDER BY CX.DATAABERTURA DESC ");

                    // Column aliases such as AGENTETIPO and DISPOSITIVO_ID match Caixas property
                    // names, so Dapper can map them. The Select then runs after the connection is
                    // closed, over rows the interceptor's Query has already buffered.
                    return conn.Query<Caixas>(sql.ToString(), new
                    {
                        dataAberturaIni, dataAberturaFin, agente, usuario, situacao
                    }).Select(t => new Caixas()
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
                        Identificador = t.Identificador
                    });
                }
                finally
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// This uses Dapper's QueryFirst, which throws when no row matches the three ids and
        /// returns only the first row when several match. There is no catch here, so that exception
        /// reaches the caller unchanged.
        /// </summary>
        public Caixas ObterCaixaAberto(decimal agenteId, decimal usuarioId, decimal posId)
        {
            using (var conn = ObterConexao())
            {
                try
                {
                    StringBuilder sql = new StringBuilder();
                    // DATAFCH IS NULL is what makes a row count as open. Only the listed columns
                    // are filled; the joined names and totals keep their default values.
                    sql.AppendLine("SELECT CAIXA_ID, AGENTE_ID, USUARIO_ID, POS_ID AS DISPOSITIVO_ID, DATAABERTURA, DATAFCH, FCHAUT FROM RECPOS_CAIXA WHERE " +
                        " DATAFCH IS NULL AND AGENTE_ID = :agenteId AND USUARIO_ID = :usuarioId AND POS_ID = :posId ");

                    return conn.QueryFirst<Caixas>(sql.ToString(), new
                    {
                        agenteId, usuarioId, posId
                    });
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
