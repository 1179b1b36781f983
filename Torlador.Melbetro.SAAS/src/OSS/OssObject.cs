/*
 * Two mutable contracts for storage reads. One carries an object's content stream, content type,
 * existence flag and response status. The other carries an object's listing metadata together with
 * the bucket's bound domain and its extranet and intranet endpoints.
 */
using System.IO;

namespace Torlador.Melbetro.SAAS.OSS
{
    public interface IOssObject
    {
        string ContentType { get; set; }

        Stream Content { get; set; }

        bool ObjectExists { get; set; }

        string ResponeStatus { get; set; }
    }

    public interface IOssObjectSummary
    {
        /// <summary>
        /// 所属空间名称
        /// </summary>
        string BucketName { get; set; }

        /// <summary>
        /// 对象名称Key
        /// </summary>
        string Key { get; set; }

        string ETag { get; set; }

        /// <summary>
        /// 对象大小
        /// </summary>
        long Size { get; set; }

        /// <summary>
        /// Held as a long rather than a DateTime, and this contract does not fix its unit.
        /// </summary>
        long LastModified { get; set; }

        string StorageClass { get; set; }

        /// <summary>
        /// 空间绑定域名
        /// </summary>
        string BindDomainName { get; set; }

        /// <summary>
        /// 外网访问Endpoint（比如公司的服务/本应用只使用外网）
        /// </summary>
        string ExtranetEndpoint { get; set; }

        /// <summary>
        /// 内网访问Endpoint（比如应用程序和OSS是在公司内网中）
        /// </summary>
        string IntranetEndpoint { get; set; }
    }
}
