/*
 * Pairs a result string with an auth_code, both settable and initially null.
 */
using DSkin.Controls;
using DSkin.DirectUI;
using System.Windows.Forms;
namespace ObdeDor
{
    public class Login_Code
    {
        public string result { get; set; }
        public string auth_code { get; set; }
    }
}
