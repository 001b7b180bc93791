/*
 * Loads one user's name and cloud mobile and password from the UA_User table when constructed,
 * using the system connection. It exposes them as read-only properties.
 */
using System.Linq;
using System.Data;
using System.Data.SqlClient;

namespace ReportTax
{
    public class UserObject
    {
        private string _userId;
        private string _userName;
        private string _cloudMobile;
        private string _cloudPwd;

        /// <summary>
        /// The user id is passed as a SQL parameter. An unknown id leaves the table empty, so
        /// Rows[0] throws, which App startup reports as a parameter error. NULL columns become
        /// empty strings through DBNull.ToString.
        /// </summary>
        public UserObject(string userId)
        {
            _userId = userId;
            string sql = "select cUser_Name,cloudmobile,cloudpasswd from UA_User where cUser_Id = @userid";
            SqlParameter p = new SqlParameter("@userid", userId);
            var dt = SqlTool.ExecuteDataTable(SqlTool.SysConnstr, sql, p);
            DataRow dr = dt.Rows[0];
            _userName = dr["cUser_Name"].ToString();
            _cloudMobile  = dr["cloudmobile"].ToString();
            _cloudPwd = dr["cloudpasswd"].ToString();
        }

        public string UserID
        {
            get { return _userId; }
        }

        public string UserName
        {
            get { return _userName; }
        }

        public string CloudMobile
        {
            get { return _cloudMobile; }
        }

        public string CloudPwd
        {
            get { return _cloudPwd; }
        }
    }
}
