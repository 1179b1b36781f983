using Torlador.Melbetro.Core;
using Torlador.Melbetro.Factory;
using Torlador.Melbetro.SAAS.OssServices;

namespace Torlador.Melbetro.SAAS.Oss
{

    /// <summary>
    /// oss服务
    /// </summary>
    public interface IOssServicesFactory : IServicesFactory<IOssInnerService>
    {
        /// <summary>
        /// 查询指定服务商的Oss存储桶信息
        /// </summary>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <returns></returns>
        public Task<IOssBucket> GetOssBucketInfo(OssServiceProviderCode spCode, string bucketKey);


        /// <summary>
        /// 判断指定的存储桶是否存在(如果不存在，返回404 )
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <returns></returns>
        public Task<bool> CheckBucketExists(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey);


        /// <summary>
        /// 获取对象描述
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public Task<IOssObjectSummary> GetOssObjectSummary(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, string key);

        /// <summary>
        /// 列出 Bucket 内的所有目录和文件(完全展开)
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="path">列出指定目录下的所有目录和文件,( 如果没有传，则返回根路径下的目录和文件 )</param>
        /// <param name="returnType"></param>
        /// <returns></returns>
        public Task<ActionExecuteResult<string[]>> GetOssObjectList(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, string path, OssObjectReturnType returnType = OssObjectReturnType.FullBindDomainUrl);


        /// <summary>
        /// 列出 Bucket 内的所有目录和文件(完全展开)
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="returnType"></param>
        /// <returns></returns>
        public Task<ActionExecuteResult<string[]>> GetOssObjectList(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, OssObjectReturnType returnType = OssObjectReturnType.FullBindDomainUrl);

        /// <summary>
        /// 上传文件，到对象存储(指定为不指定表示保存在根目录)
        /// </summary>
        /// <param name="spCode">提供者</param>
        /// <param name="fileStream"></param>
        /// <param name="fileName"></param>
        ///  <param name="withMd5">是否添加后缀Md5,为false时使用原文件名</param>
        /// <param name="path">存储到Bucket内的指定路径(不包括文件名)</param>
        /// <returns>返回存储桶再key</returns>
        public Task<string> PutOssObject(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, Stream fileStream, string path,string fileName, bool withMd5 = false);


        /// <summary>
        /// 获取文件对象
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="path">模板目录：Master/getloginsms/index.html</param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public Task<IOssObject> GetOssObject(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, string path, string fileName);




        /// <summary>
        /// 获取文件对象的文本内容(包含路径)
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="path">模板目录：Master/getloginsms/index.html</param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        /// 
        public Task<string> GetOssObjectContent(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, string path, string fileName);

        /// <summary>
        /// 删除对象 (如果文件不存在，也认为删除成功)
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public Task<bool> DeleteOssObject(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey,string path, string fileName);


        /// <summary>
        /// 删除对象 (如果文件不存在，也认为删除成功)
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public Task<bool> DeleteOssObject(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey,  string fileName);
    }
}
