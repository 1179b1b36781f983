using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.Entities;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// 直接使用阿里云OSS的SDK服务接口
    /// </summary>
    public interface IAliyunOssSdkService : IService
    {
        /// <summary>
        /// 获取Bucket的基础信息
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <returns></returns>
        Task<IOssBucket> GetOssBucketInfo(string bucketKey);
        /// <summary>
        /// 获取Bucket是否存在
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <returns></returns>
        Task<bool> CheckBucketExists(string bucketKey);
        /// <summary>
        /// 获取Object的信息
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="ossKey"></param>
        /// <returns></returns>
        Task<OssObjectSummary> GetOssObjectSummary(string bucketKey, string ossKey);
        /// <summary>
        /// 获取指定Object
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="pathPrefix"></param>
        /// <returns></returns>
        Task<ActionExecuteResult<OssObjectListRespone>> GetOssObjectList(string bucketKey, string pathPrefix);
        /// <summary>
        /// 上传Image类型的Object
        /// </summary>
        /// <param name="bucketKey">bucket key</param>
        /// <param name="path">object路径</param>
        /// <param name="fileStream">文件流</param>
        /// <param name="fileName">文件名称</param>
        /// <param name="withMd5">是否启用md5</param>
        /// <param name="segmentApiName">图片分割服务</param>
        /// <param name="segmentBucketKey">图片分割服务的bucket key</param>
        /// <param name="segmentPath">图片分割服务的Object路径</param>
        /// <returns>上传结果</returns>
        Task<OssObjectPutResponse> PutImageObject(string bucketKey, string path, Stream fileStream, string fileName, bool withMd5 = true, string segmentApiName = "", string segmentBucketKey = "", string segmentPath = "");
        /// <summary>
        /// 上传一个Object
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="path"></param>
        /// <param name="fileStream"></param>
        /// <param name="fileName"></param>
        /// <param name="withMd5"></param>
        /// <returns></returns>
        Task<OssObjectPutResponse> PutOssObject(string bucketKey, string path, Stream fileStream, string fileName, bool withMd5 = true);
        /// <summary>
        /// 上传二进制文本为对象
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="path"></param>
        /// <param name="file"></param>
        /// <param name="fileName"></param>
        /// <param name="withMd5"></param>
        /// <returns></returns>
        Task<OssObjectPutResponse> PutOssObject(string bucketKey, string path, byte[] file, string fileName, bool withMd5 = true);
        /// <summary>
        /// 获取指定的Object的内容
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="ossKey"></param>
        /// <returns></returns>
        Task<string> GetOssObjectContent(string bucketKey, string ossKey);
        /// <summary>
        /// 删除指定的OSS对象
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="objectKey"></param>
        /// <returns></returns>
        Task<bool> DeleteOssObject(string bucketKey, string objectKey);
    }
}
