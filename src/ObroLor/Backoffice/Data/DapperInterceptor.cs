/*
 * Wraps Dapper's Execute and Query as extension methods in ObroLor.Backoffice.Data. Repository
 * calls shaped like conn.Execute(sql, param) or conn.Query<T>(sql, param) bind here. Each wrapper
 * fixes the command type and turns any failure into a plain Exception with the same message.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;


namespace ObroLor.Backoffice.Data
{
    public static class DapperInterceptor
    {
        public static int Execute(this IDbConnection cnn,string sql, object param = null)
        {
            try
            {
                // The named commandType argument makes this call bind to Dapper's overload instead
                // of back to this method.
                return cnn.Execute(sql, param, commandType: CommandType.Text);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }


        public static int ExecuteProc(this IDbConnection cnn, string sql, object param = null)
        {
            try
            {
                return cnn.Execute(sql, param, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        

        public static IEnumerable<T> Query<T>(this IDbConnection cnn, string sql, object param = null)
        {
            try
            {
                // buffered: true loads all rows before returning, which is why callers can project
                // the result after closing the connection.
                return cnn.Query<T>(sql, param, commandType: CommandType.Text, buffered: true);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
    }
}
