/*
 * Adapts an Aliyun OSS SDK service to the IOssInnerService contract as a single-lifetime service.
 * It resolves the SDK service through GetService on every call rather than keeping it in a field.
 * Most methods forward their arguments straight to the matching async SDK method and return its
 * result. The upload methods reduce the SDK result to its OssKey, and the summary lookup copies
 * the SDK summary into an OssObjectSummary. The listing method turns object keys into addresses
 * built on the bucket's custom domain, extranet or intranet endpoint, and the two readers reject
 * null or empty names before any SDK call.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.IO;
using Torlador.Melbetro.SAAS.OSS;
using Torlador.Melbetro.Factory;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS;
using Torlador.PelroLix.SDKServices;
using Torlador.PelroLix.Entities;

namespace Torlador.PelroLix.OSS
{
    /// <summary>
    /// 阿里云OSS服务
    /// </summary>
    public partial class AliyunOssService : BaseService, IOssInnerService
    {
        public string Key
        {
            // The value comes from the type, not the instance, so every instance reports the same
            // key.
            get { return typeof(AliyunOssService).GUID.ToString(); }
        }
        /// <summary>
        /// 获取生命周期
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Single;
        /// <summary>
        /// 获取服务提供商代码
        /// </summary>
        public OssServiceCode ProviderCode => OssServiceCode.Ali;

        /// <summary>
        /// Defaults to true, so a new instance starts enabled.
        /// </summary>
        public bool IsEnable { get; set; } = true;

        public AliyunOssService() : base(false)
        {
            // Runs after the base(false) constructor, so this value replaces anything the base
            // class set.
            Priority = 1;
        }
        /// <summary>
        /// 获取OSS空间信息
        /// </summary>
        /// <param name="bucketKey">Oss存储bucket</param>
        /// <returns></returns>
        public async Task<IOssBucket> GetOssBucketInfo(string bucketKey)
        {
            return await GetService<IAliyunOssSDKService>().GetOssBucketInfoAsync(bucketKey);
        }
        /// <summary>
        /// 检查OSS空间是否存在
        /// </summary>
        /// <param name="bucketKey">bucket</param>
        /// <returns></returns>
        public async Task<bool> CheckBucketExists(string bucketKey)
        {
            return await GetService<IAliyunOssSDKService>().CheckBucketExistsAsync(bucketKey);
        }
        /// <summary>
        /// 获取Oss资源摘要
        /// </summary>
        /// <param name="bucketKey">oss存储空间</param>
        /// <param name="ossKey">oss资源唯一标示</param>
        /// <returns></returns>
        public async Task<IOssObjectSummary> GetOssObjectSummary(string bucketKey, string ossKey)
        {
            // The SDK returns its own summary type, which is copied field by field below into this
            // project's OssObjectSummary.
            var summary = await GetService<IAliyunOssSDKService>().GetOssObjectSummaryAsync(bucketKey, ossKey);
            // A missing object gives null, not an exception, so callers must check for null.
            if (summary == null) return null;
            return new OssObjectSummary()
            {
                Key = summary.Key,
                BucketName = summary.BucketName,
                ETag = summary.ETag,
                LastModified = summary.LastModified,
                Size = summary.Size,
                StorageClass = summary.StorageClass,
                BindDomainName = summary.BindDomainName,
                ExtranetEndpoint = summary.ExtranetEndpoint,
                IntranetEndpoint = summary.IntranetEndpoint
            };
        }
        /// <summary>
        /// 上传Oss对象
        /// </summary>
        /// <param name="bucketKey">bucket</param>
        /// <param name="filePath">对象在Bucket中的路径</param>
        /// <param name="fileStream">文件流</param>
        /// <param name="fileName">文件名（不带路径，若文件在bucket中已存在则直接覆原文件）</param>
        /// <param name="withMd5">是否通过MD5校验码校验文件完整性</param>
        /// <returns>返回OSSKey</returns>
        public async Task<string> PutOssObject(string bucketKey, string filePath, System.IO.Stream fileStream, string fileName, bool withMd5 = true)
        {
            // The null-conditional access makes a null SDK result come back as a null key instead
            // of throwing.
            var result = await GetService<IAliyunOssSDKService>().PutOssObjectAsync(bucketKey, filePath, fileStream, fileName, withMd5);
            return result?.OssKey;
        }
        /// <summary>
        /// 上传Oss对象
        /// </summary>
        /// <param name="bucketKey">bucket</param>
        /// <param name="filePath">对象在Bucket中的路径</param>
        /// <param name="file">文件数据</param>
        /// <param name="fileName">文件名（不带路径,若文件在bucket中已存在则直接覆原文件）</param>
        /// <param name="withMd5">是否通过MD5校验码校验文件完整性</param>
        /// <returns>返回OSSKey</returns>
        public async Task<string> PutOssObject(string bucketKey, string filePath, byte[] file, string fileName, bool withMd5 = true)
        {
            // Same as the stream overload: a null SDK result yields a null key.
            var result = await GetService<IAliyunOssSDKService>().PutOssObjectAsync(bucketKey, filePath, file, fileName, withMd5);
            return result?.OssKey;
        }
        /// <summary>
        /// 删除Oss对象
        /// </summary>
        /// <param name="bucketKey">bucket</param>
        /// <param name="objectKey">oss key</param>
        /// <returns></returns>
        public async Task<bool> DeleteOssObject(string bucketKey, string objectKey)
        {
            return await GetService<IAliyunOssSDKService>().DeleteOssObjectAsync(bucketKey, objectKey);
        }
        /// <summary>
        /// 获取OSS目录列表
        /// </summary>
        /// <param name="bucketKey">存储空间</param>
        /// <param name="pathPrefix">路径前缀</param>
        /// <param name="returnType">返回类型</param>
        /// <returns></returns>
        public async Task<ActionExecuteResult<string[]>> GetOssObjectList(string bucketKey, string pathPrefix, OssObjectReturnType returnType = OssObjectReturnType.AbsoluteUrl_UseCustomer)
        {

            // The SDK returns only object keys plus the bucket's addresses; the code below decides
            // how each key is turned into a result string.
            var result = await GetService<IAliyunOssSDKService>().GetOssObjectListAsync(bucketKey, pathPrefix);
            // An SDK failure is passed on as an empty array with Success false and the SDK's
            // message.
            if(!result.Success)
            {
                return new ActionExecuteResult<string[]>(new string[] { }, false, result.Message);
            }
            var resp = result.Data;
            // No data counts as success with an empty list, not as an error.
            if(resp==null)
            {
                return new ActionExecuteResult<string[]>(new string[] { },true);

            }
            if (returnType == OssObjectReturnType.AbsoluteUrl_UseCustomer)
            {
                // A missing custom domain gives an empty array with Success false, not an
                // exception; the extranet and intranet branches below work the same way.
                if (string.IsNullOrEmpty(resp.BindDomainName))
                {
                    return new ActionExecuteResult<string[]>(new string[] { }, false, "Bucket未设置自定义域名");
                }
                // Trim('/') strips slashes at both ends of the domain before one slash is added,
                // so a domain of "host/" and key "img/a.png" give "host/img/a.png".
                return new ActionExecuteResult<string[]>(resp.ObjectList.Select(item => resp.BindDomainName.Trim('/') + "/" + item).ToArray(),true);
            }
            else if (returnType == OssObjectReturnType.AbsoluteUrl_UseExtranet)
            {
                if (string.IsNullOrEmpty(resp.ExtranetEndpoint))
                {
                    return new ActionExecuteResult<string[]>(new string[] { }, false, "Bucket未设置外网地址");
                }
                return new ActionExecuteResult<string[]>(resp.ObjectList.Select(item => resp.ExtranetEndpoint.Trim('/') + "/" + item).ToArray(), true);
            }
            else if (returnType == OssObjectReturnType.AbsoluteUrl_UseIntranet)
            {
                if (string.IsNullOrEmpty(resp.IntranetEndpoint))
                {
                    return new ActionExecuteResult<string[]>(new string[] { }, false, "Bucket未设置内网地址");
                }
                return new ActionExecuteResult<string[]>(resp.ObjectList.Select(item => resp.IntranetEndpoint.Trim('/') + "/" + item).ToArray(), true);
            }
            else if (returnType == OssObjectReturnType.FilePath)
            {
                // The keys are returned exactly as the SDK listed them, with no address prefix.
                return new ActionExecuteResult<string[]>(resp.ObjectList, true);
            }
            else
            {
                // Any other return type also builds addresses from ExtranetEndpoint.
                return new ActionExecuteResult<string[]>(resp.ObjectList.Select(item => resp.ExtranetEndpoint.Trim('/') + "/" + item).ToArray(),true);
            }
        }
        /// <summary>
        /// 获取oss对象的内容，仅支持文本类型
        /// </summary>
        /// <param name="bucketKey">存储空间</param>
        /// <param name="fileName">文件名称</param>
        /// <returns></returns>
        public async Task<string> GetOssObjectContent(string bucketKey, string fileName)
        {
            // An empty string is rejected with ArgumentNullException as well, and no SDK call is
            // made.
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

        /// <summary>
        /// Applies the same name checks as GetOssObjectContent, but returns the SDK's object as is,
        /// without copying it the way GetOssObjectSummary does.
        /// </summary>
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
            return await GetService<IAliyunOssSDKService>().GetOssObjectAsync(bucketKey, fileName);
        }
    }
}
