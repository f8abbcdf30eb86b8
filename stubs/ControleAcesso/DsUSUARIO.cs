// Stands in for ControleAcesso.Classes.Usuario.DsUSUARIO, the typed data set of the maker's
// access-control library, which cannot be had here: only its USUARIO table, with the members
// UsuarioRepository.Alterar calls.
using System;
using System.Data;

namespace ControleAcesso.Classes.Usuario
{
    /// <summary>
    /// The back-office users' data set; here only the type of its USUARIO table.
    /// </summary>
    public static class DsUSUARIO
    {
        /// <summary>
        /// The table USUARIO, keyed by IDUSUARIO, with the columns of a back-office user.
        /// </summary>
        public class USUARIODataTable : DataTable
        {
            /// <summary>Creates the empty table with its columns and primary key.</summary>
            public USUARIODataTable()
                : base("USUARIO")
            {
                DataColumn idUsuario = Columns.Add("IDUSUARIO", typeof(decimal));
                Columns.Add("LOGIN", typeof(string));
                Columns.Add("NOMECOMPLETO", typeof(string));
                Columns.Add("SENHA", typeof(string));
                Columns.Add("SITUACAO", typeof(decimal));
                Columns.Add("ALTSENHAPRXLOGIN", typeof(decimal));
                Columns.Add("TIPOACESSO", typeof(decimal));
                Columns.Add("CPF", typeof(string));
                Columns.Add("EMAIL", typeof(string));
                PrimaryKey = new[] { idUsuario };
            }

            /// <summary>The row at <paramref name="indice"/>.</summary>
            public DataRow this[int indice]
            {
                get { return Rows[indice]; }
            }

            /// <summary>
            /// Adds a user's row and returns it. <paramref name="linhaPai"/> stands for the typed data
            /// set's parent row; nothing here is written from it.
            /// </summary>
            public DataRow AddUSUARIORow(decimal idUsuario, string login, string nomeCompleto, string senha,
                decimal situacao, decimal altSenhaPrxLogin, decimal tipoAcesso, string cpf, string email,
                DataRow linhaPai)
            {
                return Rows.Add(idUsuario, login, nomeCompleto, senha, situacao, altSenhaPrxLogin,
                    tipoAcesso, cpf, email);
            }
        }
    }
}
