using System.Data;
using System.Data.SqlClient;

namespace SQLHelper
{
    /// <summary>
    /// SQL Server 访问
    /// </summary>
    public static class SqlHelper
    {
        public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText)
        {
            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand(commandText, conn) { CommandType = commandType })
            using (SqlDataAdapter adapter = new SqlDataAdapter(cmd))
            {
                adapter.Fill(ds);
            }
            return ds;
        }

        /// <summary>
        /// Writes every row of the table into the named table (its columns matched by name).
        /// </summary>
        public static void ExecuteNonQuery(string connectionString, string tableName, DataTable table)
        {
            using (SqlBulkCopy copy = new SqlBulkCopy(connectionString) { DestinationTableName = tableName })
            {
                foreach (DataColumn c in table.Columns)
                    copy.ColumnMappings.Add(c.ColumnName, c.ColumnName);
                copy.WriteToServer(table);
            }
        }

        /// <summary>
        /// The server's version, e.g. 11.00.5058.
        /// </summary>
        public static string GetSQLServerVersion(string connectionString)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                return conn.ServerVersion;
            }
        }

        public static int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand(commandText, conn) { CommandType = commandType })
            {
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }
    }
}
