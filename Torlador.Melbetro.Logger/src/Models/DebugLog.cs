/*
 * Describes one debug log record in a year-month partitioned table, with a fixed Debug level. Its
 * content is prefixed on every assignment by a counter in a static field shared by all DebugLog
 * instances.
 */
using System;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.ORM.ClassModel;

namespace Torlador.Melbetro.Logger.Models;

[Table("调试日志", "log_debug")]
[TablePartitioner("year_month","分表标识")]
[Serializable]
public class DebugLog:LogBase
{
    private static long index;

    private string _content = "";

    public DebugLog():base()
    {
        LogType = LogSource.BizLog;
    }

    /// <param name="logTime"></param>
    public DebugLog(long logTime) : this()
    {
        SetLogTime(logTime);
    }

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
    public override LogLevel LogLevel => LogLevel.Debug;

    #region table type 28 content:---
    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    [TextType("content", "日志内容", 50,2000)]
    [Text("日志内容",LangCode.zh)]
    public override string Content
    {
        get => _content;
        // Null becomes empty and single quotes become &apos; before the prefix is added. After
        // ResetIndex, setting it's stores 1-it&apos;s.
        set => _content =  GetIndex() + "-" + (value??"").Replace("'","&apos;");
    }
    #endregion ---
    
}
