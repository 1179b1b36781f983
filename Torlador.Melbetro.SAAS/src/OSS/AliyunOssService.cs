/*
 * Implements the OSS operations by resolving IAliyunOssSDKService through GetService on each call
 * and forwarding the request to it. Most methods return the SDK result directly or take one field
 * from it. Object summaries are copied field by field into a new OssObjectSummary. Object listings
 * are turned into full addresses by prefixing each key with the bucket's bind domain, extranet
 * endpoint or intranet endpoint, chosen by returnType. The two read methods reject an empty bucket
 * key or file name before any SDK call, and the service keeps no state besides IsEnable and
 * Priority.
 */
using Torlador.Melbetro.Core;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Torlador.Melbetro.SAAS.Entities;
using Torlador.Melbetro.SAAS.OSS;
namespace Torlador.Melbetro.SAAS.OSS
{
    public partial class AliyunOssService : BaseService,IOssInnerService, IAliyunOssService
    {
        /// <summary>
        /// Built from the type's GUID, so every instance gives the same key string.
        /// </summary>
        public string Key => typeof(AliyunOssService).GUID.ToString();

        public override ServiceLifeScope LifeScope => ServiceLifeScope.SingleInstance;

        public OssServiceCode ProviderCode => OssServiceCode.Aliyun;

        public bool IsEnable { get; set; } = true;

        public AliyunOssService() : base(false)
        {
            // Every instance starts with Priority 1.
            this.Priority = 1;
        }

        public async Task<IOssBucket> GetOssBucketInfo(string bucketKey)
        {
            return await GetService<IAliyunOssSDKService>().GetOssBucketInfoAsync(bucketKey);
        }

        public async Task<bool> CheckBucketExists(string bucketKey)
        {
            return await GetService<IAliyunOssSDKService>().CheckBucketExistsAsync(bucketKey);
        }

        public async Task<IOssObjectSummary> GetOssObjectSummary(string bucketKey, string ossKey)
        {
            var rs = await GetService<IAliyunOssSDKService>().GetOssObjectSummaryAsync(bucketKey, ossKey);
            // A missing object is passed on as null rather than as an empty summary.
            if (rs == null)
            {
                return null;
            }
            return new OssObjectSummary
            {
                Key = rs.Key,
                BucketName = rs.BucketName,
                ETag = rs.ETag,
                LastModified = rs.LastModified,
                Size = rs.Size,
                StorageClass = rs.StorageClass,
                BindDomainName = rs.BindDomainName,
                ExtranetEndpoint = rs.ExtranetEndpoint,
                IntranetEndpoint = rs.IntranetEndpoint
            };
        }

        public async Task<string> PutOssObject(string bucketKey, string filePath, Stream fileStream, string fileName, bool withMd5 = true)
        {
            var execRs = await GetService<IAliyunOssSDKService>().PutOssObjectAsync(bucketKey, filePath, fileStream, fileName, withMd5);
            // Only the stored object's key is returned, or null when the SDK gives back no result.
            return execRs?.OssKey;
        }
        public async Task<string> PutOssObject(string bucketKey, string filePath, byte[] file, string fileName, bool withMd5 = true)
        {
            var execRs = await GetService<IAliyunOssSDKService>().PutOssObjectAsync(bucketKey, filePath, file, fileName, withMd5);
            return execRs?.OssKey;
        }
        public async Task<bool> DeleteOssObject(string bucketKey, string objectKey)
        {
            return await GetService<IAliyunOssSDKService>().DeleteOssObjectAsync(bucketKey, objectKey);
        }

        public async Task<ActionExecuteResult<string[]>> GetOssObjectList(string bucketKey, string pathPrefix, OssObjectReturnType returnType = OssObjectReturnType.FullBindDomainUrl)
        {
            var execRs = await GetService<IAliyunOssSDKService>().GetOssObjectListAsync(bucketKey, pathPrefix);
            // An SDK failure yields an empty array and carries the SDK's message through
            // unchanged.
            if (!execRs.Success)
            {
                return new ActionExecuteResult<string[]>(new string[0], false, execRs.Message);
            }
            var resp = execRs.Data;
            if (resp == null)
            {
                // A successful call with no data counts as success with zero objects.
                return new ActionExecuteResult<string[]>(new string[0], true, "");
            }
            if (returnType == OssObjectReturnType.FullBindDomainUrl)
            {
                if (string.IsNullOrEmpty(resp.BindDomainName))
                {
                    // A missing bind domain fails the whole listing instead of falling back to
                    // bare keys.
                    return new ActionExecuteResult<string[]>(new string[0], false, "Bucket未设置自定义域名");
                }
                // Trim('/') removes slashes at both ends of the domain, so a domain "host/" and
                // the key "a/b.png" give "host/a/b.png" with exactly one separator.
                return new ActionExecuteResult<string[]>(resp.ObjectList.Select(item => resp.BindDomainName.Trim('/') + "/" + item).ToArray(), true, "");
            }
            else if (returnType == OssObjectReturnType.FullExtranetUrl)
            {
                if (string.IsNullOrEmpty(resp.ExtranetEndpoint))
                {
                    return new ActionExecuteResult<string[]>(new string[0], false, "Bucket未设置外网地址");
                }
                return new ActionExecuteResult<string[]>(resp.ObjectList.Select(item => resp.ExtranetEndpoint.Trim('/') + "/" + item).ToArray(), true, "");
            }
            else if (returnType == OssObjectReturnType.FullIntranet)
            {
                if (string.IsNullOrEmpty(resp.IntranetEndpoint))
                {
                    return new ActionExecuteResult<string[]>(new string[0], false, "Bucket未设置内网地址");
                }
                return new ActionExecuteResult<string[]>(resp.ObjectList.Select(item => resp.IntranetEndpoint.Trim('/') + "/" + item).ToArray(), true, "");
            }
            else if (returnType == OssObjectReturnType.Key)
            {
                // Keys are returned as the SDK listed them, with no prefix.
                return new ActionExecuteResult<string[]>(resp.ObjectList, true, "");
            }
            // Any returnType not handled above also builds extranet addresses, but without the
            // empty-endpoint check made for FullExtranetUrl.
            return new ActionExecuteResult<string[]>(resp.ObjectList.Select(item => resp.ExtranetEndpoint.Trim('/') + "/" + item).ToArray(), true, "");
        }

        public async Task<string> GetOssObjectContent(string bucketKey, string fileName)
        {
            // An empty string throws ArgumentNullException just as null does, and this happens
            // before the SDK is resolved.
            if (string.IsNullOrEmpty(bucketKey))
            {
                throw new ArgumentNullException(nameof(bucketKey));
            }
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException(nameof(fileName));
            }
            return await GetService<IAliyunOssSDKService>().GetOssObjectContentAsync(bucketKey, fileName);
        }

        public async Task<IOssObject> GetOssObject(string bucketKey, string fileName)
        {
            if (string.IsNullOrEmpty(bucketKey))
            {
                throw new ArgumentNullException(nameof(bucketKey));
            }
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException(nameof(fileName));
            }
            // Uses the same argument checks as GetOssObjectContent and returns the SDK's object as
            // given.
            return await GetService<IAliyunOssSDKService>().GetOssObjectAsync(bucketKey, fileName);
        }
    }
}
