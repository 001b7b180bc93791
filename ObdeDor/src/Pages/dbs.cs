/*
 * A MiniBlinkPage with Id "dbs" whose Command_ methods each build a new DBSHelper and pass their
 * arguments to it as strings. Replies go back to the page as script calls made with InvokeJS
 * inside this.Invoke. Command_Device gets its reply differently: it attaches DBSDBCCResult to the
 * helper's DbsDbcc event before starting the work, and the reply arrives through that handler.
 */
using DSkin.DirectUI;
using DSkin.DirectUI.MiniblinkPInvoke;
using DSkin.Forms;
using FSLib.Extension;
using ObdeDor.DB;
using ObdeDor.DBS;
using ObdeDor.Properties;
using System;
using System.Diagnostics;

namespace ObdeDor.Pages
{
    public class dbs : MiniBlinkPage
    {
        public dbs()
        {
            this.Id = "dbs";
        }

        [JSFunction]
        public void Command_GetDbList()
        {
            try
            {
                DBSHelper dbsh = new DBSHelper();
                
                // A null or empty result sends nothing to the page.
                string result = dbsh.AccountInfo();
                if (!result.IsNullOrEmpty())
                    this.Invoke(new Action(() => {
                            // 账套信息远程数据正常
                            this.InvokeJS($"ng_dbs.actions.GetDbList({result})");
                    }));
            }
            catch (Exception ex)
            {
                // Any exception from the helper or from Invoke is written to the Windows event log
                // as an error with the full exception text, and the page gets no reply.
                new EventLog() { Source= "服宝智能机器人" }.WriteEntry(ex.ToString(), EventLogEntryType.Error);
            }
        }
        [JSFunction]
        public void Command_DbList(object DsName, object orgid)
        {
            DBSHelper dbsh = new DBSHelper();
            // Unlike Command_GetDbList, there is no try here: a null argument makes ToString throw
            // before the helper runs, and helper errors pass to the caller.
            dbsh.SendAcc(DsName.ToString(), orgid.ToString());

        }
        [JSFunction]
        public void Command_Reduction(object identify, object accountid,object taskId, object database)
        {
            DBSHelper dbsh = new DBSHelper();
            dbsh.UFsystemADD(identify.ToString(), accountid.ToString(), taskId.ToString(), database.ToString());

        }
        [JSFunction]
        public void Command_NewData(object data)
        {
            //检查是否创建目录
            DBSHelper dbsh = new DBSHelper();
            // The folder work runs on the calling thread; only the script call goes through
            // Invoke.
            string newDataNum = dbsh.Create_Folder(data.ToString());
            this.Invoke(new Action(() => {
                // The new account number goes in as a JS literal; it is empty when the folders could not be made.
                this.InvokeJS($"ng_dbs.actions.setNewDataResult({newDataNum.ToLower()})");
            }));

        }

        [JSFunction]
        public void Command_Device(object DsName, object orgid)
        {
            //打开设备信息
            DBSHelper dbsh = new DBSHelper();
            // The handler is attached before DBSDBCC runs, so a result raised while that call is
            // still running reaches DBSDBCCResult.
            dbsh.DbsDbcc += DBSDBCCResult;
            dbsh.DBSDBCC(DsName.ToString(), orgid.ToString());
        }

        [JSFunction]
        /// <summary>
        /// 数据远程备份
        /// </summary>
        /// <param name="Result"></param>
        public void DBSDBCCResult(string Result)
        {
             // Invoke runs the script call on the page control's own thread, the same way the
             // other replies here are sent.
             this.Invoke(new Action(() => {
                 // 账套信息远程数据正常
                 this.InvokeJS($"window.device({Result})");
            }));
        }
    }
}
