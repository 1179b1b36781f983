/*
 * Asynchronous contract for one object-storage provider, identified by ProviderCode, in which
 * every operation takes a bucket key first. It covers bucket lookup and existence checks, reading
 * an object as text, as a stream wrapper or as a summary, listing by path prefix, uploading from a
 * stream or a byte array, and deleting.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Factory;
using System.IO;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS.OSS
{
    public interface IOssInnerService : IFactoryInnerService, IService
    {
        OssServiceCode ProviderCode { get; }
        Task<IOssBucket> GetOssBucketInfo(string bucketKey);
        Task<bool> CheckBucketExists(string bucketKey);
        Task<string> GetOssObjectContent(string bucketKey, string fileName);
        Task<IOssObject> GetOssObject(string bucketKey, string fileName);
        Task<IOssObjectSummary> GetOssObjectSummary(string bucketKey, string ossKey);
        /// <summary>
        /// When the caller passes no return type, listing defaults to FullBindDomainUrl.
        /// </summary>
        Task<ActionExecuteResult<string[]>> GetOssObjectList(string bucketKey, string pathPrefix, OssObjectReturnType returnType = OssObjectReturnType.FullBindDomainUrl);
        

        Task<string> PutOssObject(string bucketKey, string filePath, Stream fileStream, string fileName, bool withMd5 = false);

        Task<string> PutOssObject(string bucketKey, string path, byte[] file, string fileName, bool withMd5 = false);

        Task<bool> DeleteOssObject(string bucketKey, string objectKey);
    }
}
