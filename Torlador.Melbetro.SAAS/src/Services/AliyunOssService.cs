/*
 * Adapts an Aliyun SDK service to IOssService. Every operation resolves IAliyunOssSdkService
 * through GetService on each call and forwards the bucket key and object key to it. Summaries are
 * copied field by field into a new OssObjectSummary, uploads return only the SDK's OssKey, and
 * listings can be prefixed with an endpoint. Content reads check their arguments and join path and
 * file name before the SDK call.
 */
namespace Torlador.Melbetro.SAAS.Services
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Torlador.Melbetro.Core;
    using Torlador.Melbetro.SAAS.Core;
    using Torlador.Melbetro.SAAS.Entities;

    public class AliyunOssService : BaseService, IOssService
    {
        /// <summary>
        /// Derived from the type's GUID, so every instance of this class reports the same key.
        /// </summary>
        public string Key => typeof(AliyunOssService).GUID.ToString();

        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        public OssServiceProviderCode ProviderCode => OssServiceProviderCode.Aliyun;

        public bool IsEnable { get; set; } = true;

        public AliyunOssService() : base(false)
        {
            Priority = 1;
        }

        public async Task<IOssObjectSummary> GetOssObjectSummary(string bucketKey, string ossKey)
        {
            var resp = await GetService<IAliyunOssSdkService>().GetOssObjectSummary(bucketKey, ossKey);
            // A missing object comes back as null rather than an exception, so callers must check
            // the result.
            if (resp == null)
            {
                return null;
            }
            return new OssObjectSummary()
            {
                Key = resp.Key,
                BucketName = resp.BucketName,
                ETag = resp.ETag,
                LastModified = resp.LastModified,
                Size = resp.Size,
                StorageClass = resp.StorageClass,
                BindDomainName = resp.BindDomainName,
                ExtranetEndpoint = resp.ExtranetEndpoint,
                IntranetEndpoint = resp.IntranetEndpoint,
            };
        }

        /// <summary>
        /// The default here is true while the interface declares false; C# takes the default from
        /// the type used at the call site, so a call through IOssService that omits withMd5 passes
        /// false.
        /// </summary>
        public async Task<string> PutOssObject(string bucketKey, string path, Stream fileStream, string fileName, bool withMd5 = true)
        {
            var resp = await GetService<IAliyunOssSdkService>().PutOssObject(bucketKey, path, fileStream, fileName, withMd5);
            return resp.OssKey;
        }

        public async Task<string> PutOssObject(string bucketKey, string path, byte[] file, string fileName, bool withMd5 = true)
        {
            var resp = await GetService<IAliyunOssSdkService>().PutOssObject(bucketKey, path, file, fileName, withMd5);
            return resp.OssKey;
        }

        public async Task<bool> DeleteOssObject(string bucketKey, string objectKey)
        {
            return await GetService<IAliyunOssSdkService>().DeleteOssObject(bucketKey, objectKey);
        }

        public async Task<string[]> GetOssObjectList(string bucketKey, string pathPrefix, OssObjectReturnType returnType = OssObjectReturnType.FullBindDomainUrl)
        {
            // pathPrefix is forwarded unchanged; any endpoint prefixing happens on the returned
            // keys.
            var resp = await GetService<IAliyunOssSdkService>().GetOssObjectList(bucketKey, pathPrefix);

            // FullBindDomainUrl, the default, is not matched by any branch and falls to the final
            // else, which builds the same extranet URLs as FullExtranetUrl.
            if (returnType == OssObjectReturnType.FullExtranetUrl)
            {
                // Trim('/') strips slashes at both ends of the endpoint before one slash is added,
                // so endpoint "ep/" and key "a/b.png" give "ep/a/b.png".
                return resp.ObjectList.Select(item => resp.ExtranetEndpoint.Trim('/') + "/" + item).ToArray();
            }
            else if (returnType == OssObjectReturnType.FullIntranet)
            {
                return resp.ObjectList.Select(item => resp.IntranetEndpoint.Trim('/') + "/" + item).ToArray();
            }
            else if (returnType == OssObjectReturnType.RelativePath)
            {
                // Keys are returned exactly as the SDK listed them, with no endpoint.
                return resp.ObjectList;
            }
            else
            {
                return resp.ObjectList.Select(item => resp.ExtranetEndpoint.Trim('/') + "/" + item).ToArray();
            }
        }

        public async Task<string> GetOssObjectContent(string bucketKey, string path, string fileName)
        {
            // Empty strings are rejected the same way as null, and all three checks throw
            // ArgumentNullException.
            if (string.IsNullOrEmpty(bucketKey))
            {
                throw new ArgumentNullException(nameof(bucketKey));
            }
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException(nameof(path));
            }
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException(nameof(fileName));
            }
            // Only the path is trimmed: path "/docs/" with fileName "a.txt" gives key
            // "docs/a.txt", and a fileName starting with "/" keeps that slash.
            return await GetService<IAliyunOssSdkService>().GetOssObjectContent(bucketKey, path.Trim('/') + "/" + fileName);
        }

        public async Task<string> GetOssObjectContent(string bucketKey, string fileName)
        {
            if (string.IsNullOrEmpty(bucketKey))
            {
                throw new ArgumentNullException(nameof(bucketKey));
            }
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException(nameof(fileName));
            }
            // Here fileName is taken as the full object key inside the bucket.
            return await GetService<IAliyunOssSdkService>().GetOssObjectContent(bucketKey, fileName);
        }

        public override object GetMonitorInfo()
        {
            throw new NotImplementedException();
        }
    }
}
