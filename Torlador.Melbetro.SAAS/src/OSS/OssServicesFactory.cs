/*
 * Routes object-storage operations to one registered provider service chosen by the caller's
 * OssServiceCode. Providers come in through the constructor or AddInnerServices and are stored in
 * a concurrent dictionary keyed by the text of their provider code. Each operation looks up its
 * provider, reports BucketProviderNotSupport through ExceptionHook when none is registered, and
 * turns the optional folder path into a leading-slash form. The object operations also confirm
 * that the bucket exists before delegating. LifeScope is Singleton, so one set of registered
 * providers serves all callers.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Factory;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.SAAS.Entities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS.OSS
{
    /// <summary>
    /// Oss服务工厂
    /// </summary>
    public class OssServicesFactory : BaseService, IOssServicesFactory
    {
        /// <summary>
        /// 服务容器
        /// </summary>
        private ConcurrentDictionary<String, IOssInnerService> _provider_services = new ConcurrentDictionary<String, IOssInnerService>();

        /// <summary>
        /// 服务的生命周期，返回ServiceLifeScope.Scope 表示一次请求有效
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;
        /// <summary>
        /// 工厂组合模式执行策略
        /// 服务的执行策略
        /// 1=一旦执行成功则不理会后续Services,直到执行完最后一个服务
        /// 2=优先执行M服务，直到执行完最后一个服务时失败，则执行M+1服务，直到所有服务失败时则退出
        /// 3=M到N服务依以次序执行，直到所有服务失败时则退出
        /// 4=执行所有服务，直到执行完最后一个
        /// 不限制执行模式
        /// </summary>
        public ServiceExecutePolicy ExecutePolicy { get; set; }

        /// <summary>
        /// 初始化引擎
        /// </summary>
        /// <param name="services">引擎的服务集合</param>
        public OssServicesFactory(params IOssInnerService[] services)
            : base(false)
        {
            // Providers passed to the constructor go through the same TryAdd path as later
            // additions, so duplicates are handled in the same way.
            this.AddInnerServices(services);
        }

        public void AddInnerServices(params IOssInnerService[] services)
        {
            foreach (var item in services)
            {
                // TryAdd keeps the first provider registered for a code and silently ignores a
                // later one with the same ProviderCode. A lookup by OssServiceCode finds the
                // provider only when ProviderCode.ToString() yields the same text as
                // spCode.ToString().
                _provider_services.TryAdd(item.ProviderCode.ToString(), item);
            }
        }
        /// <summary>
        /// The key must be spelled exactly as ProviderCode.ToString() produced it. Null is returned
        /// when no provider is stored under it.
        /// </summary>
        public IOssInnerService GetInnerService(String key, Boolean createNew = false)
        {
            IOssInnerService service = null;
            _provider_services.TryGetValue(key, out service);
            return service;
        }

        /// <summary>
        /// Returns null for an unregistered code. Callers below turn that null into
        /// BucketProviderNotSupport.
        /// </summary>
        public IOssInnerService GetInnerService(OssServiceCode spCode)
        {
            IOssInnerService service = null;
            _provider_services.TryGetValue(spCode.ToString(), out service);
            return service;
        }

        /// <summary>
        /// Values gives a snapshot array, so providers added later do not appear in it. The order
        /// of the array is not guaranteed to be the order in which providers were added.
        /// </summary>
        public IOssInnerService[] GetAllInnerServices(params object[] args)
        {
            return _provider_services.Values.ToArray();
        }

        /// <summary>
        /// Unlike the object operations, this passes bucketKey straight to the provider without
        /// first checking that the bucket exists.
        /// </summary>
        public async Task<IOssBucket> GetOssBucketInfo(OssServiceCode spCode, string bucketKey)
        {
            var _service = GetInnerService(spCode);
            if (_service == null)
            {
                // The unsupported provider is reported through ExceptionHook. Callers receive the
                // null after it only if Throw returns instead of raising.
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, spCode.ToString()).Throw();
                return null;
            }
            return await _service.GetOssBucketInfo(bucketKey);
        }


        #region IOssService

        /// <summary>
        /// The provider's own existence check decides the result. False also comes back for an
        /// unregistered code if Throw returns.
        /// </summary>
        public async Task<Boolean> CheckBucketExists(IMerchant merchant, OssServiceCode spCode, string bucketKey)
        {
            var _service = GetInnerService(spCode);
            if (_service == null)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, spCode.ToString()).Throw();
                return false;
            }
            return await _service.CheckBucketExists(bucketKey);
        }

        public async Task<ActionExecuteResult<string[]>> GetOssObjectList(IMerchant merchant, OssServiceCode spCode, string bucketKey, string path, OssObjectReturnType returnType = OssObjectReturnType.FullBindDomainUrl)
        {
            // Slashes are trimmed from both ends and a single leading slash is added, so
            // "docs/img/" and "/docs/img" both become "/docs/img". A null or empty path gives "",
            // which lists from the bucket root.
            var _path = string.IsNullOrEmpty(path) ? "" : "/" + path.Trim('/');
            var _service = GetInnerService(spCode);
            if (_service == null)
            {
                // If Throw returns, its string becomes the message of a failed result with null
                // data, so callers get a result object rather than null.
                var etStr = new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, spCode.ToString()).Throw();
                return new ActionExecuteResult<string[]>(null, false, etStr);
            }
            return await _service.GetOssObjectList(bucketKey, _path, returnType);
        }
        /// <summary>
        /// Lists from the bucket root by passing an empty path to the main overload.
        /// </summary>
        public async Task<ActionExecuteResult<string[]>> GetOssObjectList(IMerchant merchant, OssServiceCode spCode, string bucketKey, OssObjectReturnType returnType = OssObjectReturnType.FullBindDomainUrl)
        {
            return await this.GetOssObjectList(merchant, spCode, bucketKey, "", returnType);
        }


        /// <summary>
        /// Uploads into an optional folder of the bucket and returns whatever string the provider
        /// returns for the stored object.
        /// </summary>
        public async Task<string> PutOssObject(IMerchant merchant, OssServiceCode spCode, string bucketKey, Stream fileStream, string path, string fileName, Boolean widthMd5 = true)
        {
            var _path = string.IsNullOrEmpty(path) ? "" : "/" + path.Trim('/');
            var ossService = GetInnerService(spCode);
            if (ossService == null)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, spCode.ToString()).Throw();
                return null;
            }
            // Every object operation checks that the bucket exists before acting, which costs one
            // extra provider call. A missing bucket is reported as BucketNotExsit with the
            // provider code as detail.
            if (!await ossService.CheckBucketExists(bucketKey))
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketNotExsit, spCode.ToString()).Throw();
            }
            // The provider receives the normalised folder and the file name separately, and
            // widthMd5 is passed through unchanged.
            return await ossService.PutOssObject(bucketKey, _path, fileStream, fileName, widthMd5);
        }

        public async Task<IOssObjectSummary> GetOssObjectSummary(IMerchant merchant, OssServiceCode spCode, string bucketKey, string ossKey)
        {
            var ossService = GetInnerService(spCode);
            if (ossService == null)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, spCode.ToString()).Throw();
                return null;
            }
            if (!await ossService.CheckBucketExists(bucketKey))
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketNotExsit, spCode.ToString()).Throw();
            }
            // ossKey goes to the provider exactly as given, with no path normalisation, unlike the
            // path-plus-name operations.
            return await ossService.GetOssObjectSummary(bucketKey, ossKey);
        }

        public async Task<IOssObject> GetOssObject(IMerchant merchant, OssServiceCode spCode, string bucketKey, string path, string fileName)
        {
            var _path = string.IsNullOrEmpty(path) ? "" : "/" + path.Trim('/');
            var ossService = GetInnerService(spCode);
            if (ossService == null)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, spCode.ToString()).Throw();
                return null;
            }
            if (!await ossService.CheckBucketExists(bucketKey))
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketNotExsit, spCode.ToString()).Throw();
            }
            // The object key is built from folder and name. Path "docs/img/" with "a.png" gives
            // "/docs/img/a.png", while an empty path gives just "a.png" with no leading slash.
            return await ossService.GetOssObject(bucketKey, string.IsNullOrEmpty(_path) ? fileName : _path + "/" + fileName);
        }

        public async Task<string> GetOssObjectContent(IMerchant merchant, OssServiceCode spCode, string bucketKey, string path, string fileName)
        {
            var _path = string.IsNullOrEmpty(path) ? "" : "/" + path.Trim('/');
            var ossService = GetInnerService(spCode);
            if (ossService == null)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, spCode.ToString()).Throw();
                return null;
            }
            if (!await ossService.CheckBucketExists(bucketKey))
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketNotExsit, spCode.ToString()).Throw();
            }
            // Uses the same key rule as GetOssObject, so the same folder and name address the same
            // object in both.
            return await ossService.GetOssObjectContent(bucketKey, string.IsNullOrEmpty(_path) ? fileName : _path + "/" + fileName);
        }

        /// <summary>
        /// Reads an object at the bucket root by passing an empty path to the full overload.
        /// </summary>
        public async Task<string> GetOssObjectContent(IMerchant merchant, OssServiceCode spCode, string bucketKey, string fileName)
        {
            return await this.GetOssObjectContent(merchant, spCode, bucketKey, "", fileName);
        }


        public async Task<Boolean> DeleteOssObject(IMerchant merchant, OssServiceCode spCode, string bucketKey, string path, string fileName)
        {
            var _path = string.IsNullOrEmpty(path) ? "" : "/" + path.Trim('/');
            var ossService = GetInnerService(spCode);
            if (ossService == null)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, spCode.ToString()).Throw();
                return false;
            }
            if (!await ossService.CheckBucketExists(bucketKey))
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketNotExsit, spCode.ToString()).Throw();
            }
            // Builds the key in the same way as the reads and returns the provider's own success
            // flag.
            return await ossService.DeleteOssObject(bucketKey, string.IsNullOrEmpty(_path) ? fileName : _path + "/" + fileName);
        }

        /// <summary>
        /// Deletes an object at the bucket root through the full overload with an empty path.
        /// </summary>
        public async Task<Boolean> DeleteOssObject(IMerchant merchant, OssServiceCode spCode, string bucketKey, string fileName)
        {
            return await this.DeleteOssObject(merchant, spCode, bucketKey, "", fileName);
        }
        #endregion
    }
}
