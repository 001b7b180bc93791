/*
 * Plain string properties for a storage endpoint, bucket, path and temporary credentials: key id,
 * secret and security token.
 */
namespace Lanmeria.TP.DataExport.Common
{
    /// <summary>
    /// Oss key信息
    /// </summary>
    public class OssKeyInfo
    {   
        public string endpoint { get; set; }

        public string accessKeyId { get; set; }

        public string accessKeySecret { get; set; }

        public string bucketName { get; set; }

        public string ossPath { get; set; }

        public string securityToken { get; set; }
    }
}
