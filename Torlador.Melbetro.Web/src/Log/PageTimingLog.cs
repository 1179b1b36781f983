/*
 * Describes one browser page-load timing record as a stored log row. Each timestamp property is
 * mapped by its attributes to a column of the page timing table. The read-only duration properties
 * subtract pairs of those timestamps each time they are read. The log level is fixed to PageTiming
 * whatever is assigned, and GetIndex hands out sequence numbers from a counter shared by every
 * instance in the process. UILogDbService creates this type's table when the PageTiming flag is
 * requested, and stores instances through CaptureLog or CommitCapture.
 */
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ModelProvider;
using Torlador.Melbetro.Server;
using Torlador.Melbetro.Web.Core;
using System;
using System.ComponentModel;
namespace Torlador.Melbetro.Web.Log
{
    /// <summary>
    /// 页面性能日志
    /// </summary>
    [Serializable]
    [Table("页面性能日志", "log_p_timing", "id")]
    public class PageTimingLog : UILogBase
    {
        /// <summary>
        /// Shared by all PageTimingLog instances and changed only by GetIndex; it starts again from
        /// zero when the process restarts.
        /// </summary>
        static Int64 index = 0;

        /// <summary>
        /// Column order comes from the Ordinal values, not from declaration order: LogLevel sits
        /// one past the base class's highest ordinal, and each timing column below is placed at
        /// that base plus its listed offset.
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("log_level", Name = "日志等级", Ordinal = UILogConsts.LogBaseMaxOrdinal + 1, Length = 20)]
        [DisplayName("日志等级")]
        public override UILogLevelTypes LogLevel
        {
            // Always reports PageTiming, so every row of this type carries that level no matter
            // what was assigned.
            get { return UILogLevelTypes.PageTiming; }
            // Assignments are accepted and discarded, so code that sets LogLevel through the base
            // type runs without changing this row's level.
            set { }
        }

        /// <summary>
        /// Stored as an enum in a string column of length 40. This and the following timing fields
        /// each add 88 to their position number, so they still follow one another in the order 2,
        /// 3, 4 and so on.
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("nav_type", Name = "页面导航类型", Ordinal = UILogConsts.LogBaseMaxOrdinal + 2+88, Length = 40)]
        [DisplayName("页面导航类型")]
        public NavigationTypes NavType { get; set; }

        /// <summary>
        /// 定向次数
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("nav_re_count", Name = "定向次数", Ordinal = UILogConsts.LogBaseMaxOrdinal + 3 + 88, Length = 40)]
        [DisplayName("定向次数")]
        public int NavRedirectCount { get; set; }

        /// <summary>
        /// 前端时间 ：navigationStart
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("t_nav_start", Name = "navigationStart", Ordinal = UILogConsts.LogBaseMaxOrdinal + 4 + 88, Length = 40)]
        [DisplayName("NavigationStart")]
        public Int64 NavigationStart { get; set; }

        /// <summary>
        /// 上个文档的unload事件抛出时间
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("t_unload_e_start", Name = "UnloadEventStart", Ordinal = UILogConsts.LogBaseMaxOrdinal + 5 + 88, Length = 40)]
        [DisplayName("UnloadEventStart")]
        public Int64 UnloadEventStart { get; set; }

        /// <summary>
        /// 上一文档unload事件结束的时间
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("t_unload_e_end", Name = "UnloadEventEnd", Ordinal = UILogConsts.LogBaseMaxOrdinal + 6 + 88, Length = 40)]
        [DisplayName("UnloadEventEnd")]
        public Int64 UnloadEventEnd { get; set; }

        /// <summary>
        /// 第一个HTTP重定向开始时
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("t_re_start", Name = "RedirectStart", Ordinal = UILogConsts.LogBaseMaxOrdinal + 7 + 88, Length = 40)]
        [DisplayName("RedirectStart")]
        public Int64 RedirectStart { get; set; }

        /// <summary>
        /// 最后一个重定向完成时
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("t_re_end", Name = "RedirectEnd", Ordinal = UILogConsts.LogBaseMaxOrdinal + 8 + 88, Length = 40)]
        [DisplayName("RedirectEnd")]
        public Int64 RedirectEnd { get; set; }

        /// <summary>
        /// 缓存检查开始前，浏览器准备好使用HTTP请求来获取（fetch）文档的时间点
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("t_fetch_start", Name = "FetchStart", Ordinal = UILogConsts.LogBaseMaxOrdinal + 9 + 88, Length = 40)]
        [DisplayName("FetchStart")]
        public Int64 FetchStart { get; set; }

        /// <summary>
        /// DNS查询开始时间
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("t_dns_start", Name = "DomainLookupStart", Ordinal = UILogConsts.LogBaseMaxOrdinal + 10 + 88, Length = 40)]
        [DisplayName("DomainLookupStart")]
        public Int64 DomainLookupStart { get; set; }

        /// <summary>
        /// DNS查询完成时间
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("t_dns_end", Name = "DomainLookupEnd", Ordinal = UILogConsts.LogBaseMaxOrdinal + 11 + 88, Length = 40)]
        [DisplayName("DomainLookupEnd")]
        public Int64 DomainLookupEnd { get; set; }

        /// <summary>
        /// TCP建立连接的时间
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("t_tcp_start", Name = "ConnectStart", Ordinal = UILogConsts.LogBaseMaxOrdinal + 12 + 88, Length = 40)]
        [DisplayName("ConnectStart")]
        public Int64 ConnectStart { get; set; }

        /// <summary>
        /// TCP建立连接完成握手的时间
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("t_tcp_end", Name = "ConnectEnd", Ordinal = UILogConsts.LogBaseMaxOrdinal + 13 + 88, Length = 40)]
        [DisplayName("ConnectEnd")]
        public Int64 ConnectEnd { get; set; }
        /// <summary>
        /// HTTPS安全连接开始的时间
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("t_https_start", Name = "SecureConnectionStart", Ordinal = UILogConsts.LogBaseMaxOrdinal + 14 + 88, Length = 40)]
        [DisplayName("SecureConnectionStart")]
        public Int64 SecureConnectionStart { get; set; }
        /// <summary>
        /// 浏览器发送HTTP请求读取真实文档开始的时间
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("t_req_start", Name = "RequestStart", Ordinal = UILogConsts.LogBaseMaxOrdinal + 15 + 88, Length = 40)]
        [DisplayName("RequestStart")]
        public Int64 RequestStart { get; set; }
    
        /// <summary>
        /// 浏览器从服务器收到（或从本地缓存读取）第一个字节时的时间
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("t_res_start", Name = "ResponseStart", Ordinal = UILogConsts.LogBaseMaxOrdinal + 16 + 88, Length = 40)]
        [DisplayName("ResponseStart")]
        public Int64 ResponseStart { get; set; }

        /// <summary>
        /// 浏览器从服务器收到（或从本地缓存读取）最后一个字节时的时间
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("t_res_end", Name = "ResponseEnd", Ordinal = UILogConsts.LogBaseMaxOrdinal + 17 + 88, Length = 40)]
        [DisplayName("ResponseEnd")]
        public Int64 ResponseEnd { get; set; }
        /// <summary>
        /// Parser开始工作的时间点
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("t_dom_loading", Name = "DomLoading", Ordinal = UILogConsts.LogBaseMaxOrdinal + 18 + 88, Length = 40)]
        [DisplayName("DomLoading")]
        public Int64 DomLoading { get; set; }
        /// <summary>
        /// Parser工作完成时,标识DOM构建完成时间
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("t_dom_interactive", Name = "DomInteractive", Ordinal = UILogConsts.LogBaseMaxOrdinal + 19 + 88, Length = 40)]
        [DisplayName("DomInteractive")]
        public Int64 DomInteractive { get; set; }
 
        /// <summary>
        /// 开始执行DOMContentLoaded监听，标识页面资源全部解析，因此DOM Ready只包含了基础资源的解析完成时间， JS css等文件未下载完成
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("t_dom_c_e_start", Name = "domContentLoadedEventStart", Ordinal = UILogConsts.LogBaseMaxOrdinal + 20 + 88, Length = 40)]
        [DisplayName("DomContentLoadedEventStart")]
        public Int64 DomContentLoadedEventStart { get; set; }
        /// <summary>
        /// 完成DOMContentLoaded监听全部执行完，此阶段用来执行页面加载时所有监听函数 
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("t_dom_c_e_end", Name = "DomContentLoadedEventEnd", Ordinal = UILogConsts.LogBaseMaxOrdinal + 21 + 88, Length = 40)]
        [DisplayName("DomContentLoadedEventEnd")]
        public Int64 DomContentLoadedEventEnd { get; set; }

        /// <summary>
        /// 开始准备执行页面加载完成监听，此时页面中所有资源（资源包含img、script、css、jsonp等异步资源）都以解析完成
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("t_dom_complete", Name = "DomComplete", Ordinal = UILogConsts.LogBaseMaxOrdinal + 22 + 88, Length = 40)]
        [DisplayName("DomComplete")]
        public Int64 DomComplete {
            // A plain stored value despite the expanded layout; DomDuration reads it as the end of
            // its interval.
            get;
            set;
        }

        /// <summary>
        ///  完成页面加载完成监听全部执行完, 此阶段可执行页面加载事件所以监听的事件
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("t_load_e_start", Name = "LoadEventStart", Ordinal = UILogConsts.LogBaseMaxOrdinal + 23 + 88, Length = 40)]
        [DisplayName("LoadEventStart")]
        public Int64 LoadEventStart { get; set; }

        /// <summary>
        /// LoadEventEnd onload事件回调执行完毕时间
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("t_load_e_end", Name = "LoadEventEnd", Ordinal = UILogConsts.LogBaseMaxOrdinal + 24 + 88, Length = 40)]
        [DisplayName("LoadEventEnd")]
        public Int64 LoadEventEnd { get; set; }
        
        /// <summary>
        /// DNS查询耗时
        /// </summary>
        [PropertyFlag(PropertyFlag.NotParameter)]
        [StringType("dns_duration", Name = "DNS查询耗时", Ordinal = UILogConsts.LogBaseMaxOrdinal + 25+88, Length = 40)]
        [DisplayName("DNS查询耗时")]
        public Int64 DnsDuration {
            // Computed on every read from two stored fields and has no setter, so it can't be
            // assigned from input.
            get
            {
               // There is no clamping: DomainLookupStart 100 and DomainLookupEnd 120 give 20, but
               // if only the end was filled (start 0) the raw end value is returned.
               return  DomainLookupEnd - DomainLookupStart;
            }
        }

        /// <summary>
        /// TCP链接耗时
        /// </summary>
        [PropertyFlag(PropertyFlag.NotParameter)]
        [StringType("tcp_duration", Name = "TCP链接耗时", Ordinal = UILogConsts.LogBaseMaxOrdinal + 26 + 88, Length = 40)]
        [DisplayName("TCP链接耗时")]
        public Int64 TcpDuration {
            get
            {
                // ConnectStart 130 and ConnectEnd 160 give 30; SecureConnectionStart plays no part
                // in this span.
                return ConnectEnd - ConnectStart;
            }
        }

        /// <summary>
        /// request请求耗时
        /// </summary>
        [PropertyFlag(PropertyFlag.NotParameter)]
        [StringType("request_duration", Name = "request请求耗时", Ordinal = UILogConsts.LogBaseMaxOrdinal + 27 + 88, Length = 40)]
        [DisplayName("request请求耗时")]
        public Int64 RequestDuration {
            get
            {
                // Runs from sending the request to the last response byte, so the wait for the
                // first byte is included: RequestStart 200 and ResponseEnd 450 give 250.
                return ResponseEnd - RequestStart;
            }
        }
       
        /// <summary>
        /// 解析DOM树结构耗时
        /// </summary>
        [PropertyFlag(PropertyFlag.NotParameter)]
        [StringType("dom_duration", Name = "解析dom树耗时", Ordinal = UILogConsts.LogBaseMaxOrdinal + 28 + 88, Length = 40)]
        [DisplayName("解析dom树耗时")]
        public Int64 DomDuration {
            get
            {
                // Measured from DomInteractive rather than DomLoading, so parsing before the DOM
                // became interactive is left out: 900 to 1500 gives 600.
                return DomComplete-DomInteractive;
            }
        }

        /// <summary>
        /// 白屏时间： 用户浏览器白屏耗时感知
        /// </summary>
        [PropertyFlag(PropertyFlag.NotParameter)]
        [StringType("white_duration", Name = "白屏时间", Ordinal = UILogConsts.LogBaseMaxOrdinal + 29 + 88, Length = 40)]
        [DisplayName("白屏时间")]
        public Int64 WhiteDuration {
            get
            {
                // Time to the first response byte, counted from navigation start: NavigationStart
                // 1000 and ResponseStart 1250 give 250.
                return ResponseStart - NavigationStart;
            }
        }

        /// <summary>
        /// 可交互时间 :用户可浏览器交互耗时感知
        /// </summary>
        [PropertyFlag(PropertyFlag.NotParameter)]
        [StringType("on_ready_duration", Name = "可交互耗时", Ordinal = UILogConsts.LogBaseMaxOrdinal + 30 + 88, Length = 40)]
        [DisplayName("可交互耗时")]
        public Int64 OnReadyDuration
        {
            get
            {
                // Ends when the DOMContentLoaded handlers finish: NavigationStart 1000 and
                // DomContentLoadedEventEnd 1900 give 900.
                return DomContentLoadedEventEnd-NavigationStart ;
            }
        }
        /// <summary>
        ///  页面完全加载时间  整个页面从加载到加载完成的时间差
        /// </summary>
        [PropertyFlag(PropertyFlag.NotParameter)]
        [StringType("load_duration", Name = "页面耗时", Ordinal = UILogConsts.LogBaseMaxOrdinal + 31 + 88, Length = 40)]
        [DisplayName("页面耗时")]
        public Int64 OnLoadDuration {
            get
            {
                // A LoadEventEnd of zero is treated as the load event not having finished, and the
                // result falls back to the DOMContentLoaded start.
                if(LoadEventEnd!=0)
                    return LoadEventEnd - NavigationStart;
                // In the fallback, NavigationStart 1000, LoadEventEnd 0 and
                // DomContentLoadedEventStart 1800 give 800; with LoadEventEnd 2400, the branch
                // above would give 1400 instead.
                return DomContentLoadedEventStart - NavigationStart;
            }
        }


        /// <summary>
        /// Parameterless constructor required by the new() constraint on
        /// UILogDbService.InitialTable&lt;T&gt;; every timing field starts at zero.
        /// </summary>
        public PageTimingLog()
        {

        }



        /// <summary>
        /// Overrides the base index source with this type's own counter.
        /// </summary>
        public override string GetIndex()
        {
            // Increments before formatting, so the first call in a process returns "1" and the
            // second returns "2".
            index++;
            return index.ToString();
        }


    }
}
