using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Factory;
using System.Threading.Tasks;
using static System.Net.Mime.MediaTypeNames;

namespace Torlador.Melbetro.SAAS.Oss
{
    /// <summary>
    /// Oss操作返回方式
    /// </summary>
    public enum OssObjectReturnType
    {
        /// <summary>
        /// 短名称，没有绑定的域名
        /// </summary>
        Short=0,
        /// <summary>
        ///  返回绑定的域名的地址
        /// </summary>
        FullBindDomainUrl = 1,
        /// <summary>
        /// 完整的外网地址
        /// </summary>
        FullExtranetUrl = 2,
        /// <summary>
        /// 完整的内网地址
        /// </summary>
        FullIntranet = 3
    }

    /// <summary>
    /// 存储桶服务提供者接口
    /// </summary>
    public interface IOssInnerService: IFactoryInnerService
    {
        /// <summary>
        /// 存储桶提供商代码
        /// </summary>
        public  OssServiceProviderCode ProviderCode { get; }

        /// <summary>
        /// 查询 Bucket 的相关信息并返回
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <returns></returns>
        public Task<IOssBucket> GetOssBucketInfo(string bucketKey);

        /// <summary>
        /// 判断是否存在存储桶 （如果不存在，返回404 ）
        /// </summary>
        /// <param name="bucketKey"></param> 
        /// <returns></returns>
        public Task<bool> CheckBucketExists(string bucketKey);

        /// <summary>
        /// 获取对象描述
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="ossKey"></param>
        /// <returns></returns>
        public Task<IOssObjectSummary> GetOssObjectSummary(string bucketKey, string ossKey);


        /// <summary>
        /// 列出 Bucket 内的所有目录和文件(完全展开)
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="pathPrefix"></param>
        /// <param name="returnType"></param>
        /// <returns></returns>
        public Task<ActionExecuteResult<string[]>> GetOssObjectList(string bucketKey,string pathPrefix, OssObjectReturnType returnType = OssObjectReturnType.FullBindDomainUrl);

        /// <summary>
        /// 上传文件 （返回oss的key）
        /// 如果Object已存在，则覆盖原有数据
        /// </summary>
        /// <param name="fileStream"></param>
        /// <param name="filePath">存储到Bucket内的指定路径(不包括文件名) </param>
        /// <param name="fileName">不保护扩展名</param>
        /// <returns></returns>
        public Task<string> PutOssObject(string bucketKey, string filePath, Stream fileStream, string fileName, bool withMd5 = false);


        /// <summary>
        /// 上传文件 （返回oss的key）
        /// 如果Object已存在，则覆盖原有数据
        /// </summary>
        /// <param name="file"></param>
        /// <param name="path">存储到Bucket内的指定路径(不包括文件名) </param>
        /// <param name="fileName">不保护扩展名</param>
        /// <returns></returns>
        public Task<string> PutOssObject(string bucketKey, string path, byte[] file, string fileName, bool withMd5 = false);

        /// <summary>
        /// 删除对象 (如果文件不存在，也认为删除成功)
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="objectKey">含文件名</param>
        /// <returns></returns>
        public Task<bool> DeleteOssObject(string bucketKey, string objectKey);


        /// <summary>
        /// 获取文件对象的内容
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public Task<string> GetOssObjectContent(string bucketKey, string fileName);


        /// <summary>
        /// 获取文件对象
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public Task<IOssObject> GetOssObject(string bucketKey, string fileName);

    }



}
