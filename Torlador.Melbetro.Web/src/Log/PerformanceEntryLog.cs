/*
 * Describes one resource-level performance entry as a log row: its name, start time, duration,
 * entry and initiator types, and its per-resource network timestamps, each mapped by attributes to
 * a column of the entry table. Unlike PageTimingLog, it derives no durations; every value is
 * stored as set. The level is fixed to PerformanceEntry, and GetIndex numbers instances with an
 * atomic increment of a counter of its own. UILogDbService creates the table when the
 * PerformanceEntry flag is requested.
 */
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ModelProvider;
using Torlador.Melbetro.Web.Core;
using System;
using System.ComponentModel;
namespace Torlador.Melbetro.Web.Log
{
    /// <summary>
    /// 页面性能日志
    /// </summary>
    [Serializable]
    [Table("页面加载日志", "log_p_entry", "id")]
    public class PerformanceEntryLog : UILogBase
    {
      

        /// <summary>
        /// Kept separate from the counters of the other log types; it starts again from zero when the
        /// process restarts.
        /// </summary>
        static Int64 index = 0;
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("log_level", Name = "日志等级", Ordinal = UILogConsts.LogBaseMaxOrdinal + 1, Length = 20)]
        [DisplayName("日志等级")]
        public override UILogLevelTypes LogLevel
        {
            // Every row of this type reports PerformanceEntry; values assigned through the setter
            // are discarded.
            get { return UILogLevelTypes.PerformanceEntry; }
            set { }
        }

        /// <summary>
        /// Satisfies the new() constraint used by UILogDbService.InitialTable&lt;T&gt;.
        /// </summary>
        public PerformanceEntryLog()
        {
        }


        public override string GetIndex()
        {
            // Interlocked.Increment adds one atomically and returns the new value, so concurrent
            // callers each get a different number; the first call returns "1".
            return System.Threading.Interlocked.Increment(ref index).ToString();
        }
         
        /// <summary>
        /// Holds up to 500 characters, wider than any other column in this type.
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("name", Name = "Name", Ordinal = UILogConsts.LogBaseMaxOrdinal + 3 + 88, Length = 500)]
        [DisplayName("Name")]
        public string Name { get; set; } 

        /// <summary>
        /// StartTime and Duration use a column length of 20, like the two enum columns below, while
        /// the network timestamps from RedirectStart onward use 40.
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("start_time", Name = "StartTime", Ordinal = UILogConsts.LogBaseMaxOrdinal + 4 + 88, Length = 20)]
        [DisplayName("start_time")]
        public Int64 StartTime { get; set; }


        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("duration", Name = "Duration", Ordinal = UILogConsts.LogBaseMaxOrdinal + 5 + 88, Length = 20)]
        [DisplayName("Duration")]
        public Int64 Duration { get; set; }
        /// <summary>
        /// 当前实际被分派到(dispatched)用来获取资源的API类型
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("entry_type", Name = "EntryType", Ordinal = UILogConsts.LogBaseMaxOrdinal + 6 + 88, Length = 20)]
        [DisplayName("EntryType")]
        public EntryType EntryType { get; set; }
        /// <summary>
        /// 发起资源请求的HTML Element元素类型 若未设置，默认为"other"
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("initiator_type", Name = "InitiatorType", Ordinal = UILogConsts.LogBaseMaxOrdinal + 7 + 88, Length = 20)]
        [DisplayName("InitiatorType")]
        public InitiatorType InitiatorType { get; set; }
        /// <summary>
        /// Ordinals jump here from position 7 to 35 (each still plus 88), so these network columns
        /// come after the entry's descriptive columns.
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("re_start", Name = "RedirectStart", Ordinal = UILogConsts.LogBaseMaxOrdinal + 35 + 88, Length = 40)]
        [DisplayName("RedirectStart")]
        public Int64 RedirectStart { get; set; }

        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("re_end", Name = "RedirectEnd", Ordinal = UILogConsts.LogBaseMaxOrdinal + 36 + 88, Length = 40)]
        [DisplayName("RedirectEnd")]
        public Int64 RedirectEnd { get; set; }

        /// <summary>
        /// These timestamps reuse the page timing names but map to unprefixed column names such as
        /// fetch_start, where PageTimingLog uses a t_ prefix.
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("fetch_start", Name = "FetchStart", Ordinal = UILogConsts.LogBaseMaxOrdinal + 37 + 88, Length = 40)]
        [DisplayName("FetchStart")]
        public Int64 FetchStart { get; set; }


        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("dns_start", Name = "DomainLookupStart", Ordinal = UILogConsts.LogBaseMaxOrdinal + 38 + 88, Length = 40)]
        [DisplayName("DomainLookupStart")]
        public Int64 DomainLookupStart { get; set; }

        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("dns_end", Name = "DomainLookupEnd", Ordinal = UILogConsts.LogBaseMaxOrdinal + 39 + 88, Length = 40)]
        [DisplayName("DomainLookupEnd")]
        public Int64 DomainLookupEnd { get; set; }

        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("tcp_start", Name = "ConnectStart", Ordinal = UILogConsts.LogBaseMaxOrdinal + 40 + 88, Length = 40)]
        [DisplayName("ConnectStart")]
        public Int64 ConnectStart { get; set; }

        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("tcp_end", Name = "ConnectEnd", Ordinal = UILogConsts.LogBaseMaxOrdinal + 41 + 88, Length = 40)]
        [DisplayName("ConnectEnd")]
        public Int64 ConnectEnd { get; set; }
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("https_start", Name = "SecureConnectionStart", Ordinal = UILogConsts.LogBaseMaxOrdinal + 42 + 88, Length = 40)]
        [DisplayName("SecureConnectionStart")]
        public Int64 SecureConnectionStart { get; set; }
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("req_start", Name = "RequestStart", Ordinal = UILogConsts.LogBaseMaxOrdinal + 43 + 88, Length = 40)]
        [DisplayName("RequestStart")]
        public Int64 RequestStart { get; set; }


        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("res_start", Name = "ResponseStart", Ordinal = UILogConsts.LogBaseMaxOrdinal + 44 + 88, Length = 40)]
        [DisplayName("ResponseStart")]
        public Int64 ResponseStart { get; set; }

        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("res_end", Name = "ResponseEnd", Ordinal = UILogConsts.LogBaseMaxOrdinal + 45 + 88, Length = 40)]
        [DisplayName("ResponseEnd")]
        public Int64 ResponseEnd { get; set; }
        /// <summary>
        /// Stored like the other timestamps; nothing in this type combines it with another field.
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("work_start", Name = "WorkStart", Ordinal = UILogConsts.LogBaseMaxOrdinal + 46 + 88, Length = 40)]
        [DisplayName("WorkStart")]
        public Int64 WorkStart { get; set; }
    }
}
