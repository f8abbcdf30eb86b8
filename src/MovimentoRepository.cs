/*
 * Records and reads agent movements in RECPOS_MOV on an Oracle database through Dapper. Incluir
 * draws two sequence values, each on its own short-lived connection, writes them onto the entity
 * and then inserts it. Obter lists an agent's movements in a date range, with the debit or credit
 * amount also placed in a signed column. ObterSaldoInicial sums everything before a date using the
 * same signs, so the opening balance plus the period's ValorC and ValorD gives the closing
 * balance. Every method opens a connection from the base class and closes and disposes it in
 * finally.
 */
using Dapper;
using ObroLor.Backoffice.Business.Contracts;
using ObroLor.Backoffice.Business.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace ObroLor.Backoffice.Data.Repository
{
    public class MovimentoRepository : RepositorioBase, IMovimentoRepository
    {
        public void Incluir(Movimentos movimento)
        {
            // This connection stays open while each of the two key lookups opens and closes a
            // connection of its own, so three connections are in use during one call.
            IDbConnection conexao = ObterConexao();
            try
            {
                // Both keys are written onto the passed object before the insert, so the caller
                // can read Mov_Id and Identificador afterwards; they stay set even if the insert
                // then fails.
                movimento.Mov_Id = this.ObterProximoId();
                movimento.Identificador = this.ObterProximoIdentificador();
                // POS_ID is filled from the entity's Dispositivo_Id, and Obter aliases the column
                // back to DISPOSITIVO_ID when reading.
                string sSQL = "INSERT INTO RECPOS_MOV (MOV_ID, MOVTIPO_ID, AGENTE_ID, DATAMOV, DATALANC, DC, VALOR, IDENTIFICADOR, " +
                              "HISTORICO, CAIXA_FCHT_ID, CAIXA_FCHT_TIT_ID, CONSOLIDADO, POS_ID) VALUES " +
                              "(:MOV_ID, :MOVTIPO_ID, :AGENTE_ID, :DATAMOV, :DATALANC, :DC, :VALOR, :IDENTIFICADOR, " +
                              ":HISTORICO, :CAIXA_FCHT_ID, :CAIXA_FCHT_TIT_ID, :CONSOLIDADO, :DISPOSITIVO_ID)";
                conexao.Execute(sSQL, new
                {
                    Mov_Id = movimento.Mov_Id,
                    MovTipo_Id = movimento.MovTipo_Id,
                    Agente_Id = movimento.Agente_Id,
                    DataMov = movimento.DataMov,
                    DataLanc = movimento.DataLanc,
                    DC = movimento.DC,
                    Valor = movimento.Valor,
                    Identificador = movimento.Identificador,
                    Historico = movimento.Historico,
                    Caixa_Fcht_Id = movimento.Caixa_Fcht_Id,
                    Caixa_Fcht_Tit_Id = movimento.Caixa_Fcht_Tit_Id,
                    Consolidado = movimento.Consolidado,
                    Dispositivo_Id = movimento.Dispositivo_Id
                });
            }
            catch (Exception ex)
            {
                // Any failure, including one already rethrown by a sequence lookup, reaches the
                // caller as a plain Exception that carries only the original message.
                throw new Exception(ex.Message);
            }
            finally
            {
                conexao.Close();
                conexao.Dispose();
            }
        }

        /// <summary>
        /// Advances the Oracle sequence RECPOS_MOV_ID and returns the new value, which the alias
        /// maps onto Sequencia.Proximo_Id. DUAL yields exactly one row, so First finds it. Each
        /// call consumes a value whether or not the insert succeeds.
        /// </summary>
        private decimal ObterProximoId()
        {
            IDbConnection conexao = ObterConexao();
            try
            {
                string sSQL = "SELECT RECPOS_MOV_ID.NEXTVAL as Proximo_Id FROM DUAL";
                var resultado = conexao.Query<Sequencia>(sSQL).First();
                return resultado.Proximo_Id;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                conexao.Close();
                conexao.Dispose();
            }
        }

        /// <summary>
        /// Same steps as ObterProximoId but on the separate RECPOS_MOV_IDENTIFICADOR sequence, so
        /// Identificador numbering advances independently of Mov_Id.
        /// </summary>
        private decimal ObterProximoIdentificador()
        {
            IDbConnection conexao = ObterConexao();
            try
            {
                string sSQL = "SELECT RECPOS_MOV_IDENTIFICADOR.NEXTVAL as Proximo_Id FROM DUAL";
                var resultado = conexao.Query<Sequencia>(sSQL).First();
                return resultado.Proximo_Id;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                conexao.Close();
                conexao.Dispose();
            }
        }

        /// <summary>
        /// Returns one agent's movements together with the movement type description and the
        /// agent's person name. The three INNER JOINs drop any movement whose type, agent or person
        /// row is missing.
        /// </summary>
        public IEnumerable<Movimentos> Obter(DateTime dataIni, DateTime dataFin, decimal idAgente)
        {
            IDbConnection conexao = ObterConexao();
            try
            {
                StringBuilder sSQL = new StringBuilder();
                sSQL.AppendLine("SELECT ");
                sSQL.AppendLine("M.MOV_ID, ");
                sSQL.AppendLine("M.MOVTIPO_ID, ");
                sSQL.AppendLine("MT.DESCRICAO AS MOVTIPO, ");
                sSQL.AppendLine("M.AGENTE_ID, ");
                sSQL.AppendLine("P.NOMEPESSOA AS AGENTE, ");
                sSQL.AppendLine("M.DATAMOV, ");
                sSQL.AppendLine("M.DATALANC, ");
                sSQL.AppendLine("M.DC, ");
                sSQL.AppendLine("M.VALOR, ");
                sSQL.AppendLine("M.IDENTIFICADOR, ");
                sSQL.AppendLine("M.HISTORICO, ");
                sSQL.AppendLine("M.CAIXA_FCHT_ID, ");
                sSQL.AppendLine("M.CAIXA_FCHT_TIT_ID, ");
                sSQL.AppendLine("M.CONSOLIDADO, ");
                sSQL.AppendLine("M.POS_ID as DISPOSITIVO_ID ");
                sSQL.AppendLine("FROM RECPOS_MOV M ");
                sSQL.AppendLine("INNER JOIN RECPOS_MOVTIPO MT ON M.MOVTIPO_ID = MT.MOVTIPO_ID ");
                sSQL.AppendLine("INNER JOIN RECPOS_AGENTE AG ON M.AGENTE_ID = AG.AGENTE_ID ");
                sSQL.AppendLine("INNER JOIN PESSOA P ON AG.IDPESSOA = P.IDPESSOA ");
                // BETWEEN includes both bounds and compares DATAMOV in full, including any time
                // part.
                sSQL.AppendLine("WHERE (M.DATAMOV BETWEEN :dataIni AND :dataFin) AND ");
                sSQL.AppendLine("(M.AGENTE_ID = :idAgente) ");
                // Sorting by date and then by Mov_Id keeps movements on the same date in Mov_Id
                // order on every call.
                sSQL.AppendLine("ORDER BY M.DATAMOV, M.MOV_ID ");

                // ValorD is stored negative and ValorC positive, so summing both gives the net; a
                // DC value other than "C" or "D" sets both to 0. Example: debit 50 gives ValorD
                // -50, ValorC 0. The Select is lazy and runs only when the caller enumerates the
                // result.
                return conexao.Query<Movimentos>(sSQL.ToString(), new
                {
                    dataIni = dataIni,
                    dataFin = dataFin,
                    idAgente = idAgente
                }).Select(t => new Movimentos()
                {
                    Mov_Id = t.Mov_Id,
                    MovTipo_Id = t.MovTipo_Id,
                    MovTipo = t.MovTipo,
                    Agente_Id = t.Agente_Id,
                    Agente = t.Agente,
                    DataMov = t.DataMov,
                    DataLanc = t.DataLanc,
                    DC = t.DC,
                    Valor = t.Valor,
                    ValorD = t.DC == "D" ? t.Valor * -1 : 0,
                    ValorC = t.DC == "C" ? t.Valor : 0,
                    Identificador = t.Identificador,
                    Historico = t.Historico,
                    Caixa_Fcht_Id = t.Caixa_Fcht_Id,
                    Caixa_Fcht_Tit_Id = t.Caixa_Fcht_Tit_Id,
                    Consolidado = t.Consolidado,
                    Dispositivo_Id = t.Dispositivo_Id
                });
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                conexao.Close();
                conexao.Dispose();
            }
        }

        /// <summary>
        /// Computes an agent's balance from every movement dated strictly before data, with credits
        /// counted positive and debits negative. Rows whose DC is neither 'C' nor 'D' are not
        /// counted, which matches the zeroed columns in Obter.
        /// </summary>
        public decimal ObterSaldoInicial(DateTime data, decimal idAgente)
        {
            IDbConnection conexao = ObterConexao();
            try
            {
                StringBuilder query = new StringBuilder();
                query.AppendLine("SELECT ");
                // Example: credits of 100 and 30 and a debit of 50 give CREDITO 130 and DEBITO
                // -50, so the result is 80.
                query.AppendLine("SUM(CREDITO) + SUM(DEBITO) AS ValorSaldoInicial ");
                query.AppendLine("FROM ");
                query.AppendLine("( ");
                // Each half of the UNION ALL is an aggregate without GROUP BY, so it returns one
                // row even with no matches. NVL turns an empty half into 0, so an agent with no
                // earlier movements gets 0 rather than null.
                query.AppendLine("  SELECT NVL(SUM(M.VALOR), 0) AS CREDITO, 0 AS DEBITO ");
                query.AppendLine("  FROM RECPOS_MOV M ");
                query.AppendLine("  WHERE M.DATAMOV < :data AND M.AGENTE_ID = :idAgente AND M.DC = 'C' ");
                query.AppendLine("  UNION ALL ");
                query.AppendLine("  SELECT 0 AS CREDITO, NVL(SUM(M.VALOR) * -1, 0) AS DEBITO ");
                query.AppendLine("  FROM RECPOS_MOV M ");
                query.AppendLine("  WHERE M.DATAMOV < :data AND M.AGENTE_ID = :idAgente AND M.DC = 'D' ");
                query.AppendLine(") ");

                var resultado = conexao.Query<SaldoInicial>(query.ToString(), new
                {
                    data = data,
                    idAgente = idAgente,
                }).First();

                // The outer aggregate always yields one row, so First finds it.
                return resultado.ValorSaldoInicial;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                conexao.Close();
                conexao.Dispose();
            }
        }
    }
}
