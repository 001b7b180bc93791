using System;
using System.Data;
using System.Data.SQLite;

namespace ObdeDor
{
    class SQLite
    {
        private SQLiteConnection m_dbConnection;
        string file = AppDomain.CurrentDomain.BaseDirectory;

        public SQLite(string databaseName)
        {
            m_dbConnection = new SQLiteConnection("Data Source=" + file + "\\" + databaseName + ";Version=3;");
            
            m_dbConnection.Open();
        }

        ///<summary>
        /// 对SQLite数据库执行增删改操作，返回受影响的行数。
        ///</summary>
        ///<param name="SQL">要执行的增删改的SQL语句</param>
        ///<returns></returns>
        public int ExecuteNonQuery(string SQL)
        {
            try
            {
                SQLiteCommand command = new SQLiteCommand(SQL, m_dbConnection);
                command.ExecuteNonQuery();
                return command.Connection.Changes;
            }
            catch (Exception)
            {
                return 0;
            }

        }

       
        public DataTable ExecuteReader(string SQL)
        {
            DataTable model = new DataTable();
            try
            {
                SQLiteCommand command = new SQLiteCommand(SQL, m_dbConnection);
                SQLiteDataReader dr = command.ExecuteReader();
                if (dr.HasRows)
                {
                    model.Load(dr);
                    return model;
                }
                return model;
            }
            catch (Exception)
            {
                return model;
            }
        }

        public string ExecuteReader(string SQL, int x, int y)
        {
            DataTable model = new DataTable();
            try
            {
                SQLiteCommand command = new SQLiteCommand(SQL, m_dbConnection);
               SQLiteDataReader dr = command.ExecuteReader();
                if (dr.HasRows)
                {
                    model.Load(dr);
                    return model.Rows[0][0].ToString();
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }
       
    }
}
