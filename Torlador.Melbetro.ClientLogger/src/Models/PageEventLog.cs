/*
 * Describes one click or scroll event record from a page, mapped to the log_p_event table with
 * read-only CURD access. It holds the time since the page opened, the event name, the event text
 * and the raw payload. LogType is fixed to PageEvent, and GetIndex hands out sequential strings
 * from a static counter that ResetIndex sets back to zero.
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
/// 点击或滚动事件日志
/// </summary>
[Serializable]
[Table("页面事件日志", "log_p_event", "id", "key", DeleteType.物理删除)]
[CURD(ModelCURDFlag.Read)]
public class PageEventLog : ClientLogBase
{
    /// <summary>
    /// One counter shared by every PageEventLog instance. It starts at 0 and is separate from the
    /// counters the other log classes declare.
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
        get => ClientLogType.PageEvent;
        // The setter is empty, so any value assigned by a caller or serializer is dropped and
        // LogType always reads PageEvent.
        set
        {
        }
    }

    /// <summary>
    /// 当前位置 从页面打开到事件发生或取值时的时间戳毫秒数
    /// </summary>
    [PropertyView(ViewFlag.Default, "default")]
    [StringType("element_now", "距离页面打开时间", 125, 20)]
    [Text("距离页面打开时间")]
    public long ElementNow { get; set; }

    /// <summary>
    /// 事件名称
    /// </summary>
    [PropertyView(ViewFlag.Default, "default")]
    [StringType("element_name", "ElementName", 126, 20)]
    [Text("ElementName")]
    public string? ElementName { get; set; }

    /// <summary>
    /// 当前事件文本
    /// </summary>
    [PropertyView(ViewFlag.Default, "default")]
    [StringType("element_text", "ElementText", 127, 20)]
    [Text("ElementText")]
    public string? ElementText { get; set; }

    /// <summary>
    /// 原始数据
    /// </summary>
    [PropertyView(ViewFlag.Default, "default")]
    [StringType("origin_data", "原始数据", 77, 2500)]
    [Text("原始数据")]
    public string? OriginData { get; set; }

    public PageEventLog()
    {
    }

    public static void ResetIndex()
    {
        index = 0;
    }

    public override string GetIndex()
    {
        // The counter is incremented before it is formatted, so the first call after ResetIndex
        // returns "1", then "2", and so on.
        index++;
        return index.ToString();
    }
}
