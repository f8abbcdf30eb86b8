/*
 * Persists and loads device rows in the ATM table through Dapper, and maps database column names
 * to Dispositivos properties. Incluir and Alterar pass the whole entity as the parameter object,
 * so each :Name placeholder must match a property name. The three read methods repeat one SELECT,
 * which aliases every column to its property and adds the municipality name and the autonomous
 * user's name. Every method opens and disposes its own connection, and Incluir draws its id on a
 * second connection before inserting. No method here catches exceptions, so provider errors reach
 * callers unchanged.
 */
using Dapper;
using ObroLor.Backoffice.Business.Contracts;
using ObroLor.Backoffice.Business.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ObroLor.Backoffice.Data.Repository
{
    public class DispositivoRepository : RepositorioBase, IDispositivoRepository
    {
        /// <summary>
        /// Overwrites Dispositivo_Id on the caller's entity before inserting, so the object carries
        /// its new key after a successful call. If the insert fails, the entity keeps an id that no
        /// row holds.
        /// </summary>
        public void Incluir(Dispositivos dispositivo)
        {
            using (var connection = ObterConexao())
            {
                // The id is drawn from the SEQ_ATM sequence, so two inserts running at once never
                // share one.
                dispositivo.Dispositivo_Id = ObterProximoId();

                // The column list and the VALUES list are parallel, so the nth column receives the
                // nth placeholder. A new column needs an entry in both lists at the same position.
                StringBuilder sql = new StringBuilder();

                sql.Append("INSERT INTO ATM ( ");
                // ATM_ID is filled from Dispositivo_Id, which was just set from the sequence.
                sql.Append("ATM_ID, ");                           
                sql.Append("NOME, ");
                sql.Append("IDPAIS, ");
                sql.Append("UF, ");
                sql.Append("IDMUNICIPIO, ");
                sql.Append("LOGRADOURO, ");
                sql.Append("NUMERO, ");
                sql.Append("BAIRRO, ");
                sql.Append("COMPLEMENTO, ");
                sql.Append("CEP, ");
                sql.Append("LAT, ");
                sql.Append("LNG, ");
                sql.Append("SERIAL, ");
                sql.Append("IDPARCEIRO, ");
                sql.Append("IDUSUARIO, ");
                sql.Append("RECDIN, ");
                sql.Append("RECDEB, ");
                sql.Append("RECCRED, ");
                sql.Append("VALMINSANGRIA, ");
                sql.Append("SITUACAO, ");
                sql.Append("VALMAXSANGRIA, ");
                sql.Append("RECDINCEL, ");
                sql.Append("RECDEBCEL, ");
                sql.Append("RECCREDCEL, ");
                sql.Append("TIPODISP, ");
                sql.Append("INTEGRADORTEF, ");
                sql.Append("POSTELASEMPRELIGADA, ");
                sql.Append("POSRECIBOCLIENTE, ");
                sql.Append("USUARIOAUT_ID, ");
                sql.Append("RECPIX, ");
                sql.Append("TEMPO_SESSAO, ");
                sql.Append("TAMANHO_BOBINA, ");
                sql.Append("SUPORTE_CELULAR, ");
                sql.Append("SUPORTE_EMAIL, ");
                sql.Append("PERC_ALERTA_BOBINA, ");
                sql.Append("SENHA_TROCA_BOBINA ");
                sql.Append(") VALUES ( ");

                // Placeholder names are Dispositivos property names, not column names. For
                // example, NOME takes :Descricao and IDPARCEIRO takes :IdParceiro_Bil, and each is
                // resolved against the property of that name on the entity.
                sql.Append(":Dispositivo_Id, ");
                sql.Append(":Descricao, ");
                sql.Append(":IdPais, ");
                sql.Append(":UF, ");
                sql.Append(":IdMunicipio, ");
                sql.Append(":Logradouro, ");
                sql.Append(":Numero, ");
                sql.Append(":Bairro, ");
                sql.Append(":Complemento, ");
                sql.Append(":CEP, ");
                sql.Append(":LAT, ");
                sql.Append(":LNG, ");
                sql.Append(":Serial, ");
                sql.Append(":IdParceiro_Bil, ");
                sql.Append(":IdUsuario_Bil, ");
                sql.Append(":RecDin, ");
                sql.Append(":RecDeb, ");
                sql.Append(":RecCred, ");
                sql.Append(":ValMinSangria, ");
                sql.Append(":Situacao, ");
                sql.Append(":ValMaxSangria, ");
                sql.Append(":RecDinCel, ");
                sql.Append(":RecDebCel, ");
                sql.Append(":RecCredCel, ");
                sql.Append(":TipoDisp, ");
                sql.Append(":IntegradorTEF, ");
                // These property names drop the POS prefix of their columns: POSTELASEMPRELIGADA
                // takes :TelaSempreLigada and POSRECIBOCLIENTE takes :ImpReciboCliente.
                sql.Append(":TelaSempreLigada, ");
                sql.Append(":ImpReciboCliente, ");
                sql.Append(":UsuarioAutonomo_Id, ");
                sql.Append(":RecPix, ");
                sql.Append(":Tempo_Sessao, ");
                sql.Append(":TamanhoBobina, ");
                sql.Append(":SuporteCelular, ");
                sql.Append(":SuporteEmail, ");
                sql.Append(":PercentualAlertaBobina, ");
                sql.Append(":SenhaTrocaBobina ");
                sql.Append(")");

                // The entity itself is the parameter object, so every placeholder above is
                // resolved against its properties.
                DapperInterceptor.Execute(connection, sql.ToString(), dispositivo);
            }
        }

        /// <summary>
        /// Writes every column except ATM_ID from the entity, so the caller must pass a fully
        /// loaded object, because a property left null is written as NULL. The affected-row count
        /// is not checked here, so an id that matches no row updates nothing.
        /// </summary>
        public void Alterar(Dispositivos dispositivo)
        {
            using (var connection = ObterConexao())
            {
                StringBuilder sql = new StringBuilder();

                sql.Append("UPDATE ATM SET ");
                sql.Append("NOME = :Descricao, ");
                sql.Append("IDPAIS = :IdPais, ");
                sql.Append("UF = :UF, ");
                sql.Append("IDMUNICIPIO = :IdMunicipio, ");
                sql.Append("LOGRADOURO = :Logradouro, ");
                sql.Append("NUMERO = :Numero, ");
                sql.Append("BAIRRO = :Bairro, ");
                sql.Append("COMPLEMENTO = :Complemento, ");
                sql.Append("CEP = :CEP, ");
                sql.Append("LAT = :LAT, ");
                sql.Append("LNG = :LNG, ");
                sql.Append("SERIAL = :Serial, ");
                sql.Append("IDPARCEIRO = :IdParceiro_Bil, ");
                sql.Append("IDUSUARIO = :IdUsuario_Bil, ");
                sql.Append("RECDIN = :RecDin, ");
                sql.Append("RECDEB = :RecDeb, ");
                sql.Append("RECCRED = :RecCred, ");
                sql.Append("VALMINSANGRIA = :ValMinSangria, ");
                sql.Append("SITUACAO = :Situacao, ");
                sql.Append("VALMAXSANGRIA = :ValMaxSangria, ");
                sql.Append("RECDINCEL = :RecDinCel, ");
                sql.Append("RECDEBCEL = :RecDebCel, ");
                sql.Append("RECCREDCEL = :RecCredCel, ");
                sql.Append("TIPODISP = :TipoDisp, ");
                sql.Append("INTEGRADORTEF = :IntegradorTEF, ");
                sql.Append("POSTELASEMPRELIGADA = :TelaSempreLigada, ");
                sql.Append("POSRECIBOCLIENTE = :ImpReciboCliente, ");
                sql.Append("USUARIOAUT_ID = :UsuarioAutonomo_Id, ");
                sql.Append("RECPIX = :RecPix, ");
                sql.Append("TEMPO_SESSAO = :Tempo_Sessao, ");
                sql.Append("TAMANHO_BOBINA = :TamanhoBobina, ");
                sql.Append("SUPORTE_CELULAR = :SuporteCelular, ");
                sql.Append("SUPORTE_EMAIL = :SuporteEmail, ");
                sql.Append("PERC_ALERTA_BOBINA = :PercentualAlertaBobina, ");
                sql.Append("SENHA_TROCA_BOBINA = :SenhaTrocaBobina ");
                // The key is bound from the same entity's Dispositivo_Id and is absent from SET,
                // so this method cannot change a device's id.
                sql.Append("WHERE ATM_ID = :Dispositivo_Id ");

                DapperInterceptor.Execute(connection, sql.ToString(), dispositivo);
            }
        }

        public void Excluir(Dispositivos dispositivo)
        {
            using (var connection = ObterConexao())
            {
                // Only the id is sent, as a small anonymous object rather than the whole entity.
                DapperInterceptor.Execute(connection, "DELETE FROM ATM WHERE ATM_ID = :Dispositivo_Id", new { Dispositivo_Id = dispositivo.Dispositivo_Id });
            }
        }

        /// <summary>
        /// Lists devices ordered by name, each with its municipality name and, where one is set,
        /// the autonomous user's name.
        /// </summary>
        public IEnumerable<Dispositivos> Obter()
        {
            using (var connection = ObterConexao())
            {
                StringBuilder sql = new StringBuilder();

                sql.Append("SELECT ");
                // Each column is aliased to the Dispositivos property it fills because Dapper maps
                // result columns by name. For example, A.NOME comes back as Descricao.
                sql.Append("A.ATM_ID Dispositivo_Id, ");
                sql.Append("A.NOME Descricao, ");
                sql.Append("A.IDPAIS IdPais, ");
                sql.Append("A.UF UF, ");
                sql.Append("A.IDMUNICIPIO IdMunicipio, ");
                // Municipio and UsuarioAutonomo_Nome come from joined tables and exist only on
                // reads, and Incluir and Alterar never write them.
                sql.Append("M.NOME Municipio, ");
                sql.Append("A.LOGRADOURO Logradouro, ");
                sql.Append("A.NUMERO Numero, ");
                sql.Append("A.BAIRRO Bairro, ");
                sql.Append("A.COMPLEMENTO Complemento, ");
                sql.Append("A.CEP CEP, ");
                sql.Append("A.LAT LAT, ");
                sql.Append("A.LNG LNG, ");
                sql.Append("A.SERIAL Serial, ");
                sql.Append("A.IDPARCEIRO IdParceiro_Bil, ");
                sql.Append("A.IDUSUARIO IdUsuario_Bil, ");
                sql.Append("A.RECDIN RecDin, ");
                sql.Append("A.RECDEB RecDeb, ");
                sql.Append("A.RECCRED RecCred, ");
                sql.Append("A.VALMINSANGRIA ValMinSangria, ");
                sql.Append("A.SITUACAO Situacao, ");
                sql.Append("A.VALMAXSANGRIA ValMaxSangria, ");
                sql.Append("A.RECDINCEL RecDinCel, ");
                sql.Append("A.RECDEBCEL RecDebCel, ");
                sql.Append("A.RECCREDCEL RecCredCel, ");
                sql.Append("A.TIPODISP TipoDisp, ");
                sql.Append("A.INTEGRADORTEF IntegradorTEF, ");
                sql.Append("A.POSTELASEMPRELIGADA TelaSempreLigada, ");
                sql.Append("A.POSRECIBOCLIENTE ImpReciboCliente, ");
                sql.Append("A.USUARIOAUT_ID UsuarioAutonomo_Id, ");
                sql.Append("U.NOME UsuarioAutonomo_Nome, ");
                sql.Append("A.RECPIX RecPix, ");
                sql.Append("A.TEMPO_SESSAO Tempo_Sessao, ");
                sql.Append("A.TAMANHO_BOBINA TamanhoBobina, ");
                sql.Append("A.SUPORTE_CELULAR SuporteCelular, ");
                sql.Append("A.SUPORTE_EMAIL SuporteEmail, ");
                sql.Append("A.PERC_ALERTA_BOBINA PercentualAlertaBobina, ");
                sql.Append("SENHA_TROCA_BOBINA SenhaTrocaBobina ");
                sql.Append("FROM ATM A ");
                // The inner join drops any device whose IDMUNICIPIO has no MUNICIPIO row. Such a
                // device is still in ATM but is missing from this list and from both single
                // lookups.
                sql.Append("INNER JOIN MUNICIPIO M ON A.IDMUNICIPIO = M.IDMUNICIPIO ");
                // The left join keeps devices without an autonomous user, and for them
                // UsuarioAutonomo_Nome is null.
                sql.Append("LEFT JOIN RECPOS_USUARIO U ON A.USUARIOAUT_ID = U.USUARIO_ID ");
                sql.Append("ORDER BY A.NOME ");

                return DapperInterceptor.Query<Dispositivos>(connection, sql.ToString(), null);
            }
        }

        /// <summary>
        /// Calls Dapper's QueryFirstOrDefault directly instead of DapperInterceptor, and returns
        /// null when no device with this id passes the joins.
        /// </summary>
        public Dispositivos Obter(int id)
        {
            using (var connection = ObterConexao())
            {
                // This SELECT repeats the column list of Obter(), so a column added to one copy
                // must be added to all three to be read the same way.
                StringBuilder sql = new StringBuilder();

                sql.Append("SELECT ");
                sql.Append("A.ATM_ID Dispositivo_Id, ");
                sql.Append("A.NOME Descricao, ");
                sql.Append("A.IDPAIS IdPais, ");
                sql.Append("A.UF UF, ");
                sql.Append("A.IDMUNICIPIO IdMunicipio, ");
                sql.Append("M.NOME Municipio, ");
                sql.Append("A.LOGRADOURO Logradouro, ");
                sql.Append("A.NUMERO Numero, ");
                sql.Append("A.BAIRRO Bairro, ");
                sql.Append("A.COMPLEMENTO Complemento, ");
                sql.Append("A.CEP CEP, ");
                sql.Append("A.LAT LAT, ");
                sql.Append("A.LNG LNG, ");
                sql.Append("A.SERIAL Serial, ");
                sql.Append("A.IDPARCEIRO IdParceiro_Bil, ");
                sql.Append("A.IDUSUARIO IdUsuario_Bil, ");
                sql.Append("A.RECDIN RecDin, ");
                sql.Append("A.RECDEB RecDeb, ");
                sql.Append("A.RECCRED RecCred, ");
                sql.Append("A.VALMINSANGRIA ValMinSangria, ");
                sql.Append("A.SITUACAO Situacao, ");
                sql.Append("A.VALMAXSANGRIA ValMaxSangria, ");
                sql.Append("A.RECDINCEL RecDinCel, ");
                sql.Append("A.RECDEBCEL RecDebCel, ");
                sql.Append("A.RECCREDCEL RecCredCel, ");
                sql.Append("A.TIPODISP TipoDisp, ");
                sql.Append("A.INTEGRADORTEF IntegradorTEF, ");
                sql.Append("A.POSTELASEMPRELIGADA TelaSempreLigada, ");
                sql.Append("A.POSRECIBOCLIENTE ImpReciboCliente, ");
                sql.Append("A.USUARIOAUT_ID UsuarioAutonomo_Id, ");
                sql.Append("U.NOME UsuarioAutonomo_Nome, ");
                sql.Append("A.RECPIX RecPix, ");
                sql.Append("A.TEMPO_SESSAO Tempo_Sessao, ");
                sql.Append("A.TAMANHO_BOBINA TamanhoBobina, ");
                sql.Append("A.SUPORTE_CELULAR SuporteCelular, ");
                sql.Append("A.SUPORTE_EMAIL SuporteEmail, ");
                sql.Append("A.PERC_ALERTA_BOBINA PercentualAlertaBobina, ");
                sql.Append("SENHA_TROCA_BOBINA SenhaTrocaBobina ");
                sql.Append("FROM ATM A ");
                sql.Append("INNER JOIN MUNICIPIO M ON A.IDMUNICIPIO = M.IDMUNICIPIO ");
                sql.Append("LEFT JOIN RECPOS_USUARIO U ON A.USUARIOAUT_ID = U.USUARIO_ID ");
                // ORDER BY matters only if several rows match, because it then decides which one
                // QueryFirstOrDefault keeps.
                sql.Append("WHERE A.ATM_ID = :id ");
                sql.Append("ORDER BY A.NOME ");

                return connection.QueryFirstOrDefault<Dispositivos>(sql.ToString(), new { id = id });
            }
        }

        /// <summary>
        /// If two devices share a serial, the one whose NOME sorts first is returned and the other
        /// is ignored. A serial with no match returns null.
        /// </summary>
        public Dispositivos Obter(string serial)
        {
            using (var connection = ObterConexao())
            {
                StringBuilder sql = new StringBuilder();

                sql.Append("SELECT ");
                sql.Append("A.ATM_ID Dispositivo_Id, ");
                sql.Append("A.NOME Descricao, ");
                sql.Append("A.IDPAIS IdPais, ");
                sql.Append("A.UF UF, ");
                sql.Append("A.IDMUNICIPIO IdMunicipio, ");
                sql.Append("M.NOME Municipio, ");
                sql.Append("A.LOGRADOURO Logradouro, ");
                sql.Append("A.NUMERO Numero, ");
                sql.Append("A.BAIRRO Bairro, ");
                sql.Append("A.COMPLEMENTO Complemento, ");
                sql.Append("A.CEP CEP, ");
                sql.Append("A.LAT LAT, ");
                sql.Append("A.LNG LNG, ");
                sql.Append("A.SERIAL Serial, ");
                sql.Append("A.IDPARCEIRO IdParceiro_Bil, ");
                sql.Append("A.IDUSUARIO IdUsuario_Bil, ");
                sql.Append("A.RECDIN RecDin, ");
                sql.Append("A.RECDEB RecDeb, ");
                sql.Append("A.RECCRED RecCred, ");
                sql.Append("A.VALMINSANGRIA ValMinSangria, ");
                sql.Append("A.SITUACAO Situacao, ");
                sql.Append("A.VALMAXSANGRIA ValMaxSangria, ");
                sql.Append("A.RECDINCEL RecDinCel, ");
                sql.Append("A.RECDEBCEL RecDebCel, ");
                sql.Append("A.RECCREDCEL RecCredCel, ");
                sql.Append("A.TIPODISP TipoDisp, ");
                sql.Append("A.INTEGRADORTEF IntegradorTEF, ");
                sql.Append("A.POSTELASEMPRELIGADA TelaSempreLigada, ");
                sql.Append("A.POSRECIBOCLIENTE ImpReciboCliente, ");
                sql.Append("A.USUARIOAUT_ID UsuarioAutonomo_Id, ");
                sql.Append("U.NOME UsuarioAutonomo_Nome, ");
                sql.Append("A.RECPIX RecPix, ");
                sql.Append("A.TEMPO_SESSAO Tempo_Sessao, ");
                sql.Append("A.TAMANHO_BOBINA TamanhoBobina, ");
                sql.Append("A.SUPORTE_CELULAR SuporteCelular, ");
                sql.Append("A.SUPORTE_EMAIL SuporteEmail, ");
                sql.Append("A.PERC_ALERTA_BOBINA PercentualAlertaBobina, ");
                sql.Append("SENHA_TROCA_BOBINA SenhaTrocaBobina ");
                sql.Append("FROM ATM A ");
                sql.Append("INNER JOIN MUNICIPIO M ON A.IDMUNICIPIO = M.IDMUNICIPIO ");
                sql.Append("LEFT JOIN RECPOS_USUARIO U ON A.USUARIOAUT_ID = U.USUARIO_ID ");
                // The serial is bound as a parameter, so its value never becomes part of the SQL
                // text.
                sql.Append("WHERE A.SERIAL = :serial ");
                sql.Append("ORDER BY A.NOME ");

                return connection.QueryFirstOrDefault<Dispositivos>(sql.ToString(), new { serial = serial });
            }
        }

        /// <summary>
        /// Draws the next value of SEQ_ATM; ids are never reused, so gaps are never filled.
        /// </summary>
        private decimal ObterProximoId()
        {
            // Opens a connection of its own, so two connections are open at once while Incluir
            // runs.
            using (var connection = ObterConexao())
            {
                string sql = "SELECT SEQ_ATM.NEXTVAL as Proximo_Id FROM DUAL";
                // QueryFirst throws when no row comes back, but a select from DUAL returns one
                // row, so the Proximo_Id alias always fills Sequencia.
                return connection.QueryFirst<Sequencia>(sql).Proximo_Id;
            }
        }
    }
}
