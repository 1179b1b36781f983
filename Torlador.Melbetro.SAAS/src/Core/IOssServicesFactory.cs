using Torlador.Melbetro.Core;
using Torlador.Melbetro.Factory;
using System.IO;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// 服务提供商接口 - OSS 服务
    /// </summary>
    public interface IOssServicesFactory : IServicesFactory<IOssInnerService>, IService
    {
        /// <summary>
        /// 获取对象存储Bucket
        /// </summary>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <returns></returns>
        Task<IOssBucket> GetOssBucketInfo(OssServiceProviderCode spCode, string bucketKey);

        /// <summary>
        /// 检查Bucket是否存在
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <returns></returns>
        Task<bool> CheckBucketExists(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey);

        /// <summary>
        /// 获取OSS对象基本信息
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        Task<IOssObjectSummary> GetOssObjectSummary(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, string key);

        /// <summary>
        /// 获取OSS对象列表
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="path">路径</param>
        /// <param name="returnType">返回文件URL类型</param>
        /// <returns></returns>
        Task<ActionExecuteResult<string[]>> GetOssObjectList(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, string path, OssObjectReturnType returnType = OssObjectReturnType.FullBindDomainUrl);

        /// <summary>
        /// 获取OSS对象列表
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="returnType">返回文件URL类型</param>
        /// <returns></returns>
        Task<ActionExecuteResult<string[]>> GetOssObjectList(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, OssObjectReturnType returnType = OssObjectReturnType.FullBindDomainUrl);

        /// <summary>
        /// 上传OSS对象
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="fileStream">文件流</param>
        /// <param name="path">路径</param>
        /// <param name="fileName">文件名</param>
        /// <param name="withMd5">是否返回Md5Hash值 如果是，返回带md5的相对路径，如果不是，返回 全路径</param>
        /// <returns></returns>
        Task<string> PutOssObject(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, Stream fileStream, string path, string fileName, bool withMd5 = false);

        /// <summary>
        /// 获取OSS对象内容（返回字符串）
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        Task<string> GetOssObjectContent(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, string path, string fileName);

        /// <summary>
        /// 获取OSS对象内容（返回字符串）
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        Task<string> GetOssObjectContent(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, string fileName);

        /// <summary>
        /// 删除OSS对象
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        Task<bool> DeleteOssObject(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, string path, string fileName);

        /// <summary>
        /// 删除OSS对象
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        Task<bool> DeleteOssObject(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, string fileName);
    }
}
