/*
 * Shape of the JSON reply SendPostData deserializes; Json.NET maps reply fields onto these
 * lowercase, underscored properties by name.
 */
namespace Lanmeria.TP.DataExport.Common
{
    public class ServiceReturnObject
    {
        public bool result { get; set; }

        public string session_id { get; set; }

        public string user_id { get; set; }

        public string key { get; set; }

        public string message { get; set; }

        public string encrypt_data { get; set; }

        public string[] commands { get; set; }
    }
}
