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
            using (SqlCommand cmd = new SqlCommand(commandText, conn) { CommandType = commandType, CommandTimeout = 0 })
            using (SqlDataAdapter adapter = new SqlDataAdapter(cmd))
            {
                adapter.Fill(ds);
            }
            return ds;
        }

        public static int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand(commandText, conn) { CommandType = commandType, CommandTimeout = 0 })
            {
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }
    }
}
