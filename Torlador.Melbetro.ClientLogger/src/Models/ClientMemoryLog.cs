/*
 * A browser memory snapshot record, mapped to the log_p_mem table and exposed as read-only through
 * the CURD attribute. The three heap sizes are stored as written, and IsWarn and UsingPercent are
 * computed from them when read. Both derived values use whole-number percentages: used times 100,
 * divided by total. The record kind is fixed to ClientMemory.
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
/// Browser memory snapshot; rows are physically deleted when purged.
/// </summary>
[CURD(ModelCURDFlag.Read)]
[Table("浏览器内存日志", "log_p_mem", "id", "key", DeleteType.Physical)]
[Serializable]
public class ClientMemoryLog : ClientLogBase
{
    /// <summary>
    /// Static, so its value lasts across instances for the life of the process and is separate from
    /// PageActionLog's counter.
    /// </summary>
    private static long index;

    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column | ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
    [StringType("log_level", "日志等级", 31, 20, "", StringFormatType.Text, "", false, false)]
    [Text("日志等级", LangCode.zh_CN)]
    public override ClientLogType LogType
    {
        get
        {
            // Every instance reports ClientMemory, whatever was assigned.
            return ClientLogType.ClientMemory;
        }
        // The setter discards its value, so assignment or deserialization can never change the
        // kind.
        set
        {
        }
    }

    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column | ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
    [StringType("size_limit", "内存大小限制", 40, 20, "", StringFormatType.Text, "", false, false)]
    [Text("内存大小限制", LangCode.zh_CN)]
    public long JsHeapSizeLimit { get; set; }

    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column | ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
    [StringType("total_size", "可使用的内存", 41, 21, "", StringFormatType.Text, "", false, false)]
    [Text("可使用的内存", LangCode.zh_CN)]
    public long TotalJSHeapSize { get; set; }

    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column | ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
    [StringType("used_size", "占用的内存", 42, 22, "", StringFormatType.Text, "", false, false)]
    [Text("占用的内存", LangCode.zh_CN)]
    public long UsedJSHeapSize { get; set; }

    [PropertyView(ViewFlag.Column | ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
    [StringType("is_warn", "内存告警", 42, 23, "", StringFormatType.Text, "", false, false)]
    [Text("内存告警", LangCode.zh_CN)]
    public bool IsWarn
    {
        get
        {
            // A zero total would divide by zero, so it reports no warning instead.
            if (TotalJSHeapSize != 0L)
            {
                // Long division truncates before the comparison: used 850 of 1000 gives 85, which
                // warns, while used 805 of 1000 gives 80500/1000 = 80, which does not exceed 80
                // and so does not warn.
                return UsedJSHeapSize * 100 / TotalJSHeapSize > 80L;
            }
            return false;
        }
    }

    [PropertyView(ViewFlag.Column | ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
    [StringType("using_percent", "使用率", 146, 30, "", StringFormatType.Text, "", false, false)]
    [Text("使用率", LangCode.zh_CN)]
    public string UsingPercent
    {
        get
        {
            // Same zero guard as IsWarn; a zero total shows "-" instead of a percentage.
            if (TotalJSHeapSize != 0L)
            {
                // The percentage is truncated before conversion, not rounded, so used 999 of 1000
                // shows "99%".
                return string.Format("{0:N0}%", Convert.ToDecimal(UsedJSHeapSize * 100 / TotalJSHeapSize));
            }
            return "-";
        }
    }

    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column | ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
    [StringType("origin_data", "原始数据", 77, 2500, "", StringFormatType.Text, "", false, false)]
    [Text("原始数据", LangCode.zh_CN)]
    public string OriginData { get; set; }

    /// <summary>
    /// Restarts numbering at 1 for the next GetIndex call; shared by every instance of this type.
    /// </summary>
    public static void ResetIndex()
    {
        index = 0L;
    }

    /// <summary>
    /// Increments a static counter without locking, so concurrent calls can return duplicates.
    /// </summary>
    public override string GetIndex()
    {
        index++;
        return index.ToString();
    }
}
