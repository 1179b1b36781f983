using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using System.Runtime.Serialization;


namespace Torlador.Melbetro.SAAS.Oss
{
    /// <summary>
    /// 存储桶枚举
    /// </summary>
    public enum OssServiceProviderCode
    {

        /// <summary> 阿里云OSS
        /// 阿里云通用 Range GET 请求支持从响应结果的顶部（向上不超过200 KB）获取自定义元数据。
        /// </summary>
        [EnumMember(Value = "Aliyun")]
        [Text("阿里云", LangCode.zh_CN)]
        Aliyun,
        /// <summary>
        /// AWS的S3
        /// </summary>
        [EnumMember(Value = "AWS")]
        [Text("亚马逊AWS", LangCode.zh_CN)]
        AWS,
        /// <summary>
        /// Azure的
        /// </summary>
        [EnumMember(Value = "Azure")]
        [Text("微软Azure", LangCode.zh_CN)]
        Azure,
        /// <summary>
        /// 腾讯云
        /// </summary>
        [EnumMember(Value = "Tencent")]
        [Text("腾讯云", LangCode.zh_CN)]
        Tencent,
        /// <summary>
        /// 华为云 
        /// </summary>
        [EnumMember(Value = "HuaWei")]
        [Text("华为云", LangCode.zh_CN)]
        HuaWei
    }

    /// <summary>
    /// Names which provider and bucket a configured storage uses, and the directory inside it.
    /// </summary>
    public interface IOssBucketConfig
    {
        /// <summary>
        /// 标识
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 对应的存储桶服务商代码
        /// </summary>
        public OssServiceProviderCode ProviderCode { get; }
        /// <summary>
        /// 存储桶名称 <see cref="IOssBucket.Name"/>
        /// </summary>
        public string BucketKey { get; }
        /// <summary>
        /// 存储目录
        /// </summary>
        public string Directory { get; }
    }
}
