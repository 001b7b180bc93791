using System;
using System.Net;
using System.Text;
using System.Threading;

namespace ObdeDor.DBS
{
    /// <summary>
    /// 账套备份: what the dbs page asks for, handed on to T+ (DBSTplus) when it is installed, else
    /// to T3/T6 (DBST3T6).
    /// </summary>
    public class DBSHelper
    {
        public delegate void DbsDbccResult(string Result);

        /// <summary>The integrity check's result (JSON).</summary>
        public event DbsDbccResult DbsDbcc;

        private static bool IsTplus
        {
            get { return !new RegistryHelper().GetRegistData("TPlus_LastInstallPath", @"\Lanmeria", "SOFTWARE").IsNullOrEmpty(); }
        }

        private static DBST3T6 T3T6()
        {
            DBST3T6 product = new DBST3T6();
            product.AutoVerdictT3T6();
            return product;
        }

        public string AccountInfo()
        {
            return IsTplus ? new DBSTplus().Tplus() : T3T6().Getsystem();
        }

        /// <summary>
        /// Sends the chosen accounts, packed, to the robot's site for the org.
        /// </summary>
        public void SendAcc(string DsName, string orgid)
        {
            string data = IsTplus ? new DBSTplus().TplusAcc(DsName, orgid) : new DBST3T6().GetAccInfo(DsName, orgid);
            if (data.IsNullOrEmpty())
            {
                return;
            }
            using (WebClient wc = new WebClient { Encoding = Encoding.UTF8 })
            {
                wc.Headers[HttpRequestHeader.ContentType] = "application/json";
                wc.UploadString(rallatixMain.domain + "/robot/api/dbs/accounts", data);
            }
        }

        public void UFsystemADD(string identify, string accountid, string taskId, string database)
        {
            if (IsTplus)
            {
                new DBSTplus().UFsystemADD(identify, accountid, taskId, database);
            }
            else
            {
                T3T6().UFsystemADD(identify, accountid, taskId, database);
            }
        }

        public string Create_Folder(string data)
        {
            return T3T6().Create_Folder(data);
        }

        /// <summary>
        /// Checks the accounts off the caller's thread; the result comes through DbsDbcc.
        /// </summary>
        public void DBSDBCC(string DsName, string orgid)
        {
            new Thread(() =>
            {
                string result = IsTplus ? new DBSTplus().TplusDBCC(DsName) : new DBST3T6().DBCCInfo(DsName);
                DbsDbcc?.Invoke(result);
            }) { IsBackground = true }.Start();
        }
    }
}
