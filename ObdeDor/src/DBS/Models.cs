using System;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json.Linq;

namespace ObdeDor.DBS
{
    /// <summary>账套 (one account with its year databases)</summary>
    public class AccList
    {
        public string cAcc_Num { get; set; }
        public string cAcc_Name { get; set; }
        public string cAcc_Path { get; set; }
        public string DsName { get; set; }
        public float totalsize { get; set; }
        public string Version { get; set; }
        public string VersionNo { get; set; }
        public DateTime LastLogin { get; set; }
    }

    public class SystemInfo
    {
        public string[] dbnamelist { get; set; }
        public string SQLVersion { get; set; }
        public string datapath { get; set; }
        public string Version { get; set; }
        public string VersionNo { get; set; }
    }

    /// <summary>What the account list page gets: the accounts (a list, or T+'s table) and the system.</summary>
    public class DBS_AccInfo
    {
        public object AccList { get; set; }
        public SystemInfo systeminfo { get; set; }
    }

    /// <summary>An account database and its check result</summary>
    public class dbs_dbcclist
    {
        public string DsName { get; set; }
        public string Name { get; set; }
        public string Result { get; set; }
    }

    /// <summary>One packed account: Info holds its system tables</summary>
    public class Details : dbs_dbcclist
    {
        public string Info { get; set; }
    }

    /// <summary>The accounts sent to the site for an org</summary>
    public class DBS_AccList
    {
        public List<Details> content { get; set; }
        public string org_id { get; set; }
        public string product { get; set; }
    }

    /// <summary>T3/T6 system tables of one account</summary>
    public class T3UFsystem
    {
        public DataTable UA_Account { get; set; }
        public DataTable UA_Period { get; set; }
        public DataTable UA_Account_sub { get; set; }
        public DataTable UA_User { get; set; }
        public DataTable UA_HoldAuth { get; set; }
    }

    /// <summary>T+ system rows of one account</summary>
    public class UFTsystem
    {
        public string EAP_Account { get; set; }
        public JArray EAP_User { get; set; }
    }

    /// <summary>T+ installation as the registry and DataBaseConfig.xml give it</summary>
    public class TplussystemAttribute
    {
        public string LastInstallPath { get; set; }
        public string lastInstallEdition { get; set; }
        public string LastInstallVersion { get; set; }
        public string DBserverPath { get; set; }
        public string AppServerPath { get; set; }
        public string server { get; set; }
        public string type { get; set; }
        public string instance { get; set; }
        public string user { get; set; }
        public string password { get; set; }
        public string MaxVersion { get; set; }
    }

    /// <summary>A db record of T+'s DataBaseConfig.xml</summary>
    public class config
    {
        public TplussystemAttribute db { get; set; } = new TplussystemAttribute();
    }

    /// <summary>T6: its system database has T3's tables, so T3's code serves it.</summary>
    public class DBST6 : DBST3
    {
    }
}
