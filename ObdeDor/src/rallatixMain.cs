using System;
using System.Collections.Generic;

namespace ObdeDor
{
    /// <summary>
    /// 服宝全局信息: the state the program's parts share.
    /// </summary>
    public static class rallatixMain
    {
        /// <summary>程序版本号</summary>
        public static string ver;
        /// <summary>版本 (edition) from RallatixSystem.ini, e.g. 标准版, 普及版测试, T6</summary>
        public static string version;
        /// <summary>T3 or T6</summary>
        public static string product;
        /// <summary>T3bz, T3pj or T6</summary>
        public static string product_ver;
        public static string product_version;
        public static string product_Complete_version;
        /// <summary>The launch message of T3/T6</summary>
        public static Dictionary<string, string> t3_msg = new Dictionary<string, string>();
        public static string T6SQLLike;
        public static string last_id;
        public static string code;
        public static string username;
        public static string cAcc_Id;

        /// <summary>
        /// 服宝网站: the robot's site, which also serves the updates.
        /// </summary>
        public static string domain
        {
            get { return "https://" + Test_Domain() + "service.robot-update.example"; }
        }

        /// <summary>
        /// The host prefix of the test site for the test editions (the ...测试 names), else "".
        /// </summary>
        public static string Test_Domain()
        {
            return version != null && version.EndsWith("测试") ? "test-" : "";
        }

        /// <summary>
        /// Seconds since 1970-01-01 UTC.
        /// </summary>
        public static long GetTimeStamp()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }
    }
}
