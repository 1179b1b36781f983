namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// OSS对象摘要信息
    /// </summary>
    public interface IOssObjectSummary
    {
        /// <summary>
        /// OSS带前缀的Bucket名称
        /// </summary>
        string BucketName { get; set; }
        /// <summary>
        /// OSS对象的Key，文件路径信息
        /// </summary>
        string Key { get; set; }
        /// <summary>
        /// ETag
        /// </summary>
        string ETag { get; set; }
        /// <summary>
        /// 文件大小
        /// </summary>
        long Size { get; set; }
        /// <summary>
        /// 最后修改时间
        /// </summary>
        long LastModified { get; set; }
        /// <summary>
        /// 对象存储的格式类型(非扩展名)
        /// </summary>
        string StorageClass { get; set; }
        /// <summary>
        /// OSS绑定域名名称 (可能为null)
        /// </summary>
        string BindDomainName { get; set; }
        /// <summary>
        /// 外部访问地址
        /// </summary>
        string ExtranetEndpoint { get; set; }
        /// <summary>
        /// 内部访问地址 
        /// </summary>
        string IntranetEndpoint { get; set; }
    }
}
