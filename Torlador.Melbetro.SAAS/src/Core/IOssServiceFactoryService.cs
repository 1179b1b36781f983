using Torlador.Melbetro.Core;
using Torlador.Melbetro.Factory;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// OSS文件存储服务接口
    /// </summary>
    public interface IOssServiceFactoryService : IServicesFactory<IOssInnerService>, IService
    {
        #region Bucket
        /// <summary>
        /// 获取指定OSS Bucket信息
        /// </summary>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <returns></returns>
        Task<IOssBucket> GetOssBucketInfo(OssServiceProviderCode spCode, string bucketKey);
        /// <summary>
        /// 检查文件桶是否已经存在
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <returns></returns>
        Task<bool> CheckBucketExists(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey);
        #endregion

        #region Object

        /// <summary>
        /// 获取指定OSS Bucket的Object的摘要信息
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        Task<IOssObjectSummary> GetOssObjectSummary(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, string key);
        /// <summary>
        /// 获取指定OSS Bucket的Object列表
        /// objects=$return$1
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="path"></param>
        /// <param name="returnType"></param>
        /// <returns></returns>
        Task<ActionExecuteResult<string[]>> GetOssObjectList(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, string path, OssObjectReturnType returnType = OssObjectReturnType.FullBindDomainUrl);
        /// <summary>
        /// 获取指定OSS Bucket的Object列表
        /// objects=$return$1
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="returnType"></param>
        /// <returns></returns>
        Task<ActionExecuteResult<string[]>> GetOssObjectList(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, OssObjectReturnType returnType = OssObjectReturnType.FullBindDomainUrl);
        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="fileStream"></param>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <param name="withMd5"></param>
        /// <returns></returns>
        Task<string> PutOssObject(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, Stream fileStream, string path, string fileName, bool withMd5 = false);
        /// <summary>
        /// 上传图片, 并按需生成
        /// 对于视图类型的Object支持对图像进行缩放、裁剪、水印、格式转换等操作，满足图片处理需求
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="fileStream"></param>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <param name="widthMd5"></param>
        /// <param name="segmentApiName"></param>
        /// <param name="segmentBucketKey"></param>
        /// <param name="segmentPath"></param>
        /// <returns></returns>
        Task<string> PutImageObject(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, Stream fileStream, string path, string fileName, bool widthMd5 = true,
            string segmentApiName = "", string segmentBucketKey = "", string segmentPath = "");
        /// <summary>
        /// 获取文件
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        Task<string> GetOssObjectContent(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, string path, string fileName);
        /// <summary>
        /// 获取文件
        /// objects=$return$1
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        Task<string> GetOssObjectContent(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, string fileName);
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        Task<bool> DeleteOssObject(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, string path, string fileName);
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        Task<bool> DeleteOssObject(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, string fileName);
        #endregion
    }
}
