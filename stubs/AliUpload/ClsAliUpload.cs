// Stand-in for the AliUpload COM object (usage statistics of the accounting products): a plain class
// with the one call ReportTax makes. No COM server registers it here, so creating it by CLSID fails.
using System.Runtime.InteropServices;

namespace AliUpload
{
    [Guid("BBA85A4E-6E2D-4DC6-8DC9-AE397B2632BF")]
    public class ClsAliUpload
    {
        public void AliUpload(string dogId, string product, string module, string type, string count)
        {
        }
    }
}
