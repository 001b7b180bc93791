/*
 * Groups client and user credential values as settable strings, each initialized so that an unset
 * property reads its default instead of null.
 */
namespace ObdeDor
{
    public class Client_Authentication
    {
        public string client_id { get; set; } = "YOUR_CLIENT_ID";
        public string client_secret { get; set; } = "YOUR_CLIENT_SECRET";
        public string auth_username { get; set; } = "";
        public string password { get; set; } = "";
        public string endpoint_id { get; set; } = "";
        public string needOrgLists { get; set; } = "0";
    }
}
