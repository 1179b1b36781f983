/*
 * Routes storage calls to provider-specific IOssInnerService instances held in a concurrent
 * dictionary keyed by the provider code's enum name. Each public operation first looks up the
 * provider and raises BucketProviderNotSupport through ExceptionHook when none is registered.
 * Uploads, summaries, reads and deletes then check that the bucket exists, raising BucketNotExsit
 * if it does not, before delegating. Listing and bucket-info calls skip that check. Path arguments
 * are normalized to a "/dir" form and joined with the file name to form the object key, and the
 * overloads without a path delegate with an empty path.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Factory;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.SAAS.Oss;
using System;
using System.Collections.Concurrent;

namespace Torlador.Melbetro.SAAS.OssServices
{
    /// <summary>
    /// 存储桶服务工厂方法
    /// </summary>
    public class OssServicesFactory : BaseService, IOssServicesFactory
    {

        /// <summary>
        /// 生命周期
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        /// <summary>
        /// 存储桶服务的执行策略
        /// </summary>
        public Factory.ServiceExecutePolicy ExecutePolicy { get; set; }


        /// <summary>
        /// 存储桶服务 （Key 服务商代码）
        /// </summary>
        ConcurrentDictionary<string, IOssInnerService> _provider_services = new ConcurrentDictionary<string, IOssInnerService>();
        /// <summary>
        /// Services passed here are registered immediately through AddInnerServices; more can be
        /// added later through the same method.
        /// </summary>
        public OssServicesFactory(params IOssInnerService[] services) : base(false)
        {
            AddInnerServices(services);
        }

        /// <summary>
        /// 添加存储桶服务
        /// </summary>
        /// <param name="services"></param>
        public void AddInnerServices(params IOssInnerService[] services)
        {
            // A null array or a null element throws NullReferenceException. TryAdd keeps the first
            // service for a given provider code and silently ignores later ones with the same
            // code.
            foreach (var s in services)
            {
                _provider_services.TryAdd(s.ProviderCode.ToString(), s);
            }
        }

        /// <summary>
        /// 获取存储桶服务
        /// </summary> 
        /// <param name="key"></param>
        /// <param name="createNew">是否重新生成（动态生成不支持）</param>
        /// <returns></returns>
        public IOssInnerService GetInnerService(string key, bool createNew = false)
        {
            // The key must be the enum name, for example "Aliyun". An unknown key yields null
            // rather than an exception.
            _provider_services.TryGetValue(key, out var sms);
            return sms;

        }
        /// <summary>
        /// 获取存储桶服务
        /// </summary> 
        /// <param name="spCode"></param>
        /// <returns></returns>
        public IOssInnerService GetInnerService(OssServiceProviderCode spCode)
        {
            // Enum ToString produces the name, matching the keys written by AddInnerServices, so
            // OssServiceProviderCode.Aliyun finds the service filed under "Aliyun".
            _provider_services.TryGetValue(spCode.ToString(), out var sms);
            return sms;

        }


        /// <summary>
        /// Oss存储桶 
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public IOssInnerService[] GetAllInnerServices(params object[] args)
        {
            // Returns a snapshot array; services added afterwards do not appear in it.
            var services = _provider_services.Values.ToArray();
            return services;
        }


        /// <summary>
        /// 查询指定服务商的Oss存储桶信息
        /// </summary>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <returns></returns>
        public async Task<IOssBucket> GetOssBucketInfo(OssServiceProviderCode spCode,string bucketKey)
        {
            // Unlike the object operations, this path does not check that the bucket exists before
            // querying it.
            var _bucket_service = GetInnerService(spCode);
            if (_bucket_service == null)
            {
                // If Throw returns instead of throwing, the method returns null.
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, spCode.ToString()).Throw();
                return null;
            }

            var bucket_info = await _bucket_service.GetOssBucketInfo(bucketKey);
            return bucket_info;
        }


        /// <summary>
        /// 判断指定的存储桶是否存在(如果不存在，返回404 )
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <returns></returns>
        public async Task<bool> CheckBucketExists(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey)
        {
            var _bucket_service = GetInnerService(spCode);
            if (_bucket_service == null)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, spCode.ToString()).Throw();
                return false;
            }

            var exists = await _bucket_service.CheckBucketExists(bucketKey);
            return exists;
        }

        /// <summary>
        /// 列出 Bucket 内的所有目录和文件(完全展开)
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="path">列出指定目录下的所有目录和文件,( 如果没有传，则返回根路径下的目录和文件 )</param>
        /// <param name="returnType"></param>
        /// <returns></returns>
        public async Task<ActionExecuteResult<string[]>> GetOssObjectList(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, string path, OssObjectReturnType returnType = OssObjectReturnType.FullBindDomainUrl)
        {
            // Normalizes the folder into a leading-slash prefix; for example, "a/b/" or "/a/b"
            // becomes "/a/b", while null or "" stays "". No bucket-existence check is made before
            // listing.
            var wk_path = string.IsNullOrEmpty(path) ? "" : "/" + path.Trim('/');

            var _bucket_service = GetInnerService(spCode);
            if (_bucket_service == null)
            {
                // Here Throw's return value is used as the message of a failed result whose data
                // is null.
                var msg = new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, spCode.ToString()).Throw();
                return new ActionExecuteResult<string[]>(null, false, msg);
            }

            var urls = await _bucket_service.GetOssObjectList(bucketKey, wk_path, returnType);
            return urls;

        }

        /// <summary>
        /// 列出 Bucket 内的所有目录和文件(完全展开)
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="returnType"></param>
        /// <returns></returns>
        public async Task<ActionExecuteResult<string[]>> GetOssObjectList(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, OssObjectReturnType returnType = OssObjectReturnType.FullBindDomainUrl)
        {
            // An empty path becomes an empty prefix, so the listing starts from the bucket root.
            var files = await GetOssObjectList(merchant, spCode, bucketKey, "", returnType);
            return files;
        }

        /// <summary>
        /// 上传文件， 如果配置中文件名存在，添加文件名参数回生成新的文件名，否则使用Key生成文件名
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="fileStream"></param>
        /// <param name="fileName"></param>
        /// <param name="path">存储到指定目录下(不包含文件名)</param>
        /// <returns>返回文件名路径+文件名</returns>
        public async Task<string> PutOssObject(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, Stream fileStream, string path, string fileName, bool widthMd5 = true)
        {
            // Normalizes the path as in GetOssObjectList. Path and file name are passed
            // separately, and the inner service builds the final key. This overload defaults
            // widthMd5 to true.
            var _path = string.IsNullOrEmpty(path) ? "" : "/" + path.Trim('/');

            var ossService = GetInnerService(spCode);
            if (ossService == null)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, spCode.ToString()).Throw();
                return null;
            }

            //判断Buuc是否存在
            var exists = await ossService.CheckBucketExists(bucketKey);
            // BucketNotExsit is reported with the provider code, not the bucket name. If Throw
            // returns, execution continues to the upload.
            if (!exists)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketNotExsit, spCode.ToString()).Throw();
            }

            //返回文件名路径+文件名
            return await ossService.PutOssObject(bucketKey, _path, fileStream, fileName, widthMd5); ;
        }

        /// <summary>
        /// 获取对象描述
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="ossKey"></param>
        /// <returns>返回文件名路径+文件名</returns>
        public async Task<IOssObjectSummary> GetOssObjectSummary(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, string ossKey)
        {
            // The ossKey is used exactly as given, with no path normalization, unlike the
            // path-based methods.
            var ossService = GetInnerService(spCode);
            if (ossService == null)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, spCode.ToString()).Throw();
                return null;
            }

            //判断Buuc是否存在
            var exists = await ossService.CheckBucketExists(bucketKey);
            if (!exists)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketNotExsit, spCode.ToString()).Throw();
            }

            //返回文件名路径+文件名
            return await ossService.GetOssObjectSummary(bucketKey, ossKey);
        }

        /// <summary>
        ///获取对象描述
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <returns>返回文件名路径+文件名</returns>
        public async Task<IOssObject> GetOssObject(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, string path, string fileName)
        {
            // Builds the object key; for example, path "a/b/" and file "x.html" give "/a/b" + "/"
            // + "x.html" = "/a/b/x.html", while an empty path gives just "x.html".
            var _path = string.IsNullOrEmpty(path) ? "" : "/" + path.Trim('/');

            var ossService = GetInnerService(spCode);
            if (ossService == null)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, spCode.ToString()).Throw();
                return null;
            }

            //判断Buuc是否存在
            var exists = await ossService.CheckBucketExists(bucketKey);
            // The bucket is checked before the object is read; if Throw returns, the read still
            // proceeds.
            if (!exists)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketNotExsit, spCode.ToString()).Throw();
            }

            //获取文件的内容并返回
            return await ossService.GetOssObject(bucketKey, string.IsNullOrEmpty(_path)?fileName: _path+"/"+fileName);
        }


        /// <summary>
        /// 获取文件内容
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <returns>返回文件名路径+文件名</returns>
        public async Task<string> GetOssObjectContent(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, string path, string fileName)
        {
            // Composes the key the same way as GetOssObject, then returns the object's text
            // through the inner service.
            var _path = string.IsNullOrEmpty(path) ? "" : "/" + path.Trim('/');

            var ossService = GetInnerService(spCode);
            if (ossService == null)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, spCode.ToString()).Throw();
                return null;
            }

            //判断Buuc是否存在
            var exists = await ossService.CheckBucketExists(bucketKey);
            if (!exists)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketNotExsit, spCode.ToString()).Throw();
            }

            //获取文件的内容并返回
            return await ossService.GetOssObjectContent(bucketKey, string.IsNullOrEmpty(_path) ? fileName : _path + "/" + fileName);

        }

        /// <summary>
        /// 获取文件内容
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="fileName"></param>
        /// <returns>返回文件名路径+文件名</returns>
        public async Task<string> GetOssObjectContent(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, string fileName)
        {
            // An empty path means the key is fileName alone.
            return await GetOssObjectContent(merchant, spCode, bucketKey, "", fileName);
        }

        /// <summary>
        /// 删除指定目录对象 
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <returns>返回文件名路径+文件名</returns>
        public async Task<bool> DeleteOssObject(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, string path, string fileName)
        {
            // Builds the key with the same path-plus-file composition before the delete is
            // delegated.
            var _path = string.IsNullOrEmpty(path) ? "" : "/" + path.Trim('/');

            var ossService = GetInnerService(spCode);
            if (ossService == null)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketProviderNotSupport, spCode.ToString()).Throw();
                return false;
            }

            //判断Buuc是否存在
            var exists = await ossService.CheckBucketExists(bucketKey);
            if (!exists)
            {
                new ExceptionHook<ResultCode>(ResultCode.BucketNotExsit, spCode.ToString()).Throw();
            }

            //删除文件并返回结果
            return await ossService.DeleteOssObject(bucketKey, string.IsNullOrEmpty(_path) ? fileName : _path + "/" + fileName);

        }

        /// <summary>
        /// 删除指定目录对象 
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="spCode"></param>
        /// <param name="bucketKey"></param>
        /// <param name="fileName"></param>
        /// <returns>返回文件名路径+文件名</returns>
        public async Task<bool> DeleteOssObject(IMerchant merchant, OssServiceProviderCode spCode, string bucketKey, string fileName)
        {
            // Deletes at the bucket root by passing an empty path, so the key is fileName alone.
            return await DeleteOssObject(merchant, spCode, bucketKey, "", fileName);

        }
    }
}
