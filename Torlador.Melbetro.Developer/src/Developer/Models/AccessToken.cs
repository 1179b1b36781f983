/*
 * Maps the dev_access_token table, keyed by id, to one access token record: the token value, a URL
 * pattern, a per-minute rate limit, a daily quota, maximum and used counts, an expiry, the client
 * id, IP and host it was granted to, and the token and IP it came from. The CURD attribute ties
 * the model to DevopsController with form-page and read access, and the two ModelPage attributes
 * register a list page and a form page on that same controller.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.WebApi.Attributes;
using Torlador.Melbetro.Developer.Controllers;
using System;

namespace Torlador.Melbetro.Developer.Models
{
    [Table("临时授权访问AccessToken", "dev_access_token","id")]
    [CURD(ModelCURDFlag.FormPage|ModelCURDFlag.Read, typeof(DevopsController))]
    [Serializable]
    [ModelPage("授权访问令牌", "Torlador.zen.page.ListPage", typeof(DevopsController))]
    [ModelPage("授权访问令牌", "Torlador.zen.page.FormPage", typeof(DevopsController))]
    class AccessToken:BizObjectBase
    {
        /// <summary>
        /// The 40-character width matches FromAccessToken, so one record's token value fits in
        /// another record's source-token column.
        /// </summary>
        [StringType("token_v", "访问令牌", length: 40)]
        [Text("访问令牌", LangCode.zh_CN)]        
        public string TokenValue { get; set; } = "";

        [StringType("url_p", "地址匹配", length: 100)]
        [Text("地址匹配", LangCode.zh_CN)]        
        public string UrlPattner { get; set; } = "";

        /// <summary>
        /// The int counters that follow default to 0 on a new object until they are set.
        /// </summary>
        [IntegerType("rate_l", "频率限制(每分钟)", length: 10)]
        [Text("频率限制(每分钟)", LangCode.zh_CN)]        
        public int RateLimiting { get; set; }

        [IntegerType("day_q", "每日配额", length: 13)]
        [Text("每日配额", LangCode.zh_CN)]        
        public int DayQuota { get; set; }

        [IntegerType("m_count", "最大访问次数", length: 10)]
        [Text("最大访问次数", LangCode.zh_CN)]        
        public int MaxCount { get; set; }

        [IntegerType("u_count", "已使用次数", length: 10)]
        [Text("已使用次数", LangCode.zh_CN)]        
        public int UsedCount { get; set; }

        /// <summary>
        /// Unlike the int counters, ExpireAt is a long and is declared with a length of 13.
        /// </summary>
        [IntegerType("ex_at", "过期时间", length: 13)]
        [Text("过期时间", LangCode.zh_CN)]        
        public long ExpireAt { get; set; }

        [StringType("client_id", "授权访问的客户端Id", length: 50)]
        [Text("授权访问的客户端Id", LangCode.zh_CN)]        
        public string ClientId { get; set; } = "";

        [StringType("client_ip", "授权访问的IP", length: 100)]
        [Text("授权访问的IP", LangCode.zh_CN)]        
        public string ClientIp { get; set; } = "";

        [StringType("host_id", "客户端主机标识", length: 150)]
        [Text("客户端主机标识", LangCode.zh_CN)]         
        public string HostId { get; set; } = "";

        /// <summary>
        /// Holds another record's TokenValue, which is why its width is also 40.
        /// </summary>
        [StringType("from_acc_token", "授权来源AccessToken", length: 40)]
        [Text("授权来源AccessToken", LangCode.zh_CN)]        
        public string FromAccessToken { get; set; } = "";

        [StringType("from_ip", "授权来源IP", length: 50)]
        [Text("授权来源IP", LangCode.zh_CN)]        
        public string FromIp { get; set; } = "";
    }
}
