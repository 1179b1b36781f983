/*
 * Holds one page-load performance record as a set of timestamps, mapped to the log_p_timing table
 * with read-only CURD access. The raw timestamp properties are plain setters filled from outside.
 * The duration properties below are getter-only and are recomputed on every read as differences of
 * those timestamps, so reassigning any input changes them at once. LogType is pinned to PageTiming
 * whatever is assigned. A per-class static counter supplies sequential string indexes through
 * GetIndex until ResetIndex returns it to zero.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.ClientLogger.Core;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.WebApi.Attributes;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.ClientLogger.Models;

/// <summary>
/// 页面加载性能数据
/// </summary>
[Serializable]
[Table("页面性能日志", "log_p_timing", "id", "key", DeleteType.物理删除)]
[CURD(ModelCURDFlag.Read)]
public class PageTimingLog : ClientLogBase
{
    /// <summary>
    /// Shared by every PageTimingLog instance. It is independent of the PageEventLog and
    /// PageViewLog counters because each class declares its own static field.
    /// </summary>
    private static long index;

    /// <summary>
    /// 日志类型
    /// </summary>
    [PropertyView(ViewFlag.Default, "default")]
    [StringType("log_level", "日志等级", 31, 20)]
    [Text("日志等级")]
    public override ClientLogType LogType
    {
        // The getter always returns PageTiming, and the empty setter discards assignments, so
        // deserialized or caller-set values cannot change the type.
        get => ClientLogType.PageTiming;
        set
        {
        }
    }


    /// <summary>
    /// 原始数据
    /// </summary>
    [PropertyView(ViewFlag.Default, "default")]
    [StringType("origin_data", "原始数据", 77, 2500)]
    [Text("原始数据")]
    public string? OriginData { get; set; }

    /// <summary>
    /// 页面导航类型
    /// </summary>
    [PropertyView(ViewFlag.Default, "default")]
    [StringType("nav_type", "页面导航类型", 120, 40)]
    [Text("页面导航类型")]
    public NavigationTypes NavType { get; set; }

    /// <summary>
    /// 连接跳转次数
    /// </summary>
    [PropertyView(ViewFlag.Default, "default")]
    [StringType("nav_re_count", "定向次数", 121, 40)]
    [Text("定向次数")]
    public int NavRedirectCount { get; set; }

    /// <summary>
    /// 导航开始时间
    /// </summary>
    [PropertyView(ViewFlag.Default, "default")]
    [StringType("t_nav_start", "navigationStart", 122, 40)]
    [Text("NavigationStart")]
    public long NavigationStart { get; set; }

    /// <summary>
    /// 前一个页面销毁开始时间 次数是否一定大于导航开始 + redirect时间
    /// </summary>
    [PropertyView(ViewFlag.Default, "default")]
    [StringType("t_unload_e_start", "UnloadEventStart", 123, 40)]
    [Text("UnloadEventStart")]
    public long UnloadEventStart { get; set; }

    /// <summary>
    /// 前一个页面销毁结束时间
    /// </summary>
    [PropertyView(ViewFlag.Default, "default")]
    [StringType("t_unload_e_end", "UnloadEventEnd", 124, 40)]
    [Text("UnloadEventEnd")]
    public long UnloadEventEnd { get; set; }

    /// <summary>
    /// 重定向耗时 如果有多个则统计最早和最近的时间
    /// </summary>
    [PropertyView(ViewFlag.Default, "default")]
    [StringType("t_re_start", "RedirectStart", 125, 40)]
    [Text("RedirectStart")]
    public long RedirectStart { get; set; }

    /// <summary>
    /// 重定向耗时 如果有多个则统计最早和最近的时间
    /// </summary>
    [PropertyView(ViewFlag.Default, "default")]
    [StringType("t_re_end", "RedirectEnd", 126, 40)]
    [Text("RedirectEnd")]
    public long RedirectEnd { get; set; }

    /// <summary>
    /// 开始获取数据的时间 无连接数据的时候表示 响应结束时间
    /// </summary>
    [PropertyView(ViewFlag.Default, "default")]
    [StringType("t_fetch_start", "FetchStart", 127, 40)]
    [Text("FetchStart")]
    public long FetchStart { get; set; }

    /// <summary>
    /// The network-phase timestamps from here on have no summaries. Their start and end pairs feed
    /// DnsDuration, TcpDuration and RequestDuration below.
    /// </summary>
    [PropertyView(ViewFlag.Default, "default")]
    [StringType("t_dns_start", "DomainLookupStart", 128, 40)]
    [Text("DomainLookupStart")]
    public long DomainLookupStart { get; set; }

    [PropertyView(ViewFlag.Default, "default")]
    [StringType("t_dns_end", "DomainLookupEnd", 129, 40)]
    [Text("DomainLookupEnd")]
    public long DomainLookupEnd { get; set; }

    [PropertyView(ViewFlag.Default, "default")]
    [StringType("t_tcp_start", "ConnectStart", 130, 40)]
    [Text("ConnectStart")]
    public long ConnectStart { get; set; }

    [PropertyView(ViewFlag.Default, "default")]
    [StringType("t_tcp_end", "ConnectEnd", 131, 40)]
    [Text("ConnectEnd")]
    public long ConnectEnd { get; set; }

    [PropertyView(ViewFlag.Default, "default")]
    [StringType("t_https_start", "SecureConnectionStart", 132, 40)]
    [Text("SecureConnectionStart")]
    public long SecureConnectionStart { get; set; }

    [PropertyView(ViewFlag.Default, "default")]
    [StringType("t_req_start", "RequestStart", 133, 40)]
    [Text("RequestStart")]
    public long RequestStart { get; set; }

    [PropertyView(ViewFlag.Default, "default")]
    [StringType("t_res_start", "ResponseStart", 134, 40)]
    [Text("ResponseStart")]
    public long ResponseStart { get; set; }

    [PropertyView(ViewFlag.Default, "default")]
    [StringType("t_res_end", "ResponseEnd", 135, 40)]
    [Text("ResponseEnd")]
    public long ResponseEnd { get; set; }

    [PropertyView(ViewFlag.Default, "default")]
    [StringType("t_dom_loading", "DomLoading", 136, 40)]
    [Text("DomLoading")]
    public long DomLoading { get; set; }

    /// <summary>
    /// DomInteractive is the starting point that DomDuration subtracts from DomComplete.
    /// </summary>
    [PropertyView(ViewFlag.Default, "default")]
    [StringType("t_dom_interactive", "DomInteractive", 137, 40)]
    [Text("DomInteractive")]
    public long DomInteractive { get; set; }

    /// <summary>
    /// The start of this event is the fallback end point that OnLoadDuration uses when LoadEventEnd
    /// is 0. Its end, below, is read by OnReadyDuration.
    /// </summary>
    [PropertyView(ViewFlag.Default, "default")]
    [StringType("t_dom_c_e_start", "domContentLoadedEventStart", 138, 40)]
    [Text("DomContentLoadedEventStart")]
    public long DomContentLoadedEventStart { get; set; }

    [PropertyView(ViewFlag.Default, "default")]
    [StringType("t_dom_c_e_end", "DomContentLoadedEventEnd", 139, 40)]
    [Text("DomContentLoadedEventEnd")]
    public long DomContentLoadedEventEnd { get; set; }

    [PropertyView(ViewFlag.Default, "default")]
    [StringType("t_dom_complete", "DomComplete", 140, 40)]
    [Text("DomComplete")]
    public long DomComplete { get; set; }

    [PropertyView(ViewFlag.Default, "default")]
    [StringType("t_load_e_start", "LoadEventStart", 141, 40)]
    [Text("LoadEventStart")]
    public long LoadEventStart { get; set; }

    /// <summary>
    /// A value of 0 here switches OnLoadDuration to its fallback branch.
    /// </summary>
    [PropertyView(ViewFlag.Default, "default")]
    [StringType("t_load_e_end", "LoadEventEnd", 142, 40)]
    [Text("LoadEventEnd")]
    public long LoadEventEnd { get; set; }

    /// <summary>
    /// DNS域名解析时间
    /// </summary>
    [PropertyView(ViewFlag.列表视图, "default")]
    [StringType("dns_duration", "DNS查询耗时", 143, 40)]
    [Text("DNS查询耗时")]
    public long DnsDuration
    {
        // A plain difference with no zero check: DomainLookupStart 30 and DomainLookupEnd 45 give
        // 15.
        get => DomainLookupEnd - DomainLookupStart;
    }

    /// <summary>
    /// TCP链接耗时
    /// </summary>
    [PropertyView(ViewFlag.列表视图, "default")]
    [StringType("tcp_duration", "TCP链接耗时", 144, 40)]
    [Text("TCP链接耗时")]
    public long TcpDuration
    {
        // The result is simply ConnectEnd minus ConnectStart. For example, 50 and 120 give 70.
        get => ConnectEnd - ConnectStart;
    }

    /// <summary>
    /// request请求耗时
    /// </summary>
    [PropertyView(ViewFlag.列表视图, "default")]
    [StringType("request_duration", "request请求耗时", 145, 40)]
    [Text("request请求耗时")]
    public long RequestDuration
    {
        // RequestStart 200 and ResponseEnd 450 gives 250.
        get => ResponseEnd - RequestStart;
    }

    /// <summary>
    /// 解析dom树耗时
    /// </summary>
    [PropertyView(ViewFlag.列表视图, "default")]
    [StringType("dom_duration", "解析dom树耗时", 146, 40)]
    [Text("解析dom树耗时")]
    public long DomDuration
    {
        // The span runs from DomInteractive, not DomLoading. DomInteractive 900 and DomComplete
        // 1400 give 500.
        get => DomComplete - DomInteractive;
    }

    /// <summary>
    /// 白屏时间
    /// </summary>
    [PropertyView(ViewFlag.列表视图, "default")]
    [StringType("white_duration", "白屏时间", 147, 40)]
    [Text("白屏时间")]
    public long WhiteDuration
    {
        // Measured from NavigationStart to the first response byte.
        get => ResponseStart - NavigationStart;
    }

    /// <summary>
    /// 可交互耗时
    /// </summary>
    [PropertyView(ViewFlag.列表视图, "default")]
    [StringType("on_ready_duration", "可交互耗时", 148, 40)]
    [Text("可交互耗时")]
    public long OnReadyDuration
    {
        // The interval ends when DOMContentLoaded handling finishes. NavigationStart 1000 and
        // DomContentLoadedEventEnd 1900 give 900.
        get => DomContentLoadedEventEnd - NavigationStart;
    }

    /// <summary>
    /// 页面加载完毕结束时间
    /// </summary>
    [PropertyView(ViewFlag.列表视图, "default")]
    [StringType("load_duration", "页面耗时", 149, 40)]
    [Text("页面耗时")]
    public long OnLoadDuration
    {
        // Picks its end point depending on whether LoadEventEnd was recorded, so it still yields a
        // figure when only the DOMContentLoaded times are set.
        get
        {
            // When LoadEventEnd is 0, the start of DOMContentLoaded is used instead.
            // NavigationStart 1000, DomContentLoadedEventStart 1800 and LoadEventEnd 0 give 800,
            // while LoadEventEnd 2500 would give 1500.
            if (LoadEventEnd == 0) return DomContentLoadedEventStart - NavigationStart;
            return LoadEventEnd - NavigationStart;
        }
    }


    /// <summary>
    /// Leaves every timestamp at 0, so each duration reads 0 until values are assigned.
    /// OnLoadDuration takes its fallback branch in that state.
    /// </summary>
    public PageTimingLog()
    {
    }

    /// <summary>
    /// Clears only this class's counter, so the next GetIndex call returns "1".
    /// </summary>
    public static void ResetIndex()
    {
        index = 0;
    }

    /// <summary>
    /// Advances the shared counter on every call, even when the returned string is not used. The
    /// values run "1", "2", "3" from the last reset.
    /// </summary>
    public override string GetIndex()
    {
        index++;
        return index.ToString();
    }
}
