/*
 * Routes per-merchant storage requests to the matching provider service. Provider services sit in
 * a concurrent dictionary keyed by their provider code text, filled by the constructor or by
 * AddInnerServices. Each operation asks IOssProviderManageService for the merchant's bucket
 * provider for the given type, and raises an ExceptionHook error if there is none or it lacks a
 * bucket key. It then prefixes the provider's Directory to the optional path and calls the inner
 * service registered for that provider code; an unregistered code raises BucketProviderNotSupport.
 * Overloads without a path pass null, which adds no subdirectory.
 */
namespace Torlador.Melbetro.SAAS.Services
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Torlador.Melbetro.Core;
    using Torlador.Melbetro.Factory;
    using Torlador.Melbetro.Hook;
    using Torlador.Melbetro.SAAS.Core;

    public class OssServiceFactoryService : BaseService, IOssServiceFactoryService
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;
        public ServiceExecutePolicy ExecutePolicy { get; set; }

        /// <summary>
        /// Keys are ProviderCode.ToString() values, compared case-sensitively by the default string
        /// comparer.
        /// </summary>
        private ConcurrentDictionary<string, IOssService> _provider_services = new ConcurrentDictionary<string, IOssService>();

        public OssServiceFactoryService(params IOssService[] services) : base(false)
        {
            AddInnerServices(services);
        }

        public void AddInnerServices(params IOssService[] services)
        {
            foreach (var item in services)
            {
                // TryAdd keeps the first service registered for a provider code and silently
                // ignores later ones with the same code.
                _provider_services.TryAdd(item.ProviderCode.ToString(), item);
            }
        }

        public IOssService GetInnerService(string key)
        {
            // An unknown key leaves service at its default of null, which callers treat as an
            // unsupported provider.
            _provider_services.TryGetValue(key, out var service);
            return service;
        }

        public IOssService[] GetAllInnerServices(params object[] args)
        {
            // args is not used; the result is a snapshot array of the registered services.
            return _provider_services.Values.ToArray();
        }

        public async Task<string[]> GetOssObjectList(IMerchant merchant, string type, string path, OssObjectReturnType returnType = OssObjectReturnType.FullBindDomainUrl)
        {
            // type is already a string, so ToString() returns it unchanged when it is not null.
            var provider = GetService<IOssProviderManageService>().GetBucketProvider(merchant, type.ToString());
            if (provider == null)
            {
                // The code below reads provider, so it goes on only when this hook call does not
                // return.
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotExsit, new string[] { type.ToString() }).Throw();
            }
            if (string.IsNullOrEmpty(provider.BucketKey))
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNoBucketKey, new string[] { type.ToString() }).Throw();
            }
            // Normalises the optional subpath to one leading slash: "/img/2/" becomes "/img/2",
            // while null or "" becomes "".
            var directory = string.IsNullOrEmpty(path) ? "" : "/" + path.Trim('/');
            var innerService = GetInnerService(provider.ProviderCode.ToString());
            if (innerService != null)
            {
                // Directory "m/" with path "img" gives prefix "m/img"; an empty Directory with
                // path "img" gives "/img", keeping the leading slash.
                return await innerService.GetOssObjectList(provider.BucketKey, provider.Directory.Trim('/') + directory, returnType);
            }
            // Reached only when no inner service is registered under the provider's code.
            new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, new string[] { provider.ProviderCode.ToString() }).Throw();
            return null;
        }

        public async Task<string[]> GetOssObjectList(IMerchant merchant, string type, OssObjectReturnType returnType = OssObjectReturnType.FullBindDomainUrl)
        {
            // A null path lists everything under the provider's Directory alone.
            return await GetOssObjectList(merchant, type, null, returnType);
        }

        /// <summary>
        /// The stream comes before path here, the reverse of IOssService.PutOssObject's parameter
        /// order.
        /// </summary>
        public async Task<string> PutOssObject(IMerchant merchant, string type, Stream fileStream, string path, string fileName, bool widthMd5 = true)
        {
            var provider = GetService<IOssProviderManageService>().GetBucketProvider(merchant, type.ToString());
            if (provider == null)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotExsit, new string[] { type.ToString() }).Throw();
            }
            if (string.IsNullOrEmpty(provider.BucketKey))
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNoBucketKey, new string[] { type.ToString() }).Throw();
            }
            var directory = string.IsNullOrEmpty(path) ? "" : "/" + path.Trim('/');
            var innerService = GetInnerService(provider.ProviderCode.ToString());
            if (innerService != null)
            {
                // widthMd5 is passed explicitly, so the differing defaults of IOssService and
                // AliyunOssService have no effect on this call.
                return await innerService.PutOssObject(provider.BucketKey, provider.Directory.Trim('/') + directory, fileStream, fileName, widthMd5);
            }
            new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, new string[] { provider.ProviderCode.ToString() }).Throw();
            return null;
        }

        public async Task<string> PutOssObject(IMerchant merchant, string type, Stream fileStream, string fileName, bool widthMd5 = true)
        {
            // A null path stores the file directly under the provider's Directory.
            return await PutOssObject(merchant, type, fileStream, null, fileName, widthMd5);
        }

        public async Task<IOssObjectSummary> GetOssObjectSummary(IMerchant merchant, string type, string ossKey)
        {
            var provider = GetService<IOssProviderManageService>().GetBucketProvider(merchant, type.ToString());
            if (provider == null)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotExsit, new string[] { type.ToString() }).Throw();
            }
            if (string.IsNullOrEmpty(provider.BucketKey))
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNoBucketKey, new string[] { type.ToString() }).Throw();
            }
            var innerService = GetInnerService(provider.ProviderCode.ToString());
            if (innerService != null)
            {
                // Unlike the other operations, ossKey is passed as given, with no Directory prefix
                // added.
                return await innerService.GetOssObjectSummary(provider.BucketKey, ossKey);
            }
            new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, new string[] { provider.ProviderCode.ToString() }).Throw();
            return null;
        }

        public async Task<string> GetOssObjectContent(IMerchant merchant, string type, string path, string fileName)
        {
            var provider = GetService<IOssProviderManageService>().GetBucketProvider(merchant, type.ToString());
            if (provider == null)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotExsit, new string[] { type.ToString() }).Throw();
            }
            if (string.IsNullOrEmpty(provider.BucketKey))
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNoBucketKey, new string[] { type.ToString() }).Throw();
            }
            var directory = string.IsNullOrEmpty(path) ? "" : "/" + path.Trim('/');
            var innerService = GetInnerService(provider.ProviderCode.ToString());
            if (innerService != null)
            {
                // AliyunOssService rejects an empty path, so with no path and an empty Directory
                // the combined "" raises ArgumentNullException there.
                return await innerService.GetOssObjectContent(provider.BucketKey, provider.Directory.Trim('/') + directory, fileName);
            }
            new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, new string[] { provider.ProviderCode.ToString() }).Throw();
            return null;
        }

        public async Task<string> GetOssObjectContent(IMerchant merchant, string type, string fileName)
        {
            // Reads the file directly under the provider's Directory.
            return await GetOssObjectContent(merchant, type, null, fileName);
        }

        public async Task<bool> DeleteOssObject(IMerchant merchant, string type, string path, string fileName)
        {
            var provider = GetService<IOssProviderManageService>().GetBucketProvider(merchant, type.ToString());
            if (provider == null)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotExsit, new string[] { type.ToString() }).Throw();
            }
            if (string.IsNullOrEmpty(provider.BucketKey))
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNoBucketKey, new string[] { type.ToString() }).Throw();
            }
            var directory = string.IsNullOrEmpty(path) ? "" : "/" + path.Trim('/');
            var innerService = GetInnerService(provider.ProviderCode.ToString());
            if (innerService != null)
            {
                // Directory "m", path "a" and fileName "x.png" give key "m/a/x.png"; with no path
                // it is "m/x.png", and an empty Directory with no path gives "/x.png".
                return await innerService.DeleteOssObject(provider.BucketKey, provider.Directory.Trim('/') + directory + "/" + fileName);
            }
            new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, new string[] { provider.ProviderCode.ToString() }).Throw();
            return false;
        }

        public async Task<bool> DeleteOssObject(IMerchant merchant, string type, string fileName)
        {
            // Deletes the file directly under the provider's Directory.
            return await DeleteOssObject(merchant, type, null, fileName);
        }

        public override object GetMonitorInfo()
        {
            throw new NotImplementedException();
        }
    }
}
