/*
 * Client app calling the API: keys, app id and name, type, status, language, access level and
 * record number.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi.Core
{
    /// <summary>
    /// 接口请求客户端应用程序
    /// </summary>
    public interface IRequestClientApp
    {
        /// <summary>
        /// API KEY
        /// </summary>
        string Key { get; }

        string MerchKey { get; }
        string AppId { get; }
        string AppName { get; }
        ClientAppType AppType { get; }
        int AppStatus { get; }
        LangCode Lang { get; }
        ApiAccessLevel AccessLevel { get; }
		string RecordNumber { get; }

        /// <summary>
        /// LastUpdateTime is the only member with a setter.
        /// </summary>
        long LastUpdateTime { get; set; }
        int ExpireAt { get; }
        
    }
}
