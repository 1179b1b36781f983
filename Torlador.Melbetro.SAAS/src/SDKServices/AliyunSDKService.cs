/*
 * Forwards object-storage and image-segmentation requests to SDK client types that are looked up
 * at run time by string key and invoked by method name. Every method follows the same path. It
 * rejects null or empty required strings with ArgumentNullException, resolves the client type with
 * GetClientType and throws if that key is not registered. It then calls InvokeSDKMethodAsync with
 * the arguments packed positionally in an object array, and logs through LogError when the call
 * reports failure. Payloads come back as plain objects and are mapped onto this assembly's entity
 * types through CloneObject. The class declares no fields, so its methods share no state of their
 * own between calls.
 */
using Microsoft.Extensions.Primitives;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.Entities;
using Torlador.Melbetro.SAAS.OSS;
using Torlador.Melbetro.SDK;

namespace Torlador.Melbetro.SAAS.SDKServices
{
    using Exception = System.Exception;
    /// <summary>
    /// 阿里云服务
    /// </summary>
    public class AliyunSDKService: SDKBaseService, IAliyunOssSDKService,IAliyunVisionSDKService
    {
        /// <summary>
        /// Registered as a singleton, so one instance serves every caller at once; the methods keep
        /// everything they need in locals.
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        public AliyunSDKService()
        {
        }

        #region OSS
        /// <summary>
        /// 获取Bucket信息
        /// </summary>
        /// <param name="bucketKey">存储空间Key</param>
        public async Task<IOssBucket?> GetOssBucketInfoAsync(string bucketKey)
        {
            // string.IsNullOrEmpty rejects both null and "", and both surface as
            // ArgumentNullException rather than ArgumentException.
            if(string.IsNullOrEmpty(bucketKey))
            {
                throw new ArgumentNullException(nameof(bucketKey));
            }
            // The client key and method name are matched as strings, so the compiler cannot catch
            // a misspelling in either.
            string clientKey = "Torlador.SDK.Aliyun.OssClient";
            string methodName = "GetOssBucketInfo";
            Type clientType = GetClientType(clientKey);
            // A missing client registration is thrown as a plain System.Exception (see the alias
            // above the class), while a failed invocation below is only logged. Callers therefore
            // see exceptions for setup problems and null for failed calls.
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientKey + "未注册");
            }
            // Arguments travel as a positional object array, so their order must match the
            // parameters of the named client method.
            var result = await InvokeSDKMethodAsync<object>(clientType, methodName, new object[] { bucketKey});
            if (!result.Success)
            {
                // The log entry carries the client type, the remote method name, this service's
                // type and the message from the invocation, which lets a failure be traced on both
                // sides.
                LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName!, methodName, this.GetType().FullName!, result.Message);
                return null;
            }
            // A successful call with no payload also yields null, so null from this method means
            // either a failed call or no bucket; only the log tells them apart.
            if (result.Result == null)
            {
                return null;
            }
            // A new OssBucketInfo is handed to CloneObject together with the payload, and whatever
            // CloneObject returns becomes the result.
            return CloneObject<OssBucketInfo>(result.Result, new OssBucketInfo());
        }
        /// <summary>
        /// 检查Bucket是否存在
        /// </summary>
        /// <param name="bucketKey">存储空间Key</param>
        public async Task<bool> CheckBucketExistsAsync(string bucketKey)
        {
            if (string.IsNullOrEmpty(bucketKey))
            {
                throw new ArgumentNullException(nameof(bucketKey));
            }
            // Existence is derived from the bucket-info lookup, so a failed SDK call also reads as
            // "does not exist".
            var result = await GetOssBucketInfoAsync(bucketKey);
            // Besides a non-null result, the returned Key must equal bucketKey exactly under
            // ordinal comparison. For example, asking for "media" when the info comes back with
            // Key "Media" yields false.
            return result != null && result.Key == bucketKey;
        }

        /// <summary>
        /// 获取Oss对象简要信息
        /// </summary>
        /// <param name="bucketKey">存储空间Key</param>
        /// <param name="ossKey">Oss对象Key</param>
        public async Task<IOssObjectSummary?> GetOssObjectSummaryAsync(string bucketKey, string ossKey)
        {
            if (string.IsNullOrEmpty(bucketKey))
            {
                throw new ArgumentNullException(nameof(bucketKey));
            }
            // ossKey is checked after bucketKey, so when both are empty the exception names
            // bucketKey.
            if (string.IsNullOrEmpty(ossKey))
            {
                throw new ArgumentNullException(nameof(ossKey));
            }
            string clientKey = "Torlador.SDK.Aliyun.OssClient";
            string methodName = "GetOssObjectSummary";
            Type clientType = GetClientType(clientKey);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientKey + "未注册");
            }
            var result = await InvokeSDKMethodAsync<object>(clientType, methodName, new object[] { bucketKey, ossKey });
            if (!result.Success)
            {
                LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName!, methodName, this.GetType().FullName!, result.Message);
                return null;
            }
            if (result.Result == null)
            {
                return null;
            }
            // The summary payload is mapped onto a new OssObjectSummary and exposed as
            // IOssObjectSummary.
            return CloneObject<OssObjectSummary>(result.Result, new OssObjectSummary());
        }

        /// <summary>
        /// 删除OSS存储的对象
        /// </summary>
        /// <param name="bucketKey">bucket存储空间名称</param>
        /// <param name="objectKey">文件路径</param>
        public async Task<bool> DeleteOssObjectAsync(string bucketKey, string objectKey)
        {
            if (string.IsNullOrEmpty(bucketKey))
            {
                throw new ArgumentNullException(nameof(bucketKey));
            }
            if (string.IsNullOrEmpty(objectKey))
            {
                throw new ArgumentNullException(nameof(objectKey));
            }
            string clientKey = "Torlador.SDK.Aliyun.OssClient";
            string methodName = "DeleteOssObject";
            Type clientType = GetClientType(clientKey);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientKey + "未注册");
            }
            // The invocation is typed as bool, so the client's return value is passed straight
            // through without CloneObject.
            var result = await InvokeSDKMethodAsync<bool>(clientType, methodName, new object[] { bucketKey, objectKey });
            if (!result.Success)
            {
                LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName!, methodName, this.GetType().FullName!, result.Message);
                // A failed invocation returns false, the same value as a delete the client reports
                // as unsuccessful; only the log separates the two.
                return false;
            }
            return result.Result;
        }

        /// <summary>
        /// 获取OSS对象列表
        /// </summary>
        /// <param name="bucketKey">存储空间Key</param>
        /// <param name="pathPrefix">目录路径，仅返回此路径下的文件、文件夹，不会返回该文件夹的子文件夹内的内容</param>
        public async Task<ActionExecuteResult<OssObjectListRespone?>> GetOssObjectListAsync(string bucketKey, string pathPrefix)
        {
            if (string.IsNullOrEmpty(bucketKey))
            {
                throw new ArgumentNullException(nameof(bucketKey));
            }
            // A null or empty prefix becomes "/", the root. Any other value, such as
            // "images/thumbs/", is passed on unchanged, with no trimming or slash normalising.
            string theOssFolderPath = string.IsNullOrEmpty(pathPrefix) ? "/" : pathPrefix;
            string clientKey = "Torlador.SDK.Aliyun.OssClient";
            string methodName = "GetOssObjectList";
            Type clientType = GetClientType(clientKey);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientKey + "未注册");
            }
            var result = await InvokeSDKMethodAsync<object>(clientType, methodName, new object[] { bucketKey, theOssFolderPath });
            if (!result.Success)
            {
                LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName!, methodName, this.GetType().FullName!, result.Message);
                // Unlike the other OSS methods, this one reports failure through an
                // ActionExecuteResult with Success false and the invocation's message instead of
                // returning null.
                return new ActionExecuteResult<OssObjectListRespone?>(null, false, result.Message);
            }
            if (result.Result == null)
            {
                // A successful call that brings back no payload is also reported as a failure,
                // reusing the invocation's message.
                return new ActionExecuteResult<OssObjectListRespone?>(null, false, result.Message);
            }
            // On success the mapped list is wrapped with Success true and an empty message.
            return new ActionExecuteResult<OssObjectListRespone?>(CloneObject<OssObjectListRespone>(result.Result, new OssObjectListRespone()), true, "");
        }

        /// <summary>
        /// 上传一个文件到Oss存储
        /// </summary>
        /// <param name="bucketKey">存储空间Key</param>
        /// <param name="filePath">文件路径</param>
        /// <param name="fileStream">文件数据流</param>
        /// <param name="fileName">文件名称</param>
        /// <param name="withMd5">是否使用MD5算法哈希验证数据块</param>
        public async Task<IOssObjectPutResponse?> PutOssObjectAsync(string bucketKey, string filePath, Stream fileStream, string fileName, bool withMd5 = true)
        {
            if (string.IsNullOrEmpty(bucketKey))
            {
                throw new ArgumentNullException(nameof(bucketKey));
            }
            // Only bucketKey and fileName are validated; filePath and fileStream are forwarded as
            // given, including null or empty.
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException(nameof(fileName));
            }
            string clientKey = "Torlador.SDK.Aliyun.OssClient";
            string methodName = "PutOssObject";
            Type clientType = GetClientType(clientKey);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientKey + "未注册");
            }
            // withMd5 is sent as the last argument, and its default of true applies when callers
            // omit it.
            var result = await InvokeSDKMethodAsync<object>(clientType, methodName, new object[] { bucketKey, filePath, fileStream, fileName, withMd5 });
            if (!result.Success)
            {
                LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName!, methodName, this.GetType().FullName!, result.Message);
                return null;
            }
            if (result.Result == null)
            {
                return null;
            }
            return CloneObject<OssObjectPutResponse>(result.Result, new OssObjectPutResponse());
        }

        /// <summary>
        /// Same call as the stream overload but with the content as a byte array. Both send the
        /// method name "PutOssObject" and differ only in the type of the third argument.
        /// </summary>
        public async Task<IOssObjectPutResponse?> PutOssObjectAsync(string bucketKey, string filePath, byte[] file, string fileName, bool withMd5 = true)
        {
            if (string.IsNullOrEmpty(bucketKey))
            {
                throw new ArgumentNullException(nameof(bucketKey));
            }
            // As in the stream overload, filePath and the byte array are not validated, so a null
            // array reaches the client unchanged.
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException(nameof(fileName));
            }
            string clientKey = "Torlador.SDK.Aliyun.OssClient";
            string methodName = "PutOssObject";
            Type clientType = GetClientType(clientKey);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientKey + "未注册");
            }
            var result = await InvokeSDKMethodAsync<object>(clientType, methodName, new object[] { bucketKey, filePath, file, fileName, withMd5 });
            if (!result.Success)
            {
                LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName!, methodName, this.GetType().FullName!, result.Message);
                return null;
            }
            if (result.Result == null)
            {
                return null;
            }
            return CloneObject<OssObjectPutResponse>(result.Result, new OssObjectPutResponse());
        }

        /// <summary>
        /// 获取OSS对象文本内容
        /// </summary>
        /// <param name="bucketKey">存储空间Key</param>
        /// <param name="ossKey">Oss对象Key</param>
        public async Task<string?> GetOssObjectContentAsync(string bucketKey, string ossKey)
        {
            if (string.IsNullOrEmpty(bucketKey))
            {
                throw new ArgumentNullException(nameof(bucketKey));
            }
            if (string.IsNullOrEmpty(ossKey))
            {
                throw new ArgumentNullException(nameof(ossKey));
            }
            string clientKey = "Torlador.SDK.Aliyun.OssClient";
            string methodName = "GetOssObjectContent";
            Type clientType = GetClientType(clientKey);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientKey + "未注册");
            }
            // Typed as string, so the text content is returned directly without mapping; a failed
            // call yields null.
            var result = await InvokeSDKMethodAsync<string>(clientType, methodName, new object[] { bucketKey, ossKey });
            if (!result.Success)
            {
                LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName!, methodName, this.GetType().FullName!, result.Message);
                return null;
            }
            return result.Result;
        }

        /// <summary>
        /// 获取OSS对象
        /// </summary>
        /// <param name="bucketKey">存储空间Key</param>
        /// <param name="ossKey">Oss对象Key</param>
        public async Task<IOssObject?> GetOssObjectAsync(string bucketKey, string ossKey)
        {
            if (string.IsNullOrEmpty(bucketKey))
            {
                throw new ArgumentNullException(nameof(bucketKey));
            }
            if (string.IsNullOrEmpty(ossKey))
            {
                throw new ArgumentNullException(nameof(ossKey));
            }
            string clientKey = "Torlador.SDK.Aliyun.OssClient";
            string methodName = "GetOssObject";
            Type clientType = GetClientType(clientKey);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientKey + "未注册");
            }
            var result = await InvokeSDKMethodAsync<object>(clientType, methodName, new object[] { bucketKey, ossKey });
            if (!result.Success)
            {
                LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName!, methodName, this.GetType().FullName!, result.Message);
                return null;
            }
            // The method returns the OssObject instance it handed to CloneObject rather than
            // CloneObject's return value. Its result therefore depends on CloneObject filling that
            // instance in place.
            OssObject data = new OssObject();
            CloneObject(result.Result, data);
            return data;
        }
        #endregion

        #region Vision Segment 智能识别
        /// <summary>
        /// 发起文件智能分割
        /// </summary>
        /// <param name="imageKey">请求唯一ID，调用端生成，用于关联每个文件及后续返回的结果数据</param>
        /// <param name="imageUrl">媒体资源地址</param>
        /// <param name="segmentApiName">文件定制智能识别类别</param>
        /// <param name="segmentBucketKey">文件定制智能识别输出的 Bucket</param>
        /// <param name="segmentPath">文件定制智能识别输出的路径前缀</param>
        public async Task<RequestSegmentImageRespone?> SegmentImageAsync(string imageKey, string imageUrl, string segmentApiName = "", string segmentBucketKey = "", string segmentPath = "")
        {
            // imageKey and imageUrl are required. segmentApiName and segmentBucketKey default to
            // "", yet empty values are rejected below, so callers must always supply them; only
            // segmentPath may stay empty.
            if (string.IsNullOrEmpty(imageKey))
            {
                throw new ArgumentNullException(nameof(imageKey));
            }
            if (string.IsNullOrEmpty(imageUrl))
            {
                throw new ArgumentNullException(nameof(imageUrl));
            }
            if (string.IsNullOrEmpty(segmentApiName))
            {
                throw new ArgumentNullException(nameof(segmentApiName));
            }
            if (string.IsNullOrEmpty(segmentBucketKey))
            {
                throw new ArgumentNullException(nameof(segmentBucketKey));
            }
            // Segmentation goes to a separate vision client key, which is resolved and checked the
            // same way as the OSS client.
            string clientKey = "Torlador.SDK.Aliyun.VisionClient";
            string methodName = "SegmentImage";
            Type clientType = GetClientType(clientKey);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientKey + "未注册");
            }
            // The five arguments are sent in declaration order, with segmentPath forwarded even
            // when empty.
            var result = await InvokeSDKMethodAsync<object>(clientType, methodName, new object[] { imageKey, imageUrl, segmentApiName, segmentBucketKey, segmentPath });
            if (!result.Success)
            {
                LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName!, methodName, this.GetType().FullName!, result.Message);
                return null;
            }
            if (result.Result == null)
            {
                return null;
            }
            // A non-null payload is mapped onto a new RequestSegmentImageRespone; failure or an
            // empty payload yields null.
            return CloneObject<RequestSegmentImageRespone>(result.Result, new RequestSegmentImageRespone());
        }
        #endregion

    }
}
