/*
 * Links a configuration key to a storage provider code, a bucket key and a directory, as a
 * settable IOssBucketConfig with no logic.
 */
using Torlador.Melbetro.SAAS.OSS;
using Torlador.Melbetro.WebApi;

namespace Torlador.Melbetro.SAAS.Entities
{
    class OssBucketConfigInfo : IOssBucketConfig
    {
        public string Key { get; set; }
        
        public OssServiceCode ProviderCode { get; set; }
        
        public string BucketKey { get; set; }
        
        public string Directory { get; set; }
    }
}
