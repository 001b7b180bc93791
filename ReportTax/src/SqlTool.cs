using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using Microsoft.Win32;

namespace ReportTax
{
    /// <summary>
    /// sql㱾ͨ÷
    /// ݣҪõĺ
    /// </summary>
    class SqlTool
    {
        /// <summary>
        /// Tϵݿ
        /// </summary>
        private static readonly string sysConnStr = "Data Source = {0};" +
                                                    "Initial Catalog = UFSystem;" +
                                                    "User Id = sa;" +
                                                    "Password = {1};";

        /// <summary>
        /// ݿ
        /// 1 ݿ
        /// 2 { 
        /// 3 };
        /// </summary>
        private static readonly string dataConnStr = "Data Source = {0};" +
                                                     "Initial Catalog = UFData_{1}_{2};" +
                                                     "User Id = sa;" +
                                                     "Password = {3};";

        /// <summary>
        /// Set once by the static constructor from the registry and never changed afterwards; every
        /// connection string built here points at this server.
        /// </summary>
        private static readonly string server;

        #region  ֶ

        /// <summary>
        /// ݿε
        /// </summary>
        public static string PWD { get; set; }
        /// <summary>
        /// AccID and AccYear fill the account and year parts of the company database name, so both
        /// must be set before DataConnStr is read.
        /// </summary>
        public static string AccID { get; set; }
        public static string AccYear { get; set; }

        #endregion

        /// <summary>
        /// Uϵݿ
        /// </summary>
        public static string SysConnstr
        {
            get
            {
                return string.Format(sysConnStr, server, PWD);
            }
        }

        public static string DataConnStr
        {
            get
            {
                // Built fresh on each read, so changes to PWD, AccID or AccYear take effect on the
                // next connection without any reset.
                return string.Format(dataConnStr, server, AccID, AccYear, PWD);
            }
        }
        #region  ־̬

        /// <summary>
        /// 캯
        /// </summary>
        static SqlTool()
        {
            RegistryKey keyLm = Registry.LocalMachine;
            // On a 64-bit system the 32-bit registry view sits under Wow6432Node, so the lookup
            // path depends on the bitness of the operating system.
            if (Environment.Is64BitOperatingSystem)
            {
                string svr = Common.GetRegistryData(keyLm,
                                                    @"SOFTWARE\Wow6432Node\UFSOFT\UF2000\2.0\Login\GL",
                                                    "Server");
                //ȡһ..
                server = svr.Split(',')[0];
            }
            else
            {
                string svr = Common.GetRegistryData(keyLm, @"SOFTWARE\UFSOFT\UF2000\2.0\Login\GL", "Server");
                // The registry value can hold a comma-separated list; only the part before the
                // first comma is used as the server. With no comma the whole value is kept.
                server = svr.Split(',')[0];
            }



            // Logged once, when the class is first used, so a wrong server name shows up in the
            // log.
            Log.LoggerAdapter.Info(string.Format("server = '{0}'", server));
        }
        #endregion

        #region    ִд䣬ɾĲ
        /// <summary>
        /// ִд
        /// </summary>
        /// <param name="connStr">ݿ</param>
        /// <param name="sql">sql</param>
        /// <param name="parameters">SqlParameter</param>
        /// <returns> -1</returns>
        public static int ExecuteNonQuery(string connStr, string sql, SqlParameter[] parameters)
        {
            using (SqlConnection conn = new SqlConnection(connStr))
            {
                conn.Open();
                //󲢺keyValueװɲSqlParameterû
                using (SqlCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    // AddRange throws on a null array, so callers with no parameters must pass an
                    // empty array.
                    cmd.Parameters.AddRange(parameters);
                    // The result is the number of rows affected, or -1 for statements that report
                    // no count.
                    int res = cmd.ExecuteNonQuery();
                    //Ҫ 
                    cmd.Parameters.Clear();
                    return res;
                }
            }
        }

        #endregion

        #region ѯһ
        /// <summary>
        /// ѯһ
        /// </summary>
        /// <param name="connStr">ݿ</param>
        /// <param name="sql">sql</param>
        /// <returns>ѯĵһеĵһֶε˽ṹԤ㼯ĵָ㼯ջָ߼ַ󽻼사</returns>
        public static object ExecuteScalar(string connStr, string sql)
        {
            using (SqlConnection conn = new SqlConnection(connStr))
            {
                conn.Open();
                using (SqlCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    // Returns null when the query yields no rows and DBNull.Value when the first
                    // cell is SQL NULL, so callers must handle both.
                    return cmd.ExecuteScalar();
                }
            }
        }
        #endregion

        #region  ѯݼ
        /// <summary>
        /// ѯһݼ
        /// </summary>
        /// <param name="connStr">ݿ</param>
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
                    cmd.Parameters.AddRange(parameters);

                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                    DataSet ds = new DataSet();
                    adapter.Fill(ds);

                    //Ҫ 
                    cmd.Parameters.Clear();

                    // Only the first result set is returned; if the query produces more than one,
                    // the rest are dropped.
                    return ds.Tables[0];
                }
            }
        }
        #endregion
    }

}
