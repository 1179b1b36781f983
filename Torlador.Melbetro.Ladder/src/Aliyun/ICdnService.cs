using System.Collections.Generic;
using System.Net.Http;
using Torlador.Melbetro.Ladder.Core;

namespace Torlador.Melbetro.Ladder.Aliyun
{
    /// <summary>
    /// Contract for calling the cloud CDN through signed requests; the signature settings here join
    /// the key, format and version inherited from the Aliyun base service.
    /// </summary>
    public interface ICdnService:IAliyunService
    {   
        /// <summary>
        /// 签名方法
        /// </summary>
        string SignatureMethod { get; set; }

        /// <summary>
        /// 签名版本
        /// </summary>
        string SignatureVersion { get; set; }

        /// <summary>
        /// 刷新缓存
        /// </summary>
        /// <param name="objectPath"></param>
        /// <param name="ObjectType"></param>
        /// <returns></returns>
        ApiResult RefreshObjectCaches(string objectPath, string ObjectType= "File");

        /// <summary>
        /// 刷新预热
        /// </summary>
        /// <param name="objectPath"></param>
        /// <returns></returns>
        ApiResult PushObjectCache(string objectPath, string area);

        /// <summary>
        /// 提交接口
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        ApiResult RequestAction(Dictionary<string, string> data);
        /// <summary>
        /// Overload that lets the caller pick the HTTP verb; the single-argument form leaves the
        /// verb to the implementation.
        /// </summary>
        ApiResult RequestAction(Dictionary<string, string> data, HttpMethod method);
    }
}
