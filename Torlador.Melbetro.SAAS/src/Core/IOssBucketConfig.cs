namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// OSS Storage配置信息
    /// </summary>
    public interface IOssBucketConfig
    {
        /// <summary>
        /// 服务提供商的代码
        /// </summary>
        OssServiceProviderCode ProviderCode { get; }
        /// <summary>
        /// Bucket的Key
        /// </summary>
        string BucketKey { get; }
        /// <summary>
        /// 文件的目录路径
        /// </summary>
        string Directory { get; }
    }
}
