/*
 * Defines an enum whose first eight members take 0 to 7 implicitly.
 */
namespace ObdeDor.SystemMedical
{
    public enum CheckName
    {
        OSver,
        Memory,
        SQLver,
        WindowsFreeSpace,
        SQLPWD,
        AutoBackup,
        AutoBackupFreeSpace,
        DBCC_CHECKDB,
        /// <summary>
        /// Finish is explicitly 999, leaving a gap after DBCC_CHECKDB (7).
        /// </summary>
        Finish = 999
    }
}
