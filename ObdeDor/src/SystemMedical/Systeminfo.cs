namespace ObdeDor.SystemMedical
{
    /// <summary>
    /// Collects the results of one health-check run. Several fields carry numbers pre-formatted by
    /// GetFileSize for display and upload.
    /// </summary>
    public  class Systeminfo
    {
        /// <summary>
        /// 系统对外名称
        /// </summary>
        public string FriendlyName { get; set; }

        /// <summary>
        /// 构建版本
        /// </summary>
        public int BuildVersion { get; set; }
        /// <summary>
        /// 操作系统版本详细
        /// </summary>
        /// <returns></returns>
        public string WinVer { get { return FriendlyName + "  " + OSVersion; } }
        /// <summary>
        /// 操作系统版本 
        /// </summary>
        public string OSVersion { get; set; } = "";
        /// <summary>
        /// 系统内存 B
        /// </summary>
        public long TotalPhysicalMemory { get; set; }
        /// <summary>
        /// 物理内存转汉字
        /// </summary>
        public string TotalPhysicalMemoryB { get; set; } = "0GB";
        /// <summary>
        /// 系统可用磁盘大小
        /// </summary>
        public long WindowsFreeSpace { get; set; }
        /// <summary>
        /// 系统可用磁盘大小汉字
        /// </summary>
        public string WindowsFreeSpaceB { get; set; } = "0MB";
        /// <summary>
        /// 数据库版本
        /// </summary>
        public string SQLVersion { get; set; }
        /// <summary>
        /// 数据库版本名 2013
        /// </summary>
        public string SQLVersionName { get; set; }
        /// <summary>
        /// 数据库版本过滤
        /// </summary>
        public string SQLVer { get; set; }
        /// <summary>
        /// 数据库是否没有密码
        /// </summary>
        public bool SQLPassWord { get; set; }
        /// <summary>
        /// 是否自动备份
        /// </summary>
        public bool isAutoBackup { get; set; }
        /// <summary>
        /// 自动备份目录
        /// </summary>
        public string AutoBackupPath { get; set; }
        /// <summary>
        /// 自动备份目录剩余空间（汉字）
        /// </summary>
        public string AutoBackupPathFreeSpaceB { get; set; }
        /// <summary>
        /// 自动备份目录剩余空间（字节）
        /// </summary>
        public long AutoBackupPathFreeSpace { get; set; }
        
    }


}
