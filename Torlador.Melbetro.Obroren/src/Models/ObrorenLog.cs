using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;

namespace Torlador.Melbetro.Obroren.Models;

/// <summary>
/// 模板日志：模板文件路径与记录的内容（TemplateEngineService.AddLog）
/// </summary>
[Serializable]
[Table("模板日志", "obroren_log", "id")]
public class ObrorenLog : BizObjectBase
{
    /// <summary>
    /// 文件路径
    /// </summary>
    [StringType("file_path", "文件路径", 1, 500)]
    [Text("文件路径", LangCode.zh_CN)]
    public string FilePath { get; set; }

    /// <summary>
    /// 日志内容
    /// </summary>
    [TextType("content", "日志内容", 2)]
    [Text("日志内容", LangCode.zh_CN)]
    public string Content { get; set; }
}
