/*
 * Builds SQL Server connection strings and runs single commands against them. The server name is
 * read once from the registry when the class is first used. PWD, AccID and AccYear are read each
 * time a connection string property is accessed, so callers should set them before asking for a
 * connection string, and later changes take effect on the next read. Each query helper opens its
 * own connection for one command and disposes it before returning, so no connection is shared
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using Microsoft.Win32;

namespace ReportTax
{
    /// <summary>
    /// SQL Server 数据库通用方法
    /// </summary>
    class SqlTool
    {
        /// <summary>
        /// T3系统数据库连接字符串
        /// </summary>
        private static readonly string sysConnStr = "Data Source = {0};" +
                                                    "Initial Catalog = UFSystem;" +
                                                    "User Id = sa;" +
                                                    "Password = {1};";

        /// <summary>
        /// 账套数据库连接字符串: 服务器, 账套号, 年度, 密码
        /// </summary>
        private static readonly string dataConnStr = "Data Source = {0};" +
                                                     "Initial Catalog = UFData_{1}_{2};" +
                                                     "User Id = sa;" +
                                                     "Password = {3};";

        /// <summary>
        /// Assigned only in the static constructor and shared by both connection strings.
        /// </summary>
        private static readonly string server;

        #region 字段

        /// <summary>
        /// 数据库密码
        /// </summary>
        public static string PWD { get; set; }
        /// <summary>
        /// AccID and AccYear fill the {1} and {2} slots of dataConnStr, so AccID "001" with AccYear
        /// "2020" gives the catalog UFData_001_2020.
        /// </summary>
        public static string AccID { get; set; }
        public static string AccYear { get; set; }

        #endregion

        /// <summary>
        /// 系统数据库连接字符串
        /// </summary>
        public static string SysConnstr
        {
            get
            {
                // Formatted anew on every read; a null PWD is rendered by string.Format as an
                // empty password.
                return string.Format(sysConnStr, server, PWD);
            }
        }

        public static string DataConnStr
        {
            get
            {
                return string.Format(dataConnStr, server, AccID, AccYear, PWD);
            }
        }
        #region 静态构造

        /// <summary>
        /// 静态构造函数
        /// </summary>
        static SqlTool()
        {
            RegistryKey keyLm = Registry.LocalMachine;
            // On 64-bit Windows the key is read under Wow6432Node, where registry entries of
            // 32-bit programs are redirected; otherwise the plain path is used.
            if (Environment.Is64BitOperatingSystem)
            {
                string svr = Common.GetRegistryData(keyLm,
                                                    @"SOFTWARE\Wow6432Node\UFSOFT\UF2000\2.0\Login\GL",
                                                    "Server");
                //取第一个服务器
                server = svr.Split(',')[0];
            }
            else
            {
                string svr = Common.GetRegistryData(keyLm, @"SOFTWARE\UFSOFT\UF2000\2.0\Login\GL", "Server");
                // A value such as "A,B" keeps only "A"; a value without commas is kept whole.
                server = svr.Split(',')[0];
            }



            // Runs once, so the chosen server is logged a single time per process.
            Log.LoggerAdapter.Info(string.Format("server = '{0}'", server));
        }
        #endregion

        #region 执行语句（增删改）
        /// <summary>
        /// 执行语句
        /// </summary>
        /// <param name="connStr">数据库连接字符串</param>
        /// <param name="sql">sql</param>
        /// <param name="parameters">SqlParameter</param>
        /// <returns>受影响的行数，或 -1</returns>
        public static int ExecuteNonQuery(string connStr, string sql, SqlParameter[] parameters)
        {
            using (SqlConnection conn = new SqlConnection(connStr))
            {
                conn.Open();
                using (SqlCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    // The parameters argument is a plain array here, not params, so callers must
                    // pass an array explicitly.
                    cmd.Parameters.AddRange(parameters);
                    int res = cmd.ExecuteNonQuery();
                    //清空参数
                    cmd.Parameters.Clear();
                    return res;
                }
            }
        }

        #endregion

        #region 查询一个值
        /// <summary>
        /// 查询一个值
        /// </summary>
        /// <param name="connStr">数据库连接字符串</param>
        /// <param name="sql">sql</param>
        /// <returns>第一行第一列的值</returns>
        public static object ExecuteScalar(string connStr, string sql)
        {
            using (SqlConnection conn = new SqlConnection(connStr))
            {
                conn.Open();
                using (SqlCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    // Yields null when the query returns no rows, and DBNull.Value when the first
                    // cell holds SQL NULL.
                    return cmd.ExecuteScalar();
                }
            }
        }
        #endregion

        #region 查询数据表
        /// <summary>
        /// 查询一个数据表
        /// </summary>
        /// <param name="connStr">数据库连接字符串</param>
        /// <param name="sql">sql</param>
        /// <param name="parameters">SqlParameter</param>
        public static DataTable ExecuteDataTable(string connStr, string sql, params SqlParameter[] parameters)
        {
            using (SqlConnection conn = new SqlConnection(connStr))
            {
                conn.Open();
                using (SqlCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    // With no parameters passed, the params array is empty and nothing is added.
                    cmd.Parameters.AddRange(parameters);

                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                    DataSet ds = new DataSet();
                    // Fill finds the connection already open and leaves it open; it is closed when
                    // the using block ends.
                    adapter.Fill(ds);

                    //清空参数
                    cmd.Parameters.Clear();

                    // Only the first result set is returned; further SELECTs in the same batch are
                    // dropped, and a statement with no result set leaves Tables empty, so this
                    // index throws.
                    return ds.Tables[0];
                }
            }
        }
        #endregion
    }

}
