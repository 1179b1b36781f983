/*
 * Describes one page-load performance record as a UI log entry. It inherits the request and client
 * fields of UILogBase and adds a name, a start time, a duration, entry and initiator types, and a
 * series of timing points, each an attribute-mapped auto-property. The timing values are stored as
 * given, with no checks that relate them to each other; for example, Duration is never computed
 * from StartTime. The log level is fixed, so every instance reports PerformanceEntry whatever is
 * assigned. GetIndex hands out increasing sequence strings from a counter shared by all instances
 * of this class.
 */
using System;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Db.MySql;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ModelProvider;
using System.ComponentModel;

namespace Torlador.Melbetro.UI.Models
{
    /// <summary>
    /// 页面加载性能
    /// </summary>
    [Serializable]
    [Table("页面加载日志", "log_p_entry", "id")]

    public class PerformanceEntryLog : UILogBase
    {
        /// <summary>
        /// Shared by every PerformanceEntryLog in the process and separate from the counter in
        /// WebApiLog. It starts at 0 and is changed only through Interlocked in GetIndex, so the
        /// sequence starts again from 1 in each new process.
        /// </summary>
        static long index = 0;

        /// <summary>
        /// Has no body of its own, but the UILogBase constructor still runs first, so a new
        /// instance already has LogType set to UI and Creator filled in before any caller code sees
        /// it.
        /// </summary>
        public PerformanceEntryLog()
        {

        }
        /// <summary>
        /// 日志等级
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("log_level", "日志等级", 31, 20)]
        [DisplayName("日志等级")]
        public override UILogLevelTypes LogLevel
        {
            // Reads no stored state because the level is a constant for this type, unlike
            // WebApiLog, which keeps a settable field.
            get
            {
                return UILogLevelTypes.PerformanceEntry;
            }
            // Assigned values are discarded, so writing any level here, for example
            // UILogLevelTypes.API, still leaves the getter returning PerformanceEntry.
            set
            {
                
            }
        }
        public override string GetIndex()
        {
            // Interlocked.Increment makes the read, add and store one atomic step, so concurrent
            // callers each get a distinct value. The first call returns "1", the next "2", and so
            // on, rendered as plain decimal text with no padding.
            return System.Threading.Interlocked.Increment(ref index).ToString();
        }




        /// <summary>
        /// Name
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("name", "Name", 121, 500)]
        [DisplayName("Name")]
        public string Name { set; get; }

        /// <summary>
        /// StartTime
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("start_time", "StartTime", 122, 20)]
        [DisplayName("start_time")]
        public long StartTime { set; get; }

        /// <summary>
        /// Duration
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("duration", "Duration", 123, 20)]
        [DisplayName("Duration")]
        public long Duration { set; get; }

        /// <summary>
        /// EntryType
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("entry_type", "EntryType", 124, 20)]
        [DisplayName("EntryType")]
        public EntryType EntryType { set; get; }

        /// <summary>
        /// InitiatorType
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("initiator_type", "InitiatorType", 125, 20)]
        [DisplayName("InitiatorType")]
        public InitiatorType InitiatorType { set; get; }

        /// <summary>
        /// RedirectStart
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("re_start", "RedirectStart", 153, 40)]
        [DisplayName("RedirectStart")]
        public long RedirectStart { set; get; }

        /// <summary>
        /// RedirectEnd
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("re_end", "RedirectEnd", 154, 40)]
        [DisplayName("RedirectEnd")]
        public long RedirectEnd { set; get; }

        /// <summary>
        /// FetchStart
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("fetch_start", "FetchStart", 155, 40)]
        [DisplayName("FetchStart")]
        public long FetchStart { set; get; }

        /// <summary>
        /// DomainLookupStart
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("dns_start", "DomainLookupStart", 156, 40)]
        [DisplayName("DomainLookupStart")]
        public long DomainLookupStart { set; get; }

        /// <summary>
        /// DomainLookupEnd
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("dns_end", "DomainLookupEnd", 157, 40)]
        [DisplayName("DomainLookupEnd")]
        public long DomainLookupEnd { set; get; }

        /// <summary>
        /// ConnectStart
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("tcp_start", "ConnectStart", 158, 40)]
        [DisplayName("ConnectStart")]
        public long ConnectStart { set; get; }

        /// <summary>
        /// ConnectEnd
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("tcp_end", "ConnectEnd", 159, 40)]
        [DisplayName("ConnectEnd")]
        public long ConnectEnd { set; get; }

        /// <summary>
        /// SecureConnectionStart
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("https_start", "SecureConnectionStart", 160, 40)]
        [DisplayName("SecureConnectionStart")]
        public long SecureConnectionStart { set; get; }

        /// <summary>
        /// RequestStart
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("req_start", "RequestStart", 161, 40)]
        [DisplayName("RequestStart")]
        public long RequestStart { set; get; }

        /// <summary>
        /// ResponseStart
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("res_start", "ResponseStart", 162, 40)]
        [DisplayName("ResponseStart")]
        public long ResponseStart { set; get; }

        /// <summary>
        /// ResponseEnd
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("res_end", "ResponseEnd", 163, 40)]
        [DisplayName("ResponseEnd")]
        public long ResponseEnd { set; get; }

        /// <summary>
        /// WorkStart
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("work_start", "WorkStart", 164, 40)]
        [DisplayName("WorkStart")]
        public long WorkStart { set; get; }
    }
}
