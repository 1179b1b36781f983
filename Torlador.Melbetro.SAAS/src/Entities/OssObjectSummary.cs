/*
 * One entry of a storage listing: bucket name, key, ETag, size, last-modified time as a long,
 * storage class, and the bucket's bound domain and extranet and intranet endpoints.
 */
using Torlador.Melbetro.SAAS.OSS;

namespace Torlador.Melbetro.SAAS.Entities
{
    public class OssObjectSummary : IOssObjectSummary
    {
        public string BucketName { get; set; }
        public string Key { get; set; }
        public string ETag { get; set; }
        public long Size { get; set; }
        public long LastModified { get; set; }
        public string StorageClass { get; set; }

        public string BindDomainName { get; set; }

        public string ExtranetEndpoint { get; set; }
        public string IntranetEndpoint { get; set; }
    }
}
