/*
 * Extends the Aliyun service contract with signature settings, CDN cache refresh and push, and raw
 * action requests, each returning an ApiResult.
 */
using Torlador.Melbetro.Ladder.Core;
using System.Collections.Generic;

namespace Torlador.Ladder.Aliyun.Core
{
    public interface ICdnService : IAliyunService
    {
        string SignatureMethod { get; set; }
        string SignatureVersion { get; set; }

        /// <summary>
        /// ObjectType is File when the caller omits it.
        /// </summary>
        ApiResult RefreshObjectCaches(string objectPath, string ObjectType = "File");
        ApiResult PushObjectCache(string objectPath, string area);
        ApiResult RequestAction(Dictionary<string, string> data);
        ApiResult RequestAction(Dictionary<string, string> data, System.Net.Http.HttpMethod method);
    }
}
