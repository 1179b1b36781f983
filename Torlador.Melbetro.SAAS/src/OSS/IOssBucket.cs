namespace Torlador.Melbetro.SAAS.Oss
{
    /// <summary>
    /// Read-only view of a bucket and the addresses it can be reached by.
    /// </summary>
    public interface IOssBucket
    {
        /// <summary>
        /// 标记
        /// </summary>
        public string Key { get; }
        /// <summary>
        ///  存储桶名称
        /// </summary>
        public string Name { get; }
        /// <summary>
        /// 是否已经被私有化处理(私有化桶无法通过  访问域名 和 绑定域名 访问)
        /// </summary>
        public bool IsPrivatization { get; }
        /// <summary>
        /// 访问域名
        /// </summary>
        public string EndPoint { get; }
        /// <summary>
        /// 外网地址
        /// </summary> 
        public string ExtranetEndpoint { get; }
        /// <summary> 
        /// 内网地址
        /// </summary>
        public string IntranetEndpoint { get; }
        /// <summary>
        /// 绑定域名
        /// </summary>
        public string BindDomainName { get; }
    }
}
