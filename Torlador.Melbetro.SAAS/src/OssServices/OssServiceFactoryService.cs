/*
 * Routes object-storage requests to provider-specific inner services, held in a concurrent
 * dictionary keyed by provider enum name. Each operation finds its service from an
 * OssServiceProviderCode and raises BucketProviderNotSupport through ExceptionHook when none is
 * registered. Uploads, content reads, summaries and deletions first ask the same service whether
 * the bucket exists, and raise BucketNotExsit if it does not. Path arguments are normalized to a
 * single leading slash with no trailing slash before delegation. Services must be registered
 * through the constructor or AddInnerServices before any lookup can succeed.
 */
using Torlador.Melbetro.SAAS.Core;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Torlador.Melbetro.Factory;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Hook;
using System.IO;
using System.Collections.Generic;

namespace Torlador.Melbetro.SAAS.OssServices
{
    public class OssServiceFactoryService :  BaseService, IOssServiceFactoryService
    {
        /// <summary>
        /// The provider dictionary is an instance field, so each instance created for this Scope
        /// lifetime starts with only the services given to its constructor.
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Scope;

        public ServiceExecutePolicy ExecutePolicy { get; set; }

        /// <summary>
        /// Maps a provider's enum name, such as "Aliyun" for OssServiceProviderCode.Aliyun, to its
        /// service. Keys compare ordinally and case-sensitively, so "aliyun" finds nothing.
        /// </summary>
        ConcurrentDictionary<String, IOssInnerService> _provider_services = new ConcurrentDictionary<string, IOssInnerService>();

        /// <summary>
        /// Registers the given services at once; an empty argument list leaves the factory with no
        /// providers until AddInnerServices is called.
        /// </summary>
        public OssServiceFactoryService(params IOssInnerService[] services):base(false)
        {
            AddInnerServices(services);
        }

       
        public void AddInnerServices(params IOssInnerService[] services)
        {
            // A null array or a null element throws NullReferenceException here, because foreach
            // and the ProviderCode access dereference them.
            foreach (var ser in services)
            {
                // TryAdd keeps the first service for a provider code; a later service that reports
                // the same ProviderCode is silently ignored, not swapped in.
                _provider_services.TryAdd(ser.ProviderCode.ToString(), ser);
            }
        }

        public IOssInnerService GetInnerService(string key)
        {
            // Returns null for an unknown key instead of throwing; a null key makes TryGetValue
            // throw ArgumentNullException.
            _provider_services.TryGetValue(key, out IOssInnerService val);
            return val;
        }

        public IOssInnerService GetInnerService(OssServiceProviderCode spCode)
        {
            // An undefined value such as (OssServiceProviderCode)9 formats as "9", matches no key
            // and yields null.
            _provider_services.TryGetValue(spCode.ToString(), out IOssInnerService val);
            return val;
        }

        public IOssInnerService[] GetAllInnerServices(params object[] args)
        {
           // ToArray copies the current values, so the caller gets a snapshot that later
           // registrations do not change; the order is unspecified.
           return _provider_services.Values.ToArray();
        }

        /// <summary>
        /// 获取bucket信息
        /// </summary>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <returns></returns>
        public async Task<IOssBucket> GetOssBucketInfo(OssServiceProviderCode spCode, string bucketKey)
        {
            var ossService = GetInnerService(spCode);
            if (ossService == null)
            {
                // If Throw returns instead of raising, callers receive the null below.
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, spCode.ToString()).Throw();
                return null;
            }
            return await ossService.GetOssBucketInfo(bucketKey);
        }

        /// <summary>
        /// 检测Bucket是否存在 
        /// </summary>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <returns></returns>
        public async Task<bool> CheckBucketExists(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey)
        {
            var ossService = GetInnerService(spCode);
            if (ossService == null)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, spCode.ToString()).Throw();
                return false;
            }
            // Whether the bucket exists is decided entirely by the provider service's own
            // CheckBucketExists.
            return await ossService.CheckBucketExists(bucketKey);
        }
        /// <summary>
		/// 获取Oss对象列表
		/// </summary>
		/// <param name="spCode"></param>
		/// <param name="bucketKey"></param>
		/// <param name="path"></param>
		/// <param name="returnType"></param>
		/// <returns></returns>
        public async Task<ActionExecuteResult<string[]>> GetOssObjectList(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, string path, OssObjectReturnType returnType = OssObjectReturnType.FullBindDomainUrl)
        {
            // Null or empty path gives "". Otherwise slashes are trimmed and one is prefixed, so
            // "img/small/" becomes "/img/small" and "/" becomes "/".
            var formatepath = String.IsNullOrEmpty(path) ? "" : String.Format("/{0}", path.Trim('/'));
            var ossService = GetInnerService(spCode);
            if (ossService == null)
            {
                // Throw's return value becomes the failure payload of the result, so if the hook
                // returns, callers get a failed result instead of an exception.
                var trow= new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, spCode.ToString()).Throw();
                return new ActionExecuteResult<string[]>(null, false,trow);
            }

           // returnType is forwarded unchanged; the inner service decides how each entry is
           // formatted.
           return await ossService.GetOssObjectList(bucketKey, formatepath, returnType);
            
		}


        /// <summary>
		/// 获取Oss对象列表
		/// </summary>
		/// <param name="spCode"></param>
		/// <param name="bucketKey"></param>
		/// <param name="returnType"></param>
		/// <returns></returns>
        public async Task<ActionExecuteResult<string[]>> GetOssObjectList(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, OssObjectReturnType returnType = OssObjectReturnType.FullBindDomainUrl)
        {
            // Passing "" makes the normalized path empty, so the inner service receives an empty
            // path.
            return await GetOssObjectList(merchant,spCode,bucketKey, "", returnType);
        }

        /// <summary>
        /// 上传Oss对象
        /// </summary>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="fileStream"></param>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public async Task<string> PutOssObject(IMerchant merchant,OssServiceProviderCode spCode, string bucketKey,Stream fileStream, string path , string fileName, bool widthMd5 = true)
        {
            // Same normalization as listing: "docs//" becomes "/docs", while null or "" stays
            // empty.
            var _path  = String.IsNullOrEmpty(path) ? "" : String.Format("/{0}", path.Trim('/'));
            var ossService = GetInnerService(spCode);
            if (ossService == null)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, spCode.ToString()).Throw();
                return null;
            }
            // The bucket is checked before the upload so that a missing bucket is reported as
            // BucketNotExsit, with the provider name as its argument rather than the bucket key.
            var isBucketOk = await ossService.CheckBucketExists(bucketKey);
            if (!isBucketOk)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketNotExsit, spCode.ToString()).Throw();
            }
            // This method neither reads nor disposes fileStream; it is passed straight to the
            // inner service.
            return await ossService.PutOssObject(bucketKey,_path,fileStream,  fileName,widthMd5);
        }


        /// <summary>
        /// 上传图片对象
        /// </summary>
        /// <param name="merchant">商户</param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="fileStream"></param>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <param name="widthMd5"></param>
        /// <param name="segmentApiName">切割接口:configs的subservice(如BaiduAi或BoxMagic或 WxBoxMagic->text2Image)</param>
        /// <param name="segmentBucketKey">存储图片的bucketKey</param>
        /// <param name="segmentPath">存储图片的目录</param>
        /// <returns></returns>
        public async Task<string> PutImageObject(IMerchant merchant,OssServiceProviderCode spCode, string bucketKey,Stream fileStream ,string path, string fileName, bool widthMd5 = true,string segmentApiName="",string segmentBucketKey="",string segmentPath="")
        {
            var _path = String.IsNullOrEmpty(path) ? "" : String.Format("/{0}", path.Trim('/'));
            var ossService = GetInnerService(spCode);
            if (ossService == null)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, spCode.ToString()).Throw();
                return null;
            }
            var isBucketOk = await ossService.CheckBucketExists(bucketKey);
            if (!isBucketOk)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketNotExsit, spCode.ToString()).Throw();
            }
            // The three segment arguments pass through unchanged, including their "" defaults;
            // only path is normalized.
            return await ossService.PutImageObject(bucketKey,_path,fileStream,fileName,widthMd5,segmentApiName,segmentBucketKey,segmentPath);
            
        }
        /// <summary>
        /// 获取Oss对象摘要
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="ossKey"></param>
        /// <returns></returns>
        public async Task<IOssObjectSummary> GetOssObjectSummary(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, string ossKey)
        {
            var ossService = GetInnerService(spCode);
            if (ossService == null)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, spCode.ToString()).Throw();
                return null;
            }
            var isBucketOk = await ossService.CheckBucketExists(bucketKey);
            if (!isBucketOk)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketNotExsit, spCode.ToString()).Throw();
            }
            // ossKey is forwarded as given, without the slash normalization that path arguments
            // receive elsewhere.
            return await ossService.GetOssObjectSummary(bucketKey, ossKey);
        }


        /// <summary>
        /// 获取OssObject的字符串内容
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public async Task<string> GetOssObjectContent(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, string path, string fileName)
        {
            var _path = String.IsNullOrEmpty(path) ? "" : String.Format("/{0}", path.Trim('/'));
            var ossService = GetInnerService(spCode);
            if (ossService == null)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, spCode.ToString()).Throw();
                return null;
            }

            var isBucketOk = await ossService.CheckBucketExists(bucketKey);
            if (!isBucketOk)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketNotExsit, spCode.ToString()).Throw();
            }

            // The normalized path and the file name reach the inner service separately; joining
            // them is left to that service.
            return await ossService.GetOssObjectContent(bucketKey, _path, fileName);
        }

        /// <summary>
        /// 获取OssObject的字符串内容
	    /// </summary>
	    /// <param name="spCode"></param>
	    /// <param name="bucketKey"></param>
        /// <param name="fileName"></param>
	    /// <returns></returns>
        public async Task<string> GetOssObjectContent(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey,  string fileName)
        {
            // Delegates with an empty path, so only fileName identifies the object.
            return await GetOssObjectContent(merchant,spCode, bucketKey,"", fileName);
        }

        /// <summary>
        /// 删除一个OssObject
        /// </summary>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public async Task<bool> DeleteOssObject(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, string path, string fileName)
        {
            var _path = String.IsNullOrEmpty(path) ? "" : String.Format("/{0}", path.Trim('/'));
            var ossService = GetInnerService(spCode);
            if (ossService == null)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, spCode.ToString()).Throw();
                return false;
            }

            var isBucketOk = await ossService.CheckBucketExists(bucketKey);
            if (!isBucketOk)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketNotExsit, spCode.ToString()).Throw();
            }

            // Builds the object key here. With no path, fileName is used as is; otherwise path
            // "docs/" and fileName "/a.txt" give "/docs/a.txt". A null fileName with a path yields
            // "/docs/", since null concatenates as empty.
            return await ossService.DeleteOssObject(bucketKey, String.IsNullOrEmpty(_path) ? fileName : _path + "/" + fileName?.TrimStart('/'));
        }

        /// <summary>
	    /// 删除一个OssObject
	    /// </summary>
	    /// <param name="spCode"></param>
	    /// <param name="bucketKey"></param>
	    /// <param name="fileName"></param>
	    /// <returns></returns>
        public async Task<bool> DeleteOssObject(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey,  string fileName)
        {
            // An empty path means the key is exactly fileName, leading slashes included.
            return await DeleteOssObject(merchant,spCode, bucketKey,"", fileName);
        }

        
    }
}
