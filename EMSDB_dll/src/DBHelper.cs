/*
 * Runs raw SQL text against SQL Server through two static helpers: one fills a DataTable from a
 * query, the other executes a statement and returns its affected-row count. Each builds its own
 * connection from the given string and closes it in finally; on an exception it writes to the
 * Windows log and returns null or -1 instead of throwing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using EvdaTix;

namespace EMSDB_dll
{
    public class DBHelper
    {
        public static DataTable executeQuery(string sqlConnectionString, string query)
        {
            SqlConnection connection = null;
            try
            {
                DataTable dataTable = new DataTable();
                connection = new SqlConnection(sqlConnectionString);
                SqlCommand command = new SqlCommand(query, connection);
                SqlDataAdapter adapter = new SqlDataAdapter(command);
                // Fill opens the closed connection itself and closes it afterwards, so no Open
                // call is needed; a query with no rows still yields an empty table.
                adapter.Fill(dataTable);
                return dataTable;
            }
            catch (Exception exception)
            {
                WindowsLogHelper.WriteToWindowsLog(exception);
                // Callers must check for null, because the failure is reported only through the
                // log.
                return null;
            }
            finally
            {
                // The connection is null when the SqlConnection constructor threw, for example on
                // a malformed connection string.
                if (connection != null)
                    connection.Close();
            }
        }

        public static int executeNonQuery(string sqlConnectionString, string query)
        {
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(sqlConnectionString);
                SqlCommand command = new SqlCommand(query, connection);
                connection.Open();
                // UPDATE, INSERT and DELETE return the rows affected; other statements return -1,
                // the same value the catch block returns.
                return command.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                WindowsLogHelper.WriteToWindowsLog(exception);
                return -1;
            }
            finally
            {
                if (connection != null)
                    connection.Close();
            }
        }
    }
}
