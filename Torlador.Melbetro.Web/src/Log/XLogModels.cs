/*
 * Defines three log models, each a UILogBase whose attributes map it to its own table and columns.
 * PageLog has a settable level, while ClientMemoryLog and PageEventLog always report one fixed
 * level. ClientMemoryLog also derives a warning flag and a usage percentage from its heap sizes;
 * these two are flagged DbRead only, without FormRead. Each class keeps its own static counter,
 * and GetIndex increments it and returns it as text.
 */
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.ModelProvider;
using System;
using System.ComponentModel;

namespace Torlador.Melbetro.Web.Log
{
    /// <summary>
    /// 页面日志
    /// </summary>
    [Serializable, Table("页面日志", "log_page", "id")]
    public class PageLog  : UILogBase
    {
        /// <summary>
        /// Static counter shared by every PageLog in the process; the ++ is not atomic, so
        /// concurrent threads can get the same index.
        /// </summary>
        static long index = 0;
        /// <summary>
        /// The getter returns the backing field, so whatever level is set on the object, whether
        /// stamped by the logging service or set from converted JSON, is the value read for this
        /// column.
        /// </summary>
        [PropertyFlag(PropertyFlag.DbRead | PropertyFlag.FormRead), StringType("log_level", "日志等级", 31, 20)]
        [DisplayName("日志等级")]
        public override UILogLevelTypes LogLevel { get { return _logLevel; } set { _logLevel = value; } }

        /// <summary>
        /// PageLog is the only model here with a settable level; it defaults to Info when none is
        /// set.
        /// </summary>
        UILogLevelTypes _logLevel = UILogLevelTypes.Info;

        public PageLog() { }
        public override string GetIndex()
        {
            // The first call returns "1" and the next "2"; only PageLog calls use this counter, so
            // the other models number their entries independently.
            index++;
            return index.ToString();
        }

        [PropertyFlag(PropertyFlag.DbRead | PropertyFlag.FormRead), StringType("message", "Message", 41, 200)]
        [DisplayName("Message")]
        public string Message { get; set; }

        [PropertyFlag(PropertyFlag.DbRead | PropertyFlag.FormRead), StringType("data", "数据", 50, 500)]
        [DisplayName("数据")]
        public string Data { get; set; }
        
    }

    /// <summary>
    /// 浏览器内存日志
    /// </summary>
    [Serializable, Table("浏览器内存日志", "log_p_mem", "id")]
    public class ClientMemoryLog : UILogBase
    {
        static long index = 0;

        /// <summary>
        /// The setter discards its value, so neither an assignment nor converted JSON can change
        /// this level; it always reads ClientMemory.
        /// </summary>
        [PropertyFlag(PropertyFlag.DbRead | PropertyFlag.FormRead), StringType("log_level", "日志等级", 31, 20)]
        [DisplayName("日志等级")]
        public override UILogLevelTypes LogLevel { get { return UILogLevelTypes.ClientMemory; } set { } }
        public ClientMemoryLog() { }

        public override string GetIndex()
        {
            index++;
            return index.ToString();
        }

        [PropertyFlag(PropertyFlag.DbRead | PropertyFlag.FormRead), StringType("size_limit", "内存大小限制", 40, 20)]
        [DisplayName("内存大小限制")]
        public long JsHeapSizeLimit { get; set; }

        [PropertyFlag(PropertyFlag.DbRead | PropertyFlag.FormRead), StringType("total_size", "可使用的内存", 41, 21)]
        [DisplayName("可使用的内存")]
        public long TotalJSHeapSize { get; set; }

        [PropertyFlag(PropertyFlag.DbRead | PropertyFlag.FormRead), StringType("used_size", "占用的内存", 42, 22)]
        [DisplayName("占用的内存")]
        public long UsedJSHeapSize { get; set; }

        /// <summary>
        /// The percentage uses integer division before the comparison: used 850 of total 1000 gives
        /// 85, which is true, but 805 of 1000 truncates to 80, which is false. A total of zero
        /// yields 0 and so false.
        /// </summary>
        [PropertyFlag(PropertyFlag.DbRead), StringType("is_warn", "内存告警", 42, 23)]
        [DisplayName("内存告警")]
        public bool IsWarn { get { return (TotalJSHeapSize == 0 ? 0 : UsedJSHeapSize * 100 / TotalJSHeapSize) > 80; } }

        /// <summary>
        /// The percentage is truncated by integer division before it becomes a decimal, so used 1
        /// of total 3 gives 33 and shows as "33%". A total of zero shows "-".
        /// </summary>
        [PropertyFlag(PropertyFlag.DbRead), StringType("using_percent", "使用率", 146, 30)]
        [DisplayName("使用率")]
        public string UsingPercent { get { return TotalJSHeapSize == 0 ? "-" : string.Format("{0:N0}%", Convert.ToDecimal(UsedJSHeapSize * 100 / TotalJSHeapSize)); } }
    }

    /// <summary>
    /// 浏览器页面事件日志
    /// </summary>
    [Serializable, Table("页面事件日志", "log_p_event", "id")]
    public class PageEventLog : UILogBase
    {
        static long index = 0;

        /// <summary>
        /// As with the memory log, the setter ignores its value and this model always reports
        /// PageEvent.
        /// </summary>
        [PropertyFlag(PropertyFlag.DbRead | PropertyFlag.FormRead), StringType("log_level", "日志等级", 31, 20)]
        [DisplayName("日志等级")]
        public override UILogLevelTypes LogLevel { get { return UILogLevelTypes.PageEvent; } set { } }
        public PageEventLog() { }

        public override string GetIndex()
        {
            index++;
            return index.ToString();
        }

        [PropertyFlag(PropertyFlag.DbRead | PropertyFlag.FormRead), StringType("element_now", "距离页面打开时间", 125, 20)]
        [DisplayName("距离页面打开时间")]
        public long ElementNow { get; set; }

        [PropertyFlag(PropertyFlag.DbRead | PropertyFlag.FormRead), StringType("element_name", "ElementName", 126, 20)]
        [DisplayName("ElementName")]
        public string ElementName { get; set; }

        [PropertyFlag(PropertyFlag.DbRead | PropertyFlag.FormRead), StringType("element_text", "ElementText", 127, 20)]
        [DisplayName("ElementText")]
        public string ElementText { get; set; }

        [PropertyFlag(PropertyFlag.DbRead | PropertyFlag.FormRead), StringType("data", "数据", 128, 500)]
        [DisplayName("数据")]
        public string Data { get; set; }
    }
}
