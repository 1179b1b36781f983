/*
 * Describes one error log record in a year-month partitioned table, with a fixed Fatal level.
 * OperationType records how the error was handled. Content is stamped with a counter from a static
 * field shared by all ErrorLog instances, and ResetIndex restarts it.
 */
using System;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.ORM.ClassModel;

namespace Torlador.Melbetro.Logger.Models;

[Table("错误日志", "log_error")]
[TablePartitioner("year_month","分表标识")]
[Serializable]
public class ErrorLog:LogBase
{
    private static long index;

    private string _content = "";

    public ErrorLog():base()
    {
        LogType = LogSource.BizLog;
    }

    /// <param name="logTime"></param>
    public ErrorLog(long logTime) : this()
    {
        SetLogTime(logTime);
    }

    #region table type 28 operation_type:---
    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    [StringType("operation_type", "处理方式", 51, 20)]
    [Text("处理方式", LangCode.zh)]
    public OperationType OperationType { get; set; }
    #endregion ---
    
    
    public static void ResetIndex()
    {
        index = 0;
    }
        
    /// <returns></returns>
    public override string GetIndex()
    {
        index++;
        return index.ToString();
    }

    [StringType("log_level", "日志级别", 41, 30)]
    [Text("日志级别", LangCode.zh)]
    public override LogLevel LogLevel => LogLevel.Fatal;

    #region table type 28 content:---
    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    [TextType("content", "日志内容", 50,2500)]
    [Text("日志内容",LangCode.zh)]
    public override string Content
    {
        get => _content;
        // A null value is stored as just the index and a dash, and single quotes become &apos;.
        // Every assignment, including a reassignment, takes the next number.
        set => _content =  GetIndex() + "-" + (value??"").Replace("'","&apos;");
    }
    #endregion ---
    
}
