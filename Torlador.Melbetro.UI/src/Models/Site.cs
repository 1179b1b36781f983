using System;

namespace Torlador.Melbetro.UI.Models
{
    /// <summary>
    /// Plain settings holder. Setters do no checking, so whoever assigns PathPrefix must keep its
    /// leading slash, and DomainName or PathPrefix may still be null.
    /// </summary>
    public class Site
    {
        /// <summary>
        /// 域名
        /// </summary>
        public string DomainName { get; set; }   

        /// <summary>
        /// 如果有路径前缀则必须增加，以/开头
        /// </summary>
        public string PathPrefix { get; set; }

        public string SourceHost { get; set; }

        public string DefaultIndex { get; set; }

        public string AppJs { get; set; }

        /// <summary>
        /// 站点状态
        /// </summary>
        public int  Status { get; set; }
    }

    public class VirtualFile
    {
        /// <summary>
        /// 站点标识
        /// </summary>
        string SiteId { get; set; }

        /// <summary>
        /// 页面地址路径
        /// </summary>
        string Path { get; set; }
             

        /// <summary>
        /// 页面类型
        /// </summary>
        string Type { get; set; }
    }
}
