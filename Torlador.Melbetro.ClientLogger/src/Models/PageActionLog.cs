/*
 * A page action tracking record stored in table log_p_action, exposed for read only, and deleted
 * physically. It adds a type, message, data and the original payload to the shared client log
 * fields, and its log kind defaults to PageAction. GetIndex numbers records from a counter shared
 * by all instances.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.ClientLogger.Core;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.WebApi.Attributes;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.ClientLogger.Models;

[CURD(ModelCURDFlag.Read)]
[Table("页面埋点日志", "log_p_action", "id", "key", DeleteType.Physical)]
[Serializable]
public class PageActionLog : ClientLogBase
{
    /// <summary>
    /// Shared across all instances in the process. It is only ever changed by GetIndex and
    /// ResetIndex.
    /// </summary>
    private static long index;

    /// <summary>
    /// Records whose type is never set count as Info.
    /// </summary>
    private PageActionType _logType = PageActionType.Info;

    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column | ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
    [StringType("log_type", "日志类型", 34, 20, "", StringFormatType.Text, "", false, false)]
    [Text("日志类型", LangCode.zh_CN)]
    public PageActionType Type
    {
        get
        {
            return _logType;
        }
        set
        {
            _logType = value;
        }
    }

    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column | ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
    [StringType("message", "Message", 41, 200, "", StringFormatType.Text, "", false, false)]
    [Text("Message", LangCode.zh_CN)]
    public string Message { get; set; }

    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column | ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
    [StringType("data", "数据", 50, 500, "", StringFormatType.Text, "", false, false)]
    [Text("数据", LangCode.zh_CN)]
    public string Data { get; set; }

    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column | ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
    [StringType("origin_data", "原始数据", 77, 2500, "", StringFormatType.Text, "", false, false)]
    [Text("原始数据", LangCode.zh_CN)]
    public string OriginData { get; set; }

    /// <summary>
    /// Restates the log_level column with a length of 20.
    /// </summary>
    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column | ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
    [StringType("log_level", "日志等级", 31, 20, "", StringFormatType.Text, "", false, false)]
    [Text("日志等级", LangCode.zh_CN)]
    public override ClientLogType LogType { get; set; } = ClientLogType.PageAction;


    /// <summary>
    /// After a reset, the next GetIndex call returns "1".
    /// </summary>
    public static void ResetIndex()
    {
        index = 0L;
    }

    /// <summary>
    /// The counter is incremented before it is read. Starting from zero, two calls on any instances
    /// return "1" and then "2".
    /// </summary>
    public override string GetIndex()
    {
        index++;
        return index.ToString();
    }
}
