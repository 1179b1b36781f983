namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// OssBucket对象类型
    /// </summary>
    public interface IOssBucket
    {
        /// <summary>
        /// Bucket的Key
        /// </summary>
        string Key { get; }
        /// <summary>
        /// Bucket名称
        /// </summary>
        string Name { get; }
        /// <summary>
        /// 是否私有化
        /// </summary>
        bool IsPrivatization { get; }
        /// <summary>
        /// 服务端点
        /// </summary>
        string EndPoint { get; }
        /// <summary>
        /// 外网服务端点
        /// </summary>
        string ExtranetEndpoint { get; }
        /// <summary>
        /// 内网服务端点
        /// </summary>
        string IntranetEndpoint { get; }
        /// <summary>
        /// 绑定的域名
        /// </summary>
        string BindDomainName { get; }
    }
}
