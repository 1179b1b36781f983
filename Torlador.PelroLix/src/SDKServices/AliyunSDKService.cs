/*
 * Routes object storage and image segmentation requests through SDK clients that are found by name
 * at run time, not referenced as types. Each public method checks its string arguments and
 * resolves the client type for "Torlador.SDK.Aliyun.OssClient" or
 * "Torlador.SDK.Aliyun.VisionClient" through GetClientType. It then invokes a method on that
 * client by name through InvokeSDKMethodAsync and copies the untyped result into a local entity
 * with CloneObject. A missing client type throws. A failed invocation is logged with LogError and
 * comes back as null, false or a failed ActionExecuteResult, so callers see SDK failures as empty
 * values rather than exceptions. CheckBucketExistsAsync is the one method built on another,
 * reusing GetOssBucketInfoAsync.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS;
using Torlador.Melbetro.SAAS.OSS;
using Torlador.Melbetro.SDK;
using Torlador.PelroLix.Core;
using Torlador.PelroLix.Entities;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Torlador.PelroLix.SDKServices;

/// <summary>
/// Serves both the OSS and the vision interfaces on the shared SDKBaseService plumbing. It holds no
/// fields of its own, so every call looks the client type up again through GetClientType.
/// </summary>
public class AliyunSDKService : SDKBaseService, IAliyunOssSDKService, IService, IAliyunVisionSDKService
{
    /// <summary>
    /// Returns the zero value of ServiceLifeScope instead of naming a member.
    /// </summary>
    public override ServiceLifeScope LifeScope => default(ServiceLifeScope);

    public AliyunSDKService()
    {
    }

    /// <summary>
    /// Returns null in two cases: when the SDK call fails, after the failure is logged, and when
    /// the call succeeds with no result. A null here therefore does not tell the caller which of
    /// the two happened. A non-null SDK object is copied onto a fresh OssBucketInfo.
    /// </summary>
    public async Task<IOssBucket> GetOssBucketInfoAsync(string bucketKey)
    {
        if (string.IsNullOrEmpty(bucketKey))
        {
            throw new ArgumentNullException("bucketKey");
        }
        // These two strings are the only link to the SDK, so they must match the registered client
        // name and its method name exactly.
        string interfaceName = "Torlador.SDK.Aliyun.OssClient";
        string methodName = "GetOssBucketInfo";
        Type clientType = GetClientType(interfaceName);
        // An unregistered client is treated as a configuration error and thrown. Invocation
        // failures below are instead logged and turned into a null return.
        if (clientType == null)
        {
            throw new Exception("客户端类型" + interfaceName + "未注册");
        }
        // Arguments are forwarded by position, so their order must match the SDK method's
        // parameter list.
        SDKMethodExecutedResult<object> result = await InvokeSDKMethodAsync<object>(clientType, methodName, bucketKey);
        if (!result.Success)
        {
            LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName, methodName, GetType().FullName, result.Message);
            return null;
        }
        if (result.Result == null)
        {
            return null;
        }
        // CloneObject copies the untyped SDK object onto the local entity, so the caller gets an
        // IOssBucket backed by this assembly's OssBucketInfo.
        return CloneObject(result.Result, new OssBucketInfo());
    }

    /// <summary>
    /// True only when a bucket comes back and its Key equals the requested key exactly. For
    /// example, asking for "logs" and getting back a bucket whose Key is "logs" gives true. Any SDK
    /// failure or null result gives false.
    /// </summary>
    public async Task<bool> CheckBucketExistsAsync(string bucketKey)
    {
        if (string.IsNullOrEmpty(bucketKey))
        {
            throw new ArgumentNullException("bucketKey");
        }
        IOssBucket ossBucketInfo = await GetOssBucketInfoAsync(bucketKey);
        return ossBucketInfo != null && ossBucketInfo.Key == bucketKey;
    }

    /// <summary>
    /// Follows the same flow as GetOssBucketInfoAsync with a second key; both keys must be
    /// non-empty, and the pair is passed as bucket then object key.
    /// </summary>
    public async Task<IOssObjectSummary> GetOssObjectSummaryAsync(string bucketKey, string ossKey)
    {
        if (string.IsNullOrEmpty(bucketKey))
        {
            throw new ArgumentNullException("bucketKey");
        }
        if (string.IsNullOrEmpty(ossKey))
        {
            throw new ArgumentNullException("ossKey");
        }
        string interfaceName = "Torlador.SDK.Aliyun.OssClient";
        string methodName = "GetOssObjectSummary";
        Type clientType = GetClientType(interfaceName);
        if (clientType == null)
        {
            throw new Exception("客户端类型" + interfaceName + "未注册");
        }
        SDKMethodExecutedResult<object> result = await InvokeSDKMethodAsync<object>(clientType, methodName, bucketKey, ossKey);
        if (!result.Success)
        {
            LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName, methodName, GetType().FullName, result.Message);
            return null;
        }
        if (result.Result == null)
        {
            return null;
        }
        return CloneObject(result.Result, new OssObjectSummary());
    }

    /// <summary>
    /// The SDK result is typed as bool and returned directly. A failed invocation is logged and
    /// reported as false, which looks the same as the SDK itself returning false.
    /// </summary>
    public async Task<bool> DeleteOssObjectAsync(string bucketKey, string objectKey)
    {
        if (string.IsNullOrEmpty(bucketKey))
        {
            throw new ArgumentNullException("bucketKey");
        }
        if (string.IsNullOrEmpty(objectKey))
        {
            throw new ArgumentNullException("objectKey");
        }
        string interfaceName = "Torlador.SDK.Aliyun.OssClient";
        string methodName = "DeleteOssObject";
        Type clientType = GetClientType(interfaceName);
        if (clientType == null)
        {
            throw new Exception("客户端类型" + interfaceName + "未注册");
        }
        SDKMethodExecutedResult<bool> result = await InvokeSDKMethodAsync<bool>(clientType, methodName, bucketKey, objectKey);
        if (!result.Success)
        {
            LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName, methodName, GetType().FullName, result.Message);
            return false;
        }
        return result.Result;
    }

    /// <summary>
    /// Reports the outcome through ActionExecuteResult instead of null, so on failure the caller
    /// receives the SDK message as well as the flag.
    /// </summary>
    public async Task<ActionExecuteResult<OssObjectListRespone>> GetOssObjectListAsync(string bucketKey, string pathPrefix)
    {
        if (string.IsNullOrEmpty(bucketKey))
        {
            throw new ArgumentNullException("bucketKey");
        }
        // A null or empty prefix is replaced by "/". Listing with pathPrefix "" therefore asks the
        // SDK for "/", while a prefix such as "img/" is passed unchanged.
        string theOssFolderPath = ((!string.IsNullOrEmpty(pathPrefix)) ? pathPrefix : "/");
        string interfaceName = "Torlador.SDK.Aliyun.OssClient";
        string methodName = "GetOssObjectList";
        Type clientType = GetClientType(interfaceName);
        if (clientType == null)
        {
            throw new Exception("客户端类型" + interfaceName + "未注册");
        }
        SDKMethodExecutedResult<object> result = await InvokeSDKMethodAsync<object>(clientType, methodName, bucketKey, theOssFolderPath);
        if (!result.Success)
        {
            LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName, methodName, GetType().FullName, result.Message);
            return new ActionExecuteResult<OssObjectListRespone>(null, success: false, result.Message);
        }
        if (result.Result == null)
        {
            // A successful call that returns no result still counts as a failure here, and
            // result.Message is passed along as is.
            return new ActionExecuteResult<OssObjectListRespone>(null, success: false, result.Message);
        }
        // On success the message is the empty string and the SDK object is cloned into a new
        // OssObjectListRespone.
        return new ActionExecuteResult<OssObjectListRespone>(CloneObject(result.Result, new OssObjectListRespone()), success: true, "");
    }

    /// <summary>
    /// Only bucketKey and fileName are checked. filePath and fileStream are forwarded as given, and
    /// withMd5 defaults to true.
    /// </summary>
    public async Task<IOssObjectPutResponse> PutOssObjectAsync(string bucketKey, string filePath, Stream fileStream, string fileName, bool withMd5 = true)
    {
        if (string.IsNullOrEmpty(bucketKey))
        {
            throw new ArgumentNullException("bucketKey");
        }
        if (string.IsNullOrEmpty(fileName))
        {
            throw new ArgumentNullException("fileName");
        }
        string interfaceName = "Torlador.SDK.Aliyun.OssClient";
        string methodName = "PutOssObject";
        Type clientType = GetClientType(interfaceName);
        if (clientType == null)
        {
            throw new Exception("客户端类型" + interfaceName + "未注册");
        }
        // The stream goes to the SDK method as is. This method neither disposes nor rewinds it, so
        // the stream stays the caller's to manage.
        SDKMethodExecutedResult<object> result = await InvokeSDKMethodAsync<object>(clientType, methodName, bucketKey, filePath, fileStream, fileName, withMd5);
        if (!result.Success)
        {
            LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName, methodName, GetType().FullName, result.Message);
            return null;
        }
        if (result.Result == null)
        {
            return null;
        }
        return CloneObject(result.Result, new OssObjectPutResponse());
    }

    /// <summary>
    /// Follows the same flow as the stream overload, with the byte array in the same argument
    /// position and the same method name.
    /// </summary>
    public async Task<IOssObjectPutResponse> PutOssObjectAsync(string bucketKey, string filePath, byte[] file, string fileName, bool withMd5 = true)
    {
        if (string.IsNullOrEmpty(bucketKey))
        {
            throw new ArgumentNullException("bucketKey");
        }
        if (string.IsNullOrEmpty(fileName))
        {
            throw new ArgumentNullException("fileName");
        }
        string interfaceName = "Torlador.SDK.Aliyun.OssClient";
        string methodName = "PutOssObject";
        Type clientType = GetClientType(interfaceName);
        if (clientType == null)
        {
            throw new Exception("客户端类型" + interfaceName + "未注册");
        }
        SDKMethodExecutedResult<object> result = await InvokeSDKMethodAsync<object>(clientType, methodName, bucketKey, filePath, file, fileName, withMd5);
        if (!result.Success)
        {
            LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName, methodName, GetType().FullName, result.Message);
            return null;
        }
        if (result.Result == null)
        {
            return null;
        }
        return CloneObject(result.Result, new OssObjectPutResponse());
    }

    /// <summary>
    /// Returns the SDK's string unchanged. A null means either a logged failure or a null returned
    /// by the SDK.
    /// </summary>
    public async Task<string> GetOssObjectContentAsync(string bucketKey, string ossKey)
    {
        if (string.IsNullOrEmpty(bucketKey))
        {
            throw new ArgumentNullException("bucketKey");
        }
        if (string.IsNullOrEmpty(ossKey))
        {
            throw new ArgumentNullException("ossKey");
        }
        string interfaceName = "Torlador.SDK.Aliyun.OssClient";
        string methodName = "GetOssObjectContent";
        Type clientType = GetClientType(interfaceName);
        if (clientType == null)
        {
            throw new Exception("客户端类型" + interfaceName + "未注册");
        }
        SDKMethodExecutedResult<string> result = await InvokeSDKMethodAsync<string>(clientType, methodName, bucketKey, ossKey);
        if (!result.Success)
        {
            LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName, methodName, GetType().FullName, result.Message);
            return null;
        }
        return result.Result;
    }

    /// <summary>
    /// Builds the entity first and lets CloneObject fill it in place. The populated ossObject is
    /// returned, not CloneObject's return value.
    /// </summary>
    public async Task<IOssObject> GetOssObjectAsync(string bucketKey, string ossKey)
    {
        if (string.IsNullOrEmpty(bucketKey))
        {
            throw new ArgumentNullException("bucketKey");
        }
        if (string.IsNullOrEmpty(ossKey))
        {
            throw new ArgumentNullException("ossKey");
        }
        string interfaceName = "Torlador.SDK.Aliyun.OssClient";
        string methodName = "GetOssObject";
        Type clientType = GetClientType(interfaceName);
        if (clientType == null)
        {
            throw new Exception("客户端类型" + interfaceName + "未注册");
        }
        SDKMethodExecutedResult<object> result = await InvokeSDKMethodAsync<object>(clientType, methodName, bucketKey, ossKey);
        if (!result.Success)
        {
            LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName, methodName, GetType().FullName, result.Message);
            return null;
        }
        OssObject ossObject = new OssObject();
        CloneObject(result.Result, ossObject);
        return ossObject;
    }

    /// <summary>
    /// imageKey, imageUrl, segmentApiName and segmentBucketKey must all be non-empty. segmentPath
    /// is not checked and may be sent as empty.
    /// </summary>
    public async Task<RequestSegmentImageRespone> SegmentImageAsync(string imageKey, string imageUrl, string segmentApiName = "", string segmentBucketKey = "", string segmentPath = "")
    {
        if (string.IsNullOrEmpty(imageKey))
        {
            throw new ArgumentNullException("imageKey");
        }
        if (string.IsNullOrEmpty(imageUrl))
        {
            throw new ArgumentNullException("imageUrl");
        }
        if (string.IsNullOrEmpty(segmentApiName))
        {
            throw new ArgumentNullException("segmentApiName");
        }
        if (string.IsNullOrEmpty(segmentBucketKey))
        {
            throw new ArgumentNullException("segmentBucketKey");
        }
        // Goes to the vision client rather than the OSS client, through the same lookup and
        // invocation steps.
        string interfaceName = "Torlador.SDK.Aliyun.VisionClient";
        string methodName = "SegmentImage";
        Type clientType = GetClientType(interfaceName);
        if (clientType == null)
        {
            throw new Exception("客户端类型" + interfaceName + "未注册");
        }
        // Sends all five arguments in declaration order, including segmentPath even when it is
        // empty.
        SDKMethodExecutedResult<object> result = await InvokeSDKMethodAsync<object>(clientType, methodName, imageKey, imageUrl, segmentApiName, segmentBucketKey, segmentPath);
        if (!result.Success)
        {
            LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName, methodName, GetType().FullName, result.Message);
            return null;
        }
        if (result.Result == null)
        {
            return null;
        }
        // A non-null result is copied into a new RequestSegmentImageRespone.
        return CloneObject(result.Result, new RequestSegmentImageRespone());
    }
}
