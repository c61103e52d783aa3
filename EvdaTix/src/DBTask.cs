using System;
using System.Data;
using System.Data.SqlClient;

namespace EvdaTix
{
    /// <summary>
    /// Runs requests on SQL Server. A request given by name runs a stored procedure ("dbo.name",
    /// any text without a blank), its values bound in the order of the procedure's parameters;
    /// any other text is SQL, whose "?" markers take the values in order (as @p0, @p1 ...).
    /// </summary>
    public static class DBTask
    {
        public static object ExecuteScalar(string connectionString, string commandText, params object[] parameterValues)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                return PrepareCommand(connection, commandText, parameterValues).ExecuteScalar();
            }
        }

        public static object ExecuteScalar(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                return PrepareCommand(connection, commandType, commandText, commandParameters).ExecuteScalar();
            }
        }

        /// <summary>
        /// The rows come in a DataSet whose first table is named tableName.
        /// </summary>
        public static DataSet ExecuteDataset(string connectionString, string commandText, string tableName, params object[] parameterValues)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                return Fill(PrepareCommand(connection, commandText, parameterValues), tableName);
            }
        }

        public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string tableName, string commandText, params SqlParameter[] commandParameters)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                return Fill(PrepareCommand(connection, commandType, commandText, commandParameters), tableName);
            }
        }

        /// <summary>
        /// True when a connection to the server opens.
        /// </summary>
        public static bool isServerConnected(string connectionString)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        private static DataSet Fill(SqlCommand command, string tableName)
        {
            DataSet ds = new DataSet();
            using (SqlDataAdapter adapter = new SqlDataAdapter(command))
            {
                if (String.IsNullOrEmpty(tableName))
                    adapter.Fill(ds);
                else
                    adapter.Fill(ds, tableName);
            }
            return ds;
        }

        private static SqlCommand PrepareCommand(SqlConnection connection, CommandType commandType, string commandText, SqlParameter[] commandParameters)
        {
            SqlCommand command = new SqlCommand(commandText, connection);
            command.CommandType = commandType;
            if (commandParameters != null)
                command.Parameters.AddRange(commandParameters);
            return command;
        }

        internal static SqlCommand PrepareCommand(SqlConnection connection, string commandText, object[] parameterValues)
        {
            if (parameterValues == null)
                parameterValues = new object[0];
            commandText = commandText.Trim();
            SqlCommand command = new SqlCommand(commandText, connection);
            if (commandText.IndexOfAny(new char[] { ' ', '\r', '\n', '\t' }) < 0)
            {
                command.CommandType = CommandType.StoredProcedure;
                SqlCommandBuilder.DeriveParameters(command);
                int i = 0;
                foreach (SqlParameter parameter in command.Parameters)
                {
                    if (parameter.Direction == ParameterDirection.ReturnValue)
                        continue;
                    parameter.Value = i < parameterValues.Length ? ParameterValue(parameterValues[i]) : DBNull.Value;
                    i++;
                }
                return command;
            }
            command.CommandText = NameMarkers(commandText);
            for (int i = 0; i < parameterValues.Length; i++)
                command.Parameters.AddWithValue("@p" + i, ParameterValue(parameterValues[i]));
            return command;
        }

        /// <summary>
        /// A value as SQL Server takes it: null is DBNull, and the unsigned numbers the rows use
        /// for their ids (which SqlClient refuses) become the signed type that holds them.
        /// </summary>
        internal static object ParameterValue(object value)
        {
            if (value == null)
                return DBNull.Value;
            if (value is uint)
                return (long)(uint)value;
            if (value is ushort)
                return (int)(ushort)value;
            if (value is ulong)
                return (decimal)(ulong)value;
            if (value is sbyte)
                return (short)(sbyte)value;
            return value;
        }

        /// <summary>
        /// Each "?" marker becomes @p0, @p1 ... in order.
        /// </summary>
        internal static string NameMarkers(string commandText)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            int n = 0;
            foreach (char c in commandText)
            {
                if (c == '?')
                    sb.Append("@p").Append(n++);
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
