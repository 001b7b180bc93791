using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Net;

namespace ObdeDor
{
    /// <summary>
    /// 服宝语料: the corpus files (lemma.db, vocabulary_entry.xml, novice.xml, senior.xml).
    /// </summary>
    public class Rallatix_ai
    {
        /// <summary>
        /// Fetches the site's corpus zip into the program folder when the site names a newer
        /// version than the one recorded in rallatix_config.db, then records that version.
        /// </summary>
        public void UpdateCorpus()
        {
            try
            {
                string local = new SQLite("rallatix_config.db").ExecuteReader("SELECT value FROM RallaTixConfig WHERE item='语料版本'", 0, 0);
                AutoUpdateAuxiliary check = new AutoUpdateAuxiliary { Url = rallatixMain.domain + "/robot/api/rallatix/corpus?product=" + rallatixMain.product_ver, Ver = local };
                if (!check.Updatecheck())
                {
                    return;
                }
                string zip = Path.GetTempFileName();
                using (WebClient wc = new WebClient())
                {
                    wc.DownloadFile(check.PackageUrl, zip);
                }
                SharpZip.UnpackFiles(zip, AppDomain.CurrentDomain.BaseDirectory);
                File.Delete(zip);
                using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + AppDomain.CurrentDomain.BaseDirectory + "rallatix_config.db"))
                {
                    conn.Open();
                    new SQLiteCommand("DELETE FROM RallaTixConfig WHERE item='语料版本'", conn).ExecuteNonQuery();
                    SQLiteCommand insert = new SQLiteCommand("INSERT INTO RallaTixConfig ( item, value ) VALUES ('语料版本', @version)", conn);
                    var p = insert.CreateParameter();
                    p.ParameterName = "@version";
                    p.Value = check.NewVersion;
                    insert.Parameters.Add(p);
                    insert.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                EventLog myLog = new EventLog();
                myLog.Source = "服宝智能机器人";
                myLog.WriteEntry(ex.ToString(), EventLogEntryType.Error);
            }
        }
    }
}
