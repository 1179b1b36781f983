namespace Torlador.Melbetro.SAAS.OSS
{
    /// <summary>
    /// OSS Bucket
    /// </summary>
    public interface IOssBucket
    {
        /// <summary>
        /// OSS空间表Key，业务代码中可能每个保存一个空间KEY
        /// </summary>
        string Key { get; }

        /// <summary>
        /// Bucket
        /// </summary>
        string Name { get; }        
        
        /// <summary>
        /// 是否私有空间
        /// </summary>
        bool IsPrivatization { get; }

        /// <summary>
        /// EndPoint
        /// </summary>
        string EndPoint { get; }

        /// <summary>
        /// 外网访问Endpoint（比如公司的服务/本应用只使用外网）
        /// </summary>
        string ExtranetEndpoint { get; }

        /// <summary>
        /// 内网访问Endpoint（比如应用程序和OSS是在公司内网中）
        /// </summary>
        string IntranetEndpoint { get; }

        /// <summary>
        /// 已绑定的域名
        /// </summary>
        string BindDomainName { get; }
    }

    /// <summary>
    /// Maps a business Key to a provider bucket. Key is the only setter, so it can be assigned
    /// after creation while the rest stay read-only. Directory is the root folder under that
    /// bucket.
    /// </summary>
    public interface IOssBucketConfig
    {
        /// <summary>
        /// Bucket Key
        /// </summary>
        string Key { get; set; }

        /// <summary>
        /// 云厂商
        /// </summary>
        OssServiceCode ProviderCode { get; }

        /// <summary>
        /// Bucket
        /// </summary>
        string BucketKey { get; }

        /// <summary>
        /// 空间对象供应数据下的主目录
        /// </summary>
        string Directory { get; }
    }
}
