using System.Configuration;

namespace Torlador.Ladder.Wechat.Core
{
    /// <summary>
    /// The outside hosts the plug-in calls at fixed addresses: the Wechat API (api.weixin.qq.com), Wechat Pay
    /// (api.mch.weixin.qq.com) and the login broker (loginapi.yungouos.com). The appSettings entries Wechat:ApiHost,
    /// Wechat:PayHost and Wechat:LoginHost (scheme and host, e.g. http://127.0.0.1:5090) take the place of the host of
    /// such a URL; without the entry the URL is called as written.
    /// </summary>
    public static class WechatHosts
    {
        static readonly string[,] Hosts =
        {
            { "https://api.weixin.qq.com/", "Wechat:ApiHost" },
            { "https://api.mch.weixin.qq.com/", "Wechat:PayHost" },
            { "https://loginapi.yungouos.com/", "Wechat:LoginHost" }
        };

        public static string Url(string url)
        {
            for (int i = 0; i < Hosts.GetLength(0); i++)
            {
                string host = ConfigurationManager.AppSettings[Hosts[i, 1]];
                if (!string.IsNullOrEmpty(host) && url.StartsWith(Hosts[i, 0]))
                {
                    return host.TrimEnd('/') + "/" + url.Substring(Hosts[i, 0].Length);
                }
            }
            return url;
        }
    }
}
