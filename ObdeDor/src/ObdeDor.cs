/*
 * Defines two data holders made only of string properties, with no logic. One pairs an error code
 * with an auth_result, and the other carries account, organization and token details along with
 * its own auth_result. Neither class initializes its properties, so any field that is never set
 * stays null.
 */
namespace ObdeDor
{
    public class CIAerror
    {
        public string errorCode { get; set; }
        public string auth_result { get; set; }
    }
    public class UserInfo
    {
        public string org_name { get; set; }
        public string org_type { get; set; }
        public string orgFullName { get; set; }
        public string org_account { get; set; }
        public string headPicture { get; set; }
        public string loginKey { get; set; }
        public string is_initial { get; set; }
        public string expires_in { get; set; }
        public string orgName { get; set; }
        public string userType { get; set; }
        public string org_id { get; set; }
        public string username { get; set; }
        public string org_full_name { get; set; }
        public string user_lanmeria_id { get; set; }
        public string email { get; set; }
        public string name { get; set; }
        public string user_id { get; set; }
        public string refresh_token { get; set; }
        /// <summary>
        /// headPicture and headPictrue are distinct properties, so setting one leaves the other
        /// unchanged.
        /// </summary>
        public string headPictrue { get; set; }
        public string access_token { get; set; }
        public string orgDomain { get; set; }
        public string auth_result { get; set; }
        public string mobile { get; set; }
    }
}
