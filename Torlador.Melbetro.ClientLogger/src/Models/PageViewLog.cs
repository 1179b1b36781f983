/*
 * Describes one page-view record, mapped to the log_p_view table with read-only CURD access. It
 * holds the visited page path, a short description and the raw payload, which is marked for the
 * detail view only. LogType is fixed to PageView, and GetIndex hands out sequential strings from a
 * class-wide static counter that ResetIndex sets back to zero.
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
/// pv日志记录
/// </summary>
[Serializable]
[Table("PV日志", "log_p_view", "id", "key", DeleteType.物理删除)]
[CURD(ModelCURDFlag.Read)]
public class PageViewLog : ClientLogBase
{
    private static long index;

    /// <summary>
    /// 日志类型
    /// </summary>
    [PropertyView(ViewFlag.Default, "default")]
    [StringType("log_level", "日志等级", 31, 20)]
    [Text("日志等级")]
    public override ClientLogType LogType
    {
        get => ClientLogType.PageView;
        // Assignments are ignored, so LogType always reads PageView.
        set
        {
        }
    }

    /// <summary>
    /// 访问路径
    /// </summary>
    [PropertyView(ViewFlag.Default, "default")]
    [StringType("page", "页面", 50, 300)]
    [Text("页面")]
    public string? Page { get; set; }

    /// <summary>
    /// 说明
    /// </summary>
    [PropertyView(ViewFlag.Default, "default")]
    [StringType("text", "说明", 52, 50)]
    [Text("说明")]
    public string? Text { get; set; }

    /// <summary>
    /// 附加信息
    /// </summary>
    [PropertyView(ViewFlag.详情视图, "default")]
    [StringType("origin_data", "日志原始数据", 54, 2500)]
    [Text("日志原始数据")]
    public string? OriginData { get; set; }

    public PageViewLog()
    {
    }

    public static void ResetIndex()
    {
        index = 0;
    }

    public override string GetIndex()
    {
        // The counter advances before it is formatted, so the first call after a reset yields "1".
        index++;
        return index.ToString();
    }
}
