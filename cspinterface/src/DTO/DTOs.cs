namespace cspinterface.DTO
{
    public class ResultDTO
    {
        public bool IsSuccess { get; set; }
        public string ErrCode { get; set; }
        public string ErrDesc { get; set; }
        public string RetResult { get; set; } = string.Empty;
    }

    public class CloudUserDTO : ResultDTO
    {
        public string UserID { get; set; }
        public string Identify { get; set; }
        public string AccessToken { get; set; }
    }

    public class CloudOrgDTO : ResultDTO
    {
        public string OrgId { get; set; }
        public string OrgFullName { get; set; }
    }

    public class SubAppDetailInfoDTO
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string License { get; set; }
        public string Status { get; set; }
        public string Type { get; set; }
        public string AuthenticationType { get; set; }
        public string AppId { get; set; }
        public string AppName { get; set; }
    }

    public class LicenseInfo
    {
        public string CardNo { get; set; }
        public string CDKey { get; set; }
    }
}
