/*
 * Builds the dashboard's device list: one row per ATM with SITUACAO = 1, holding its BOBINA
 * settings and alert flags plus the time of its latest ATMTRANSACAO. The column aliases name
 * DashboardDispositivoDto properties directly, so the query result is returned without further
 * mapping.
 */
using Dapper;
using ObroLor.Backoffice.Business.Contracts;
using ObroLor.Backoffice.Business.Dtos;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ObroLor.Backoffice.Data.Repository
{
    public class DashboardRepository : RepositorioBase, IDashboardRepository
    {
        public IEnumerable<DashboardDispositivoDto> DadosDispositivos()
        {
            using (var conn = ObterConexao())
            {
                try
                {
                    StringBuilder sql = new StringBuilder();

                    sql.Append(" SELECT A.ATM_ID DispositivoId,");
                    sql.Append("     A.NOME Descricao,");
                    sql.Append("     A.TIPODISP TipoDisp,");
                    sql.Append("     A.SERIAL Serial,");
                    sql.Append("     A.PERC_ALERTA_BOBINA PercentualAlertaBobina,");
                    sql.Append("     A.TAMANHO_BOBINA TamanhoBobina,");
                    sql.Append("     A.CONT_BOBINA ContagemBobina,");
                    sql.Append("     A.ALERTA_BOBINA_1 AlertaBobinaAcabando,");
                    sql.Append("     A.ALERTA_BOBINA_FIM AlertaBobinaAcabou,");
                    sql.Append("     A.USUARIOAUT_ID UsuarioAutonomo_Id, ");
                    sql.Append("     MAX(AT.DATA) DataHoraUltimaTransacao");
                    sql.Append(" FROM ATM A");
                    // The LEFT JOIN keeps devices that have no transactions; for them,
                    // MAX(AT.DATA) is null.
                    sql.Append(" LEFT JOIN ATMTRANSACAO AT ON AT.ATM_ID = A.ATM_ID");
                    sql.Append(" WHERE A.SITUACAO = 1");
                    // Every selected column that is not aggregated is listed here, which Oracle
                    // requires when MAX is used. Adding a selected column means adding it to this
                    // list too.
                    sql.Append(" GROUP BY");
                    sql.Append("     A.ATM_ID,");
                    sql.Append("     A.NOME,");
                    sql.Append("     A.TIPODISP,");
                    sql.Append("     A.SERIAL,");
                    sql.Append("     A.PERC_ALERTA_BOBINA,");
                    sql.Append("     A.TAMANHO_BOBINA,");
                    sql.Append("     A.CONT_BOBINA,");
                    sql.Append("     A.ALERTA_BOBINA_1,");
                    sql.Append("     A.ALERTA_BOBINA_FIM,");
                    sql.Append("     A.USUARIOAUT_ID");

                    // There is no catch here, so failures arrive as the interceptor's rethrown
                    // exception. The buffered result stays usable after finally closes the
                    // connection.
                    return conn.Query<DashboardDispositivoDto>(sql.ToString());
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
