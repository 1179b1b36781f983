/*
 * Implements the provider contract for Aliyun by resolving an IAliyunOssSDKService from the base
 * container on each call and forwarding to it, then reshaping what comes back. Summaries are
 * copied field by field into a local entity, and uploads return only the OSS key. Object lists are
 * prefixed with whichever bucket address the caller asks for. The content and object reads check
 * their arguments before any SDK call, and the reported ProviderCode is the key under which
 * OssServicesFactory files and finds this service.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Client;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Io;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.SAAS.Oss;
using Torlador.Melbetro.Serialization;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Heler;
using System;
using System.Security.Principal;

namespace Torlador.Melbetro.SAAS.OssServices
{
    /// <summary>
    /// 阿里云的Oss的Restful请求服务
    /// </summary>
    public class AliyunOssService : BaseService, IOssInnerService
    {
        /// <summary>
        /// Derived from the type's GUID rather than per instance, so every AliyunOssService reports
        /// the same Key.
        /// </summary>
        public string Key => typeof(AliyunOssService).GUID.ToString();
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;
        /// <summary>
        /// OssServicesFactory stores services under ProviderCode.ToString(), which gives "Aliyun"
        /// here; changing this value changes which factory lookups reach this class.
        /// </summary>
        public OssServiceProviderCode ProviderCode => OssServiceProviderCode.Aliyun;
        public bool IsEnable { get; set; } = true;
        public AliyunOssService() : base(false)
        {
            this.Priority = 1;
        }

        /// <summary>
        /// 获取Oss信息
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <returns></returns>
        public async Task<IOssBucket> GetOssBucketInfo(string bucketKey)
        {

            // The SDK service is fetched from the container inside each method rather than kept in
            // a field, so this singleton holds no SDK state of its own.
            var service = base.GetService<IAliyunOssSDKService>();
            return await service.GetOssBucketInfoAsync( bucketKey);

        }

        /// <summary>
        /// 判断是否存在存储桶
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <returns></returns>
        public async Task<bool> CheckBucketExists(string bucketKey)
        {
            var service = base.GetService<IAliyunOssSDKService>();
            return await service.CheckBucketExistsAsync(bucketKey);
        }

        /// <summary>
        /// 获取文件对象的信息
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="ossKey"></param>
        /// <returns></returns>
        public async Task<IOssObjectSummary> GetOssObjectSummary(string bucketKey, string ossKey)
        {
            var service = base.GetService<IAliyunOssSDKService>();
            // A null SDK response comes back as null; otherwise each field, including the three
            // address fields, is copied into a new Entities.OssObjectSummary.
            var resp = await service.GetOssObjectSummaryAsync(bucketKey, ossKey);
            if (resp == null)
                return null;

            return new Entities.OssObjectSummary()
            {
                Key = resp.Key,
                BucketName = resp.BucketName,
                ETag = resp.ETag,
                LastModified = resp.LastModified,
                Size = resp.Size,
                StorageClass = resp.StorageClass
                ,
                BindDomainName = resp.BindDomainName,
                ExtranetEndpoint = resp.ExtranetEndpoint,
                IntranetEndpoint = resp.IntranetEndpoint

            };
        }

        /// <summary>
        /// 上传文件上, 如果Object已存在，则覆盖原有数据 https://help.aliyun.com/document_detail/31978.html
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="fileStream"></param>
        /// <param name="filePath">目录(不含文件名)如果没有传递文件名，这里要设置文件名</param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public async Task<string> PutOssObject(string bucketKey, string filePath, Stream fileStream, string fileName,bool withMd5=true)
        {
            var service = base.GetService<IAliyunOssSDKService>();
            // Path joining and the optional MD5 naming are left to the SDK service; only the
            // resulting OssKey is passed back, or null when the SDK returns no result.
            var executeResult = await service.PutOssObjectAsync(bucketKey, filePath, fileStream, fileName, withMd5);
            if (executeResult == null)
                return null;

            return executeResult.OssKey;
        }
        /// <summary>
        /// 上传文件上, 如果Object已存在，则覆盖原有数据 https://help.aliyun.com/document_detail/31978.html
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="file"></param>
        /// <param name="filePath">目录(不含文件名)如果没有传递文件名，这里要设置文件名</param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public async Task<string> PutOssObject(string bucketKey, string filePath, byte[] file, string fileName, bool withMd5 = true)
        {
            var service = base.GetService<IAliyunOssSDKService>();
            // Same flow as the stream overload, but takes an in-memory byte array.
            var executeResult = await service.PutOssObjectAsync(bucketKey, filePath, file, fileName, withMd5);
            if (executeResult == null)
                return null;

            return executeResult.OssKey;
        }

        /// <summary>
        /// 删除文件对象
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="objectKey"></param>
        /// <returns></returns>
        public async Task<bool> DeleteOssObject(string bucketKey, string objectKey)
        {
            var service = base.GetService<IAliyunOssSDKService>();
            // The SDK's boolean is returned unchanged, so whether a missing object counts as
            // deleted is decided there.
            var executeResult = await service.DeleteOssObjectAsync(bucketKey, objectKey);
            return executeResult;
        }

        /// <summary>
        /// 获取对象列表
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="pathPrefix"></param>
        /// <param name="returnType"></param>
        /// <returns></returns>
        public async Task<ActionExecuteResult<string[]>> GetOssObjectList(string bucketKey, string pathPrefix, OssObjectReturnType returnType = OssObjectReturnType.FullBindDomainUrl)
        {
            var service = base.GetService<IAliyunOssSDKService>();
            // pathPrefix is passed through as given; OssServicesFactory supplies it already
            // trimmed to a "/dir" form or an empty string.
            var resp = await service.GetOssObjectListAsync(bucketKey, pathPrefix);

            Entities.OssObjectListRespone objList = null;
            // A failed SDK call becomes an empty array flagged false, carrying the SDK's message,
            // so callers never receive null data on this path.
            if (resp.Success)
            {
                objList = resp.Data;
            }
            else 
            {  return new ActionExecuteResult<string[]>(new string[0], false, resp.Message); }

            // Success with no data is treated as an empty listing that still counts as success.
            if (objList == null)
                return new ActionExecuteResult<string[]>(new string[0], true, "");

            // Each address is built as base.Trim('/') + "/" + key; for example, a base "D/" and
            // key "img/a.png" give "D/img/a.png". Only slashes on the base are trimmed, and the
            // key is used exactly as listed.
            if (returnType == OssObjectReturnType.FullBindDomainUrl)  //返回绑定的域名
            {

                // Without a bound domain nothing can be prefixed, so the call fails with an empty
                // array instead of returning bare keys.
                if (string.IsNullOrEmpty(objList.BindDomainName))
                    return new ActionExecuteResult<string[]>(new string[0], false, "Bucket未设置自定义域名");

                return new ActionExecuteResult<string[]>(objList.ObjectList.Select(item => objList.BindDomainName.Trim('/') + "/" + item).ToArray(), true, "");
            }
            else if (returnType == OssObjectReturnType.FullExtranetUrl)// 返回外网地址
            {

                // The extranet branch uses the same rule: an empty endpoint is a failure, not a
                // fallback.
                if (string.IsNullOrEmpty(objList.ExtranetEndpoint))
                    return new ActionExecuteResult<string[]>(new string[0], false, "Bucket未设置外网地址");

                return new ActionExecuteResult<string[]>(objList.ObjectList.Select(item => objList.ExtranetEndpoint.Trim('/') + "/" + item).ToArray(), true, "");
            }
            else if (returnType == OssObjectReturnType.FullIntranet) //返回内网地址
            {

                // The same rule applies to the intranet endpoint.
                if (string.IsNullOrEmpty(objList.IntranetEndpoint))
                    return new ActionExecuteResult<string[]>(new string[0], false, "Bucket未设置内网地址");


                return new ActionExecuteResult<string[]>(objList.ObjectList.Select(item => objList.IntranetEndpoint.Trim('/') + "/" + item).ToArray(), true, "");
            }
            else if (returnType == OssObjectReturnType.Short)
            {
                // Short returns the raw object keys with no address added.
                return new ActionExecuteResult<string[]>(objList.ObjectList, true, "");
            }
            else
            {
                // Any other value is prefixed with ExtranetEndpoint, the same as FullExtranetUrl,
                // but without the empty-endpoint check.
                return new ActionExecuteResult<string[]>(objList.ObjectList.Select(item => objList.ExtranetEndpoint.Trim('/') + "/" + item).ToArray(), true, "");
            }
        }

        /// <summary>
        /// 获取对象的文本
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public async Task<string> GetOssObjectContent(string bucketKey, string fileName)
        {
            // Both arguments must be non-empty; null or "" throws ArgumentNullException before the
            // SDK service is resolved.
            if (string.IsNullOrEmpty(bucketKey))
                throw new ArgumentNullException("bucketKey");

            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentNullException("fileName");

            var service = base.GetService<IAliyunOssSDKService>();
            return await service.GetOssObjectContentAsync(bucketKey, fileName);
        }

        /// <summary>
        ///获取对象描述
        /// </summary>
        /// <param name="bucketKey"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public async Task<IOssObject> GetOssObject(string bucketKey, string fileName)
        {
            // Applies the same argument checks as GetOssObjectContent, then returns the SDK's
            // IOssObject as-is, without copying it.
            if (string.IsNullOrEmpty(bucketKey))
                throw new ArgumentNullException("bucketKey");

            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentNullException("fileName");

            var service = base.GetService<IAliyunOssSDKService>();
            return await service.GetOssObjectAsync(bucketKey, fileName);
        }
    }
}
