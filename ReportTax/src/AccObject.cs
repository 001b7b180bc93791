using System.Data;
using System.Data.SqlClient;

namespace ReportTax
{
    /// <summary>
    /// 账套: the account as UFSystem..UA_Account holds it.
    /// </summary>
    public class AccObject
    {
        public AccObject(string accId)
        {
            AccID = accId;
            string sql = "select cAcc_Name,cUnitName,cUnitTaxNo from UA_Account where cAcc_Id = @accid";
            DataTable dt = SqlTool.ExecuteDataTable(SqlTool.SysConnstr, sql, new SqlParameter("@accid", accId));
            DataRow dr = dt.Rows[0];
            AccName = dr["cAcc_Name"].ToString();
            UnitName = dr["cUnitName"].ToString();
            TaxNo = dr["cUnitTaxNo"].ToString();
        }

        public string AccID { get; private set; }
        public string AccName { get; private set; }
        public string UnitName { get; private set; }
        public string TaxNo { get; private set; }
    }
}
