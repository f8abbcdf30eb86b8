/*
 * Records refunds of ATM transactions in ATMTRANSACAO_REEMBOLSO, storing the refunded transaction
 * id, a transaction id, the time and the user. Incluir draws the key from
 * SEQ_ATMTRANSACAO_REEMBOLSO on its own connection, writes it onto the entity, inserts the row and
 * closes the connection in finally.
 */
using Dapper;
using ObroLor.Backoffice.Business.Contracts;
using ObroLor.Backoffice.Business;
using System.Data;
using System.Text;
using ObroLor.Backoffice.Business.Entities;

namespace ObroLor.Backoffice.Data.Repository
{
    public class TransacaoReembolsoRepository : RepositorioBase, ITransacaoReembolsoRepository
    {
        public void Incluir(TransacoesReembolso transacoesReembolso)
        {
            IDbConnection conexao = ObterConexao();
            try
            {
                transacoesReembolso.Transacao_Reembolso_Id = ObterProximoId(conexao);

                StringBuilder strInsert = new StringBuilder();
                strInsert.AppendLine(" INSERT INTO ATMTRANSACAO_REEMBOLSO (ATMTRANSACAO_REEMBOLSO_ID, ATMTRANSACAO_REEMBOLSADA_ID, ATMTRANSACAO_ID, DATAHORA, USUARIO_ID) VALUES ");
                // The parameter names follow the entity's Transacao_* properties rather than the
                // ATMTRANSACAO_* column names, because Dapper binds them from TransacoesReembolso
                // by property name.
                strInsert.AppendLine(" (:Transacao_Reembolso_Id, :Transacao_Reembolsada_Id, :Transacao_id, :DataHora, :Usuario_Id) ");

                conexao.Execute(strInsert.ToString(), transacoesReembolso);
            }
            finally
            {
                conexao.Close();
                conexao.Dispose();
            }
        }

        /// <summary>
        /// Uses the open connection passed in and leaves closing it to Incluir.
        /// </summary>
        private decimal ObterProximoId(IDbConnection conexao)
        {
            StringBuilder strSQL = new StringBuilder();
            strSQL.AppendFormat("SELECT SEQ_ATMTRANSACAO_REEMBOLSO.NEXTVAL FROM DUAL");
            return conexao.ExecuteScalar<decimal>(strSQL.ToString());
        }
    }
}
