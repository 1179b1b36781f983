/*
 * Declares the contract that each object-storage provider implements: a provider code used to
 * select it, plus async operations that read an object's summary, delete it, list keys under a
 * prefix, read its content as a string, and upload from a stream or a byte array.
 */
namespace Torlador.Melbetro.SAAS.Core
{
    using System.IO;
    using System.Threading.Tasks;
    using Torlador.Melbetro.Factory;

    public interface IOssService : IFactoryInnerService
    {
        /// <summary>
        /// Its ToString() text is the key under which OssServiceFactoryService registers and later
        /// finds this service.
        /// </summary>
        OssServiceProviderCode ProviderCode { get; }

        Task<IOssObjectSummary> GetOssObjectSummary(string bucketKey, string ossKey);

        Task<bool> DeleteOssObject(string bucketKey, string objectKey);

        Task<string[]> GetOssObjectList(string bucketKey, string pathPrefix, OssObjectReturnType returnType = OssObjectReturnType.FullBindDomainUrl);

        Task<string> GetOssObjectContent(string bucketKey, string path, string fileName);

        Task<string> GetOssObjectContent(string bucketKey, string fileName);

        Task<string> PutOssObject(string bucketKey, string path, Stream fileStream, string fileName, bool withMd5 = false);

        Task<string> PutOssObject(string bucketKey, string path, byte[] file, string fileName, bool withMd5 = false);
    }
}
