/*
 * Service contract over Alibaba Cloud OSS: bucket lookup and existence check, object upload,
 * summary, listing by path prefix, fetch, content read and delete, each addressed by a bucket key.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Job;
using Torlador.Melbetro.SAAS;
using Torlador.Melbetro.SAAS.OSS;
using Torlador.PelroLix.Core;
using Torlador.PelroLix.Entities;
using System.IO;
using System.Threading.Tasks;

namespace Torlador.PelroLix.SDKServices
{
    public interface IAliyunOssSDKService : IService
    {
        Task<IOssBucket> GetOssBucketInfoAsync(string bucketKey);
        Task<bool> CheckBucketExistsAsync(string bucketKey);
        /// <summary>
        /// The two upload overloads take the file as a Stream or as a byte array; withMd5 defaults
        /// to true.
        /// </summary>
        Task<IOssObjectPutResponse> PutOssObjectAsync(string bucketKey, string filePath, Stream fileStream, string fileName, bool withMd5 = true);
        Task<IOssObjectPutResponse> PutOssObjectAsync(string bucketKey, string filePath, byte[] file, string fileName, bool withMd5 = true);
        Task<IOssObjectSummary> GetOssObjectSummaryAsync(string bucketKey, string ossKey);
        /// <summary>
        /// Unlike the other calls, the listing comes wrapped in ActionExecuteResult.
        /// </summary>
        Task<ActionExecuteResult<OssObjectListRespone>> GetOssObjectListAsync(string bucketKey, string pathPrefix);
        Task<IOssObject> GetOssObjectAsync(string bucketKey, string ossKey);
        Task<string> GetOssObjectContentAsync(string bucketKey, string ossKey);
        Task<bool> DeleteOssObjectAsync(string bucketKey, string objectKey);
    }
}
