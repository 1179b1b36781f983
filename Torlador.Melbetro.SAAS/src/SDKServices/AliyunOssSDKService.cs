/*
 * Wraps an Aliyun object-storage client that is reached only by name. Each operation checks its
 * required string arguments, looks up the client type registered under
 * "Torlador.SDK.Aliyun.OssClient", and asks the SDKBaseService base to invoke a client method
 * named by a string literal, passing the arguments in order. A failed invocation is logged with
 * the client type, method, this class's name and the failure message. It is then reported as null,
 * false or a failed ActionExecuteResult instead of an exception. Object results pass through
 * CloneObject into this assembly's entity types; bool and string results are returned directly.
 */
using Torlador.Melbetro.SAAS.Core;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Factory;
using Torlador.Melbetro.SAAS.Entities;
using System;
using System.IO;
using System.Threading.Tasks;
using Torlador.Melbetro.SDK;

namespace Torlador.Melbetro.SAAS.SDKServices
{
    /// <summary>
    /// 用于连接Rsd.SDK.Aliyun.OssClient中的Service
    /// </summary>
    public class AliyunOssSDKService : SDKBaseService, IAliyunOssSdkService
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Scope;

        public AliyunOssSDKService()
        {
        }



        public async Task<IOssBucket> GetOssBucketInfo(string bucketKey)
        {
            // string.IsNullOrEmpty means an empty bucketKey also throws ArgumentNullException, not
            // ArgumentException.
            if (string.IsNullOrEmpty(bucketKey))
            {
                throw new ArgumentNullException(nameof(bucketKey));
            }
            string fullClientKey = "Torlador.SDK.Aliyun.OssClient";
            // Method names are plain strings, so the compiler does not check them against the
            // client type.
            string methodName = "GetOssBucketInfo";
            var clientType = this.GetClientType(fullClientKey);
            // An unregistered client throws, whereas a failed invocation below is only logged and
            // turned into null.
            if (clientType == null)
            {
                throw new Exception($"客户端类型{fullClientKey}未注册");
            }
            SDKMethodExecutedResult<Object> _res = await this.InvokeSDKMethodAsync<object>(clientType, methodName, bucketKey);
            if (_res.Success == false)
            {
                // The four log arguments are, in order, the client's full type name, the method
                // name, this service's full type name and the failure message.
                LogError(ResultCode.SDKClientInvokeMethodReturnFailed, new String[] { clientType.FullName, methodName, GetType().FullName, _res.Message });
                return null;
            }
            if (_res.Result == null)
            {
                // Callers cannot tell a failed call from a missing result, because both yield
                // null.
                return null;
            }

            // CloneObject is given a new OssBucketInfo as its target, so callers receive this
            // assembly's OssBucketInfo type, not the client's.
            return base.CloneObject<OssBucketInfo>(_res.Result, new OssBucketInfo());
        }


        public async Task<bool> CheckBucketExists(string bucketKey)
        {
            if (string.IsNullOrEmpty(bucketKey))
            {
                throw new ArgumentNullException(nameof(bucketKey));
            }
            // Reuses GetOssBucketInfo, so any invocation failure or null result reads as false
            // here.
            IOssBucket info = await GetOssBucketInfo(bucketKey);
            // Both conditions are needed: the info must exist and its Key must equal bucketKey, so
            // a bucket returned under another key counts as missing.
            return info != null && info.Key == bucketKey;
        }
        public async Task<OssObjectSummary> GetOssObjectSummary(string bucketKey, string ossKey)
        {
            if (string.IsNullOrEmpty(bucketKey))
            {
                throw new ArgumentNullException(nameof(bucketKey));
            }
            // Both the bucket key and the object key are required; a null or empty one throws
            // ArgumentNullException naming that key.
            if (string.IsNullOrEmpty(ossKey))
            {
                throw new ArgumentNullException(nameof(ossKey));
            }
            
            string fullClientKey = "Torlador.SDK.Aliyun.OssClient";
            string methodName = "GetOssObjectSummary";
            var clientType = this.GetClientType(fullClientKey);
            if (clientType == null)
            {
                throw new Exception($"客户端类型{fullClientKey}未注册");
            }
            
            // The client receives its arguments in the order bucketKey, ossKey.
            SDKMethodExecutedResult<Object> _res = await this.InvokeSDKMethodAsync<object>(clientType, methodName, bucketKey, ossKey);
            if (_res.Success == false)
            {
                LogError(ResultCode.SDKClientInvokeMethodReturnFailed, new String[] { clientType.FullName, methodName, GetType().FullName, _res.Message });
                return null;
            }
            if (_res.Result == null)
            {
                return null;
            }
            return CloneObject<OssObjectSummary>(_res.Result, new OssObjectSummary());
        }

        public async Task<bool> DeleteOssObject(string bucketKey, string objectKey)
        {
            if (string.IsNullOrEmpty(bucketKey))
            {
                throw new ArgumentNullException(nameof(bucketKey));
            }
            if (string.IsNullOrEmpty(objectKey))
            {
                throw new ArgumentNullException(nameof(objectKey));
            }
            string fullClientKey = "Torlador.SDK.Aliyun.OssClient";
            string methodName = "DeleteOssObject";
            var clientType = this.GetClientType(fullClientKey);
            if (clientType == null)
            {
                throw new Exception($"客户端类型{fullClientKey}未注册");
            }
            // The result is typed Boolean, so it is returned directly; a failed invocation returns
            // false, which looks the same as the client reporting no deletion.
            SDKMethodExecutedResult<Boolean> _res = await this.InvokeSDKMethodAsync<Boolean>(clientType, methodName, bucketKey, objectKey);
            if (_res.Success == false)
            {
                LogError(ResultCode.SDKClientInvokeMethodReturnFailed, new String[] { clientType.FullName, methodName, GetType().FullName, _res.Message });
                return false;
            }
            return _res.Result;
        }

        public async Task<ActionExecuteResult<OssObjectListRespone>> GetOssObjectList(string bucketKey, string pathPrefix)
        {
            if (string.IsNullOrEmpty(bucketKey))
            {
                throw new ArgumentNullException(nameof(bucketKey));
            }
            // Unlike the other methods, this one also refuses an empty pathPrefix, so it cannot be
            // called without a prefix.
            if (string.IsNullOrEmpty(pathPrefix))
            {
                throw new ArgumentNullException(nameof(pathPrefix));
            }
            string fullClientKey = "Torlador.SDK.Aliyun.OssClient";
            string methodName = "GetOssObjectList";
            var clientType = this.GetClientType(fullClientKey);
            if (clientType == null)
            {
                throw new Exception($"客户端类型{fullClientKey}未注册");
            }
            SDKMethodExecutedResult<Object> _res = await this.InvokeSDKMethodAsync<Object>(clientType, methodName, bucketKey, pathPrefix);
            if (_res.Success == false)
            {
                LogError(ResultCode.SDKClientInvokeMethodReturnFailed, new String[] { clientType.FullName, methodName, GetType().FullName, _res.Message });
                // Failures come back as a failed ActionExecuteResult carrying the SDK message, not
                // as null, so callers learn of them from its success flag.
                return new ActionExecuteResult<OssObjectListRespone>(null, false, _res.Message);
            }
            if (_res.Result == null)
            {
                // A null result is also reported as a failure, reusing _res.Message even though
                // the invocation itself succeeded.
                return new ActionExecuteResult<OssObjectListRespone>(null, false, _res.Message);
            }
            // A success carries an empty message.
            return new ActionExecuteResult<OssObjectListRespone>(CloneObject<OssObjectListRespone>(_res.Result, new OssObjectListRespone()), true, "");
        }


        public async Task<OssObjectPutResponse> PutImageObject(string bucketKey, string path, Stream fileStream, string fileName, bool withMd5 = true, string segmentApiName = "", string segmentBucketKey = "", string segmentPath = "")
        {
            if (string.IsNullOrEmpty(bucketKey))
            {
                throw new ArgumentNullException(nameof(bucketKey));
            }
            // Only bucketKey and fileName are checked. fileStream, path and the three segment
            // settings go to the client as given.
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException(nameof(fileName));
            }
            string fullClientKey = "Torlador.SDK.Aliyun.OssClient";
            string methodName = "PutImageObject";
            var clientType = this.GetClientType(fullClientKey);
            if (clientType == null)
            {
                throw new Exception($"客户端类型{fullClientKey}未注册");
            }
            // The client receives eight positional arguments: bucketKey, path, fileStream,
            // fileName, withMd5, segmentApiName, segmentBucketKey, segmentPath.
            SDKMethodExecutedResult<Object> _res = await this.InvokeSDKMethodAsync<object>(clientType, methodName, bucketKey, path, fileStream, fileName, withMd5, segmentApiName, segmentBucketKey, segmentPath);
            if (_res.Success == false)
            {
                LogError(ResultCode.SDKClientInvokeMethodReturnFailed, new String[] { clientType.FullName, methodName, GetType().FullName, _res.Message });
                return null;
            }
            if (_res.Result == null)
            {
                return null;
            }
            return CloneObject<OssObjectPutResponse>(_res.Result, new OssObjectPutResponse());
        }

        public async Task<OssObjectPutResponse> PutOssObject(string bucketKey, string path, Stream fileStream, string fileName, bool withMd5 = true)
        {
            if (string.IsNullOrEmpty(bucketKey))
            {
                throw new ArgumentNullException(nameof(bucketKey));
            }
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException(nameof(fileName));
            }
            string fullClientKey = "Torlador.SDK.Aliyun.OssClient";
            string methodName = "PutOssObject";
            var clientType = this.GetClientType(fullClientKey);
            if (clientType == null)
            {
                throw new Exception($"客户端类型{fullClientKey}未注册");
            }
            // fileStream is neither read nor disposed here; it is passed straight to the client.
            SDKMethodExecutedResult<Object> _res = await this.InvokeSDKMethodAsync<object>(clientType, methodName, bucketKey, path, fileStream, fileName, withMd5);
            if (_res.Success == false)
            {
                LogError(ResultCode.SDKClientInvokeMethodReturnFailed, new String[] { clientType.FullName, methodName, GetType().FullName, _res.Message });
                return null;
            }
            if (_res.Result == null)
            {
                return null;
            }
            return CloneObject<OssObjectPutResponse>(_res.Result, new OssObjectPutResponse());
        }
        public async Task<OssObjectPutResponse> PutOssObject(string bucketKey, string path, byte[] file, string fileName, bool withMd5 = true)
        {
            if (string.IsNullOrEmpty(bucketKey))
            {
                throw new ArgumentNullException(nameof(bucketKey));
            }
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException(nameof(fileName));
            }
            string fullClientKey = "Torlador.SDK.Aliyun.OssClient";
            // Uses the same client method name as the Stream overload; only the argument type
            // differs, byte[] instead of Stream.
            string methodName = "PutOssObject";
            var clientType = this.GetClientType(fullClientKey);
            if (clientType == null)
            {
                throw new Exception($"客户端类型{fullClientKey}未注册");
            }
            SDKMethodExecutedResult<Object> _res = await this.InvokeSDKMethodAsync<object>(clientType, methodName, bucketKey, path, file, fileName, withMd5);
            if (_res.Success == false)
            {
                LogError(ResultCode.SDKClientInvokeMethodReturnFailed, new String[] { clientType.FullName, methodName, GetType().FullName, _res.Message });
                return null;
            }
            if (_res.Result == null)
            {
                return null;
            }
            return CloneObject<OssObjectPutResponse>(_res.Result, new OssObjectPutResponse());


        }

        public async Task<string> GetOssObjectContent(string bucketKey, string ossKey)
        {
            if (string.IsNullOrEmpty(bucketKey))
            {
                throw new ArgumentNullException(nameof(bucketKey));
            }
            if (string.IsNullOrEmpty(ossKey))
            {
                throw new ArgumentNullException(nameof(ossKey));
            }
            string fullClientKey = "Torlador.SDK.Aliyun.OssClient";
            string methodName = "GetOssObjectContent";
            var clientType = this.GetClientType(fullClientKey);
            if (clientType == null)
            {
                throw new Exception($"客户端类型{fullClientKey}未注册");
            }
            // The string result is returned directly; on failure null is returned, just as it
            // would be for a null result.
            SDKMethodExecutedResult<String> _res = await this.InvokeSDKMethodAsync<String>(clientType, methodName, bucketKey, ossKey);
            if (_res.Success == false)
            {
                LogError(ResultCode.SDKClientInvokeMethodReturnFailed, new String[] { clientType.FullName, methodName, GetType().FullName, _res.Message });
                return null;
            }
            return _res.Result;
        }


    }
}
