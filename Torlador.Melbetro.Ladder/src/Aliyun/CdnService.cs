/*
 * Signs and sends CDN OpenAPI requests. An operation method such as RefreshObjectCaches fills a
 * dictionary of action parameters and hands it to RequestAction. RequestAction passes it to
 * GetSignature, which merges the common parameters, builds the sorted canonical query and adds an
 * HMAC-SHA1 signature. GetUrl then turns the result into a query string that the base class
 * fetches. The credential and format properties are read on every signing, while Timestamp and
 * SignatureNonce give a fresh value on each read.
 */
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Ladder.Core;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Linq;
using System.Security.Cryptography;
using System.Web;

namespace Torlador.Melbetro.Ladder.Aliyun
{
    /// <summary>
    /// 阿里云CDN服务端,OpenAPI文档: https://help.aliyun.com/document_detail/27148.html
    /// </summary>
    public class CdnService : BaseService, ICdnService
    {
        /// <summary>  
        /// 认证id  
        /// </summary>
        public string AccessKeyId { get; set; }

        /// <summary>  
        /// 认证秘钥  
        /// </summary>  
        public string AccessKeySecret { get; set; }

        /// <summary>  
        /// 接口访问地址  
        /// </summary>  
        public string ApiHost { get; private set; } = "http://cdn.aliyuncs.com";

        /// <summary>  
        /// 返回值类型(JSON/XML)  
        /// </summary>  
        public string Format { get; set; } = "JSON";

        /// <summary>  
        /// API版本号，为日期形式 	2014-11-11   
        /// </summary>  
        public string Version { get; set; } = "2018-05-10";

        /// <summary>  
        /// 签名方式 	HMAC-SHA1  
        /// </summary>  
        public string SignatureMethod { get; set; } = "HMAC-SHA1";

        /// <summary>  
        /// 签名算法版本 	1.0  
        /// </summary>  
        public string SignatureVersion { get; set; } = "1.0";

        public override ServiceLifeScope LifeScope => ServiceLifeScope.Session;

        /// <summary>
        /// Computed on every read from UTC with second precision and a literal Z, so each signing
        /// uses the current time rather than the time the service was built.
        /// </summary>
        public string Timestamp => DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");

        /// <summary>
        /// A new GUID on each read; GetSignature reads it once into the parameter dictionary, so
        /// the nonce that is signed is the one that is sent.
        /// </summary>
        public string SignatureNonce => Guid.NewGuid().ToString(); //每次请求唯一性标识，例如采用UUID（Universally Unique Identifier）
        #region 构造方法  

        /// <summary>  
        /// 构造方法  
        /// </summary>  
        public CdnService(string accessKeyId, string accessKeySecret, string format = "JSON", string version = "2018-05-10", string apiHost = null) : base(false)
        {
            AccessKeyId = accessKeyId;
            AccessKeySecret = accessKeySecret;
            Format = format;
            Version = version;
            if (!string.IsNullOrEmpty(apiHost))
            {
                ApiHost = apiHost;
            }
        }
        #endregion

        #region 私有方法
        /// <summary>  
        /// 获取阿里云认证签名  
        /// </summary>  
        /// <param name="data">请求数据</param>  
        /// <param name="method">请求方式</param>  
        /// <returns>包含签名的请求数据集合</returns>  
        private Dictionary<string, string> GetSignature(Dictionary<string, string> data, HttpMethod method)
        {
            // Common parameters go in first and caller data after. Dictionary.Add rejects
            // duplicates, so a data key equal to a common name such as Format throws
            // ArgumentException instead of overriding it. A null key or value also throws, either
            // from the dictionary or from UpperCaseUrlEncode.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("Format", Format.ToUpper());
            dic.Add("Version", Version);
            dic.Add("AccessKeyId", AccessKeyId);
            dic.Add("SignatureVersion", SignatureVersion);
            dic.Add("SignatureMethod", SignatureMethod);
            dic.Add("SignatureNonce", SignatureNonce);
            dic.Add("Timestamp", Timestamp);
            foreach (string key in data.Keys)
            {
                dic.Add(key, data[key]);
            }
            // Keys are sorted with the ordinal string comparer before being joined. Both keys and
            // values are percent-encoded, for example "Action=X&Format=JSON".
            string canonicalQuery = string.Join("&", dic.OrderBy(x => x.Key, StringComparer.Ordinal).Select(x => $"{PercentEncode(x.Key)}={PercentEncode(x.Value)}"));
            // The query is encoded a second time inside the string to sign, so
            // "Action=X&Format=JSON" becomes part of "GET&%2F&Action%3DX%26Format%3DJSON".
            string stringToSign = $"{method.ToString().ToUpper()}&{PercentEncode("/")}&{PercentEncode(canonicalQuery)}";
            var hmac = new HMACSHA1();
            hmac.Key = System.Text.Encoding.UTF8.GetBytes(AccessKeySecret + "&");
            var hmacsha1Str = Convert.ToBase64String(hmac.ComputeHash(System.Text.Encoding.UTF8.GetBytes(stringToSign)));
            // The signature is added only after hashing, so it is not part of the signed string
            // but is still sent with every other entry of dic.
            dic.Add("signature", hmacsha1Str);
            return dic;
        }

        /// <summary>  
        /// URL转码  
        /// </summary>  
        /// <param name="value">需要转码的值</param>  
        /// <returns>已转码的值</returns>  
        private string PercentEncode(string value)
        {
            // The replacements run on already upper-cased output, so UrlEncode's lowercase "%7e"
            // has become "%7E" and matches. For example, "a b*~" gives "a+b*%7e", then "a+b*%7E",
            // then "a%20b%2A~".
            return UpperCaseUrlEncode(value).Replace("+", "%20").Replace("*", "%2A").Replace("%7E", "~");
        }

        private static string UpperCaseUrlEncode(string s)
        {
            char[] temp = HttpUtility.UrlEncode(s).ToCharArray();
            // UrlEncode writes escape digits in lowercase, and each '%' is followed by two of
            // them. The bound Length - 2 keeps i + 2 inside the array, so "%2f" becomes "%2F"
            // while other letters keep their case.
            for (int i = 0; i < temp.Length - 2; i++)
            {
                if (temp[i] == '%')
                {
                    temp[i + 1] = char.ToUpper(temp[i + 1]);
                    temp[i + 2] = char.ToUpper(temp[i + 2]);
                }
            }
            return new string(temp);
        }

        /// <summary>  
        /// 把请求数据组装成Url  
        /// </summary>  
        /// <param name="data">请求数据</param>  
        /// <returns>组装后的url</returns>  
        public string GetUrl(Dictionary<string, string> data)
        {
            // Slashes are trimmed from both ends of ApiHost, so exactly one "/?" separates host
            // and query. Keys are not encoded, and values get plain UrlEncode with lowercase
            // escapes and '+' for space. Pairs follow the dictionary's enumeration order.
            return ApiHost.Trim('/') + "/?" + string.Join("&", data.Select(x => $"{x.Key}={HttpUtility.UrlEncode(x.Value)}"));
        }
        #endregion

        #region 方法  

        /// <summary>  
        /// 发送请求  
        /// </summary>  
        /// <param name="data">请求数据</param>  
        /// <returns>请求结果</returns>  
        public ApiResult RequestAction(Dictionary<string, string> data, HttpMethod method)
        {
            // Blocks on the HTTP task and wraps the raw reply text. The result is marked
            // successful whatever the reply says, so an API error shows only in ReturnData.
            return new ApiResult(HttpGetAsync(GetUrl(GetSignature(data, method)), 60).Result.Respone, true);
        }

        /// <summary>  
        /// 发送请求  
        /// </summary>  
        /// <param name="data">请求数据</param>  
        /// <returns>请求结果</returns>  
        public ApiResult RequestAction(Dictionary<string, string> data)
        {
            return new ApiResult(HttpGetAsync(GetUrl(GetSignature(data, HttpMethod.Get)), 60).Result.Respone, true);
        }

        /// <summary>
        /// 刷新文件或目录缓存
        /// </summary>
        /// <param name="objectPath">要刷新的URL列表，一次最多100个URL，URL之间用换行符分隔</param>
        /// <param name="ObjectType">刷新类型，取值：File（文件，默认值），Directory（目录）</param>
        /// <returns></returns>
        public ApiResult RefreshObjectCaches(string objectPath, string ObjectType = "File")
        {
            // objectPath may hold several URLs separated by newlines; PercentEncode turns each
            // newline into %0A before signing.
            var data = new Dictionary<string, string>();
            var RefreshObjectCaches = "RefreshObjectCaches";
            data.Add("action", RefreshObjectCaches);
            data.Add("objectPath", objectPath);
            data.Add("ObjectType", ObjectType);
            return RequestAction(data);
        }

        /// <summary>
        /// 预热文件或目录（文件URL加载到CDN节点上）
        /// </summary>
        /// <param name="objectPath">要预热的URL列表，一次最多1000个URL，URL之间用换行符分隔</param>
        /// <param name="area">取值： domestic（境内），overseas（海外）</param>
        /// <returns></returns>
        public ApiResult PushObjectCache(string objectPath, string area)
        {
            var data = new Dictionary<string, string>();
            var PushObjectCache = "PushObjectCache";
            data.Add("action", PushObjectCache);
            data.Add("objectPath", objectPath);
            data.Add("area", area);
            return RequestAction(data);
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            return null;
        }
    }
    #endregion
}
