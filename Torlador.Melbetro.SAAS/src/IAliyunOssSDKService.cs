using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.Entities;
using Torlador.Melbetro.SAAS.OSS;


namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// 阿里云的对象存储OSS SDK服务
    /// </summary>
    public interface IAliyunOssSDKService : IService
    {

        #region 存储桶（Bucket）操作
        /// <summary>
        /// 获取OSS 存储桶（Bucket）信息
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <returns></returns>
        Task<IOssBucket> GetOssBucketInfoAsync(string bucketKey);

        /// <summary>
        /// Use this before uploads to a bucket key that may not be configured.
        /// </summary>
        Task<bool> CheckBucketExistsAsync(string bucketKey);

        #endregion

        #region 存储对象（Object）操作
        /// <summary>
        /// 上传普通对象/表单方式上传
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="filePath"></param>
        /// <param name="fileStream"></param>
        /// <param name="fileName"></param>
        /// <param name="withMd5"></param>
        /// <returns></returns>
        Task<IOssObjectPutResponse> PutOssObjectAsync(string bucketKey, string filePath, Stream fileStream, string fileName, bool withMd5 = true);

        /// <summary>
        /// 流式上传对象/form表单方式上传
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="filePath"></param>
        /// <param name="file"></param>
        /// <param name="fileName"></param>
        /// <param name="withMd5"></param>
        /// <returns></returns>
        Task<IOssObjectPutResponse> PutOssObjectAsync(string bucketKey, string filePath, byte[] file, string fileName, bool withMd5 = true);

        /// <summary>
        /// 获取对象信息
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="ossKey"></param>
        /// <returns></returns>
        Task<IOssObjectSummary?> GetOssObjectSummaryAsync(string bucketKey, string ossKey);


        /// <summary>
        /// 获取用户指定文件夹下的文件列表
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="pathPrefix"></param>
        /// <returns></returns>
        Task<ActionExecuteResult<OssObjectListRespone>> GetOssObjectListAsync(string bucketKey, string pathPrefix);

        /// <summary>
        /// 下载对象
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="ossKey"></param>
        /// <returns></returns>
        Task<IOssObject?> GetOssObjectAsync(string bucketKey, string ossKey);

        /// <summary>
        /// 获取Oss 文本对象的内容，仅适合TEXT内容
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="ossKey"></param>
        /// <returns></returns>
        Task<string?> GetOssObjectContentAsync(string bucketKey, string ossKey);
        /// <summary>
        /// 删除对象
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="objectKey"></param>
        /// <returns></returns>
        Task<bool> DeleteOssObjectAsync(string bucketKey, string objectKey);
        #endregion

    }
}
