using Torlador.Melbetro.Core;
using Torlador.Melbetro.Factory;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// 文件(图片)存储服务
    /// </summary>
    public interface IOssInnerService : IFactoryInnerService, IService
    {
        /// <summary>
        /// 当前服务的API的提供商代码
        /// </summary>
        OssServiceProviderCode ProviderCode { get; }

        /// <summary>
        /// Gets the bucket's settings, including its endpoints and bound domain. Note the defaults:
        /// both PutOssObject overloads here default withMd5 to false, while PutImageObject defaults
        /// it to true and IAliyunOssSdkService defaults every upload to true. Callers switching
        /// between the two interfaces change MD5 behaviour unless they pass the flag explicitly.
        /// Uploads here return only the object URL as a string, not a response object.
        /// GetOssObjectList defaults to FullBindDomainUrl, so callers get bind-domain URLs unless
        /// they ask for another return type. There are two GetOssObjectContent overloads: one takes
        /// path and fileName separately, the other takes only a file name. The factory's methods
        /// pair an OssServiceProviderCode with the bucket key, and ProviderCode identifies which
        /// provider this service implements.
        /// </summary>
        Task<IOssBucket> GetOssBucketInfo(string bucketKey);
        /// <summary>
        /// 检查文件桶是否已经存在
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <returns></returns>
        Task<bool> CheckBucketExists(string bucketKey);
        /// <summary>
        /// 获取OSS对象的摘要信息
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="ossKey"></param>
        /// <returns></returns>
        Task<IOssObjectSummary> GetOssObjectSummary(string bucketKey, string ossKey);
        /// <summary>
        /// 删除指定的OSS对象
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="objectKey"></param>
        /// <returns></returns>
        Task<bool> DeleteOssObject(string bucketKey, string objectKey);
        /// <summary>
        /// 获取OSS对象列表
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="pathPrefix"></param>
        /// <param name="returnType"></param>
        /// <returns></returns>
        Task<ActionExecuteResult<string[]>> GetOssObjectList(string bucketKey, string pathPrefix, OssObjectReturnType returnType = OssObjectReturnType.FullBindDomainUrl);
        /// <summary>
        /// 获取文本类型的指定的Object的内容, 
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        Task<string> GetOssObjectContent(string bucketKey, string path, string fileName);
        /// <summary>
        /// 获取文本类型的指定的Object的内容, 
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        Task<string> GetOssObjectContent(string bucketKey, string fileName);
        /// <summary>
        /// 上传图片类型的Object
        /// </summary>
        /// <param name="bucketKey">bucket key</param>
        /// <param name="path">object路径</param>
        /// <param name="fileStream">文件流</param>
        /// <param name="fileName">文件名称</param>
        /// <param name="withMd5">是否启用md5</param>
        /// <param name="segmentApiName">图片分割服务</param>
        /// <param name="segmentBucketKey">图片分割服务的bucket key</param>
        /// <param name="segmentPath">图片分割服务的Object路径</param>
        /// <returns>上传成功后的objectUrl</returns>
        Task<string> PutImageObject(string bucketKey, string path, Stream fileStream, string fileName, bool withMd5 = true, string segmentApiName = "", string segmentBucketKey = "", string segmentPath = "");
        /// <summary>
        /// 上传一个Object
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="path"></param>
        /// <param name="fileStream"></param>
        /// <param name="fileName"></param>
        /// <param name="withMd5"></param>
        /// <returns></returns>
        Task<string> PutOssObject(string bucketKey, string path, Stream fileStream, string fileName, bool withMd5 = false);
        /// <summary>
        /// 上传二进制文本为对象
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="path"></param>
        /// <param name="file"></param>
        /// <param name="fileName"></param>
        /// <param name="withMd5"></param>
        /// <returns></returns>
        Task<string> PutOssObject(string bucketKey, string path, byte[] file, string fileName, bool withMd5 = false);
    }
}
