using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.OssServices;
using Torlador.Melbetro.Serialization;

namespace Torlador.Melbetro.SAAS.Oss
{
    /// <summary>
    /// A fetched object with its content as a stream.
    /// </summary>
    public interface IOssObject
    {
        /// <summary>
        /// 文件类型
        /// </summary>
        public string ContentType { get; set; }
        /// <summary>
        /// 文件内容
        /// </summary>
        public Stream Content { get; set; }
        /// <summary>
        /// 判断是否存在
        /// </summary>
        public bool ObjectExists { get; set; }
        /// <summary>
        /// 200
        /// </summary>
        public string ResponeStatus { get; set; }
    }


    /// <summary>
    /// Metadata of a stored object, plus the bucket addresses needed to turn its key into a full
    /// URL.
    /// </summary>
    public interface IOssObjectSummary
    {
        //<Key></Key>
        //<LastModified>2022-08-09T16:49:39.000Z</LastModified> Unix时间戳
        //<ETag>"72C29C3B27B7D7372BC68C003DB61C3A"</ETag>
        //<Type>Normal</Type>
        //<Size>5448</Size> 文件大小
        //<StorageClass>Standard</StorageClass> 存储类型

        /// <summary>
        /// 存储桶
        /// </summary>
        public string BucketName { get; set; }
        /// <summary>
        /// Oss的Key
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 文件Md5     注意：加密客户端下载的加密对象ETag值不是Content-MD5
        /// </summary>
        public string ETag { get; set; }

        /// <summary>
        /// 文件大小,（以字节为单位 1字节= 8比特 = 1 B）
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// 最近一次修改时间,Unix时间戳
        /// </summary>
        public long LastModified { get; set; }

        /// <summary>
        /// 存储类型
        /// </summary>
        public string StorageClass { get; set; }
        /// <summary>
        /// 绑定的域名,格式为http://bucketname.oss-cn-qingdao.aliyuncs.com/
        /// </summary>
        public string BindDomainName { get; set; }
        /// <summary>
        /// 外部地址
        /// </summary>
        public string ExtranetEndpoint { get; set; }
        /// <summary>
        /// 内部地址
        /// </summary>
        public string IntranetEndpoint { get; set; }
    }
}
