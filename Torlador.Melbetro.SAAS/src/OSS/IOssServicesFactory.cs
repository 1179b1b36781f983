using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.SAAS.UnionApp;
using Torlador.Melbetro.Factory;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.SAAS.OSS
{
    /// <summary>
    /// Oss服务适配工厂
    /// </summary>
    public interface IOssServicesFactory : IServicesFactory<IOssInnerService>, IService
    {
        #region Bucket 相关

        /// <summary>
        /// 获取Oss存储桶信息
        /// </summary>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <returns></returns>
        Task<IOssBucket> GetOssBucketInfo( OssServiceCode spCode, string bucketKey );

        /// <summary>
        /// 检测Oss存储桶是否存在
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <returns></returns>
        Task<bool> CheckBucketExists( IMerchant merchant, OssServiceCode spCode, string bucketKey );

        /// <summary>
        /// 获取Oss存储桶对象摘要信息
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        Task<IOssObjectSummary> GetOssObjectSummary( IMerchant merchant, OssServiceCode spCode, string bucketKey, string key );

        /// <summary>
        /// 获取Oss存储桶对象列表
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="path"></param>
        /// <returns>Oss对象路径数组</returns>
        Task<ActionExecuteResult<string[]>> GetOssObjectList( IMerchant merchant, OssServiceCode spCode, string bucketKey, string path, OssObjectReturnType returnType = OssObjectReturnType.FullBindDomainUrl );

        /// <summary>
        /// 获取Oss存储桶对象列表
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <returns>Oss对象（文件路径）数组数组</returns>
        Task<ActionExecuteResult<string[]>> GetOssObjectList( IMerchant merchant, OssServiceCode spCode, string bucketKey, OssObjectReturnType returnType = OssObjectReturnType.FullBindDomainUrl );

        #endregion


        #region Object 相关

        /// <summary>
        /// 创建Oss对象
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="fileStream"></param>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <param name="withMd5"></param>
        /// <returns></returns>
        Task<string> PutOssObject( IMerchant merchant, OssServiceCode spCode, string bucketKey, Stream fileStream, string path, string fileName, bool withMd5 = false );

        /// <summary>
        /// 获取Oss对象
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        Task<IOssObject> GetOssObject( IMerchant merchant, OssServiceCode spCode, string bucketKey, string path, string fileName );


        /// <summary>
        /// 获取Oss对象内容
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        Task<string> GetOssObjectContent( IMerchant merchant, OssServiceCode spCode, string bucketKey, string path, string fileName );

        /// <summary>
        /// 删除Oss对象
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        Task<bool> DeleteOssObject( IMerchant merchant, OssServiceCode spCode, string bucketKey, string path, string fileName );

        /// <summary>
        /// 删除Oss对象
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        Task<bool> DeleteOssObject( IMerchant merchant, OssServiceCode spCode, string bucketKey, string fileName );

        #endregion
    }


    /// <summary>
    /// OSS服务标识码
    /// </summary>
    public enum OssServiceCode
    {
        /// <summary>
        /// 阿里云对象存储
        /// </summary>
        [Value( "TextMember", "{{=Name}}({{=Description}})" )]
        [Value( "ObjectType", "Torlador.Aliyun.OSS.Models.OssBucket" )]
        [EnumMember( Value = "Aliyun" )]
        [Text( "阿里云", LangCode.zh_CN )]
        Aliyun,

        /// <summary>
        /// 亚马逊AWS
        /// </summary>
        [Value( "objectType" )]
        [EnumMember( Value = "AWS" )]
        [Text( "亚马逊AWS", LangCode.zh_CN )]
        AWS,

        /// <summary>
        /// 微软 Azure
        /// </summary>
        [EnumMember( Value = "Azure" )]
        [Text( "微软Azure", LangCode.zh_CN )]
        Azure,

        /// <summary>
        /// Tencent has the implicit value 3, and HuaWei has 4. These numbers follow from
        /// declaration order, so inserting or reordering members above this point changes the
        /// number of every later provider. Any stored or transmitted numeric code would then map to
        /// a different provider. The EnumMember value is the name that EnumMemberAttribute-aware
        /// serializers, such as DataContract serialization, read and write, so changing it breaks
        /// text already persisted under the old name. Unlike Aliyun, this member has no Value
        /// attributes, so nothing here supplies an object type or a text template for it.
        /// </summary>
        [EnumMember( Value = "Tencent" )]
        [Text( "腾讯云", LangCode.zh_CN )]
        Tencent,

        /// <summary>
        /// HuaWei is the last member with an EnumMember name. FTP, SFTP and NetDisk below carry
        /// only Text, so EnumMember-aware serializers fall back to the member identifier for them,
        /// and renaming those identifiers changes their serialized form.
        /// </summary>
        [EnumMember( Value = "HuaWei" )]
        [Text( "华为云", LangCode.zh_CN )]
        HuaWei,

        /// <summary>
        /// FTP 服务器
        /// </summary>
        [Text( "FTP文件服务器", LangCode.zh_CN )]
        FTP,

        /// <summary>
        /// SFTP 服务器
        /// </summary>
        [Text( "SFTP文件服务器", LangCode.zh_CN )]
        SFTP,

        /// <summary>
        /// 网盘
        /// </summary>
        [Text( "网盘", LangCode.zh_CN )]
        NetDisk
    }

    /// <summary>
    /// Oss对象返回类型
    /// </summary>
    public enum OssObjectReturnType
    {
        /// <summary>
        /// 返回相对路径地址，类似 345/5836/path/filename.ext 或 cover-345/5836/path/filename.ext
        /// </summary>
        Short,

        /// <summary>
        /// 返回完整 HTTPS / HTTP 请求路径，绑定了域名
        /// </summary>
        FullBindDomainUrl,

        /// <summary>
        /// 返回公网 HTTPS / HTTP 请求路径
        /// </summary>
        FullExtranetUrl,

        /// <summary>
        /// 返回内网 HTTPS / HTTP 请求路径
        /// </summary>
        FullIntranet
    }
}
