/*
 * Describes one SQL log record in a year-month partitioned table, with query type, operation type,
 * content and duration, and a fixed Info level. Each time Content is assigned, it is stamped with
 * a counter kept in a static field shared by every DbSqlLog instance. ResetIndex restarts that
 * numbering for all of them.
 */
using System;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.ORM.ClassModel;

namespace Torlador.Melbetro.Logger.Models;

[Table("SQL日志", "log_dbsql")]
[TablePartitioner("year_month","分表标识")]
[Serializable]
public class DbSqlLog:LogBase
{
    /// <summary>
    /// This is a per-class counter, separate from the counters in DebugLog and ErrorLog.
    /// </summary>
    private static long index;

    private string _content = "";

    public DbSqlLog():base()
    {
        LogType = LogSource.BizLog;
    }

    /// <param name="logTime"></param>
    public DbSqlLog(long logTime) : this()
    {
        // Runs after the parameterless constructor has set LogType, so only the timestamp is
        // applied here.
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
    public override LogLevel LogLevel => LogLevel.Info;

    #region table type 28 sql_type:Select、Insert、Update、Delete、Replace、Truncate

    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    [StringType("sql_type", "SQL类型", 51, 100)]
    [Text("SQL类型", LangCode.zh)]
    public SqlQueryType SqlType { get; set; }
    #endregion ---
        
    #region table type 28 op_type:C\R\U\D
        
    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    [StringType("op_type", "操作类型", 53, 100)]
    [Text("操作类型", LangCode.zh)]
    public SqlOpType OpType { get; set; }

    #endregion ---

    #region table type 28 content:---
    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    [TextType("content", "日志内容", 50,2000)]
    [Text("日志内容",LangCode.zh)]
    public override string Content
    {
        get => _content;
        // Each assignment takes a new index. After ResetIndex, setting "select 1" stores "1-select
        // 1", and a following null value stores "2-".
        set => _content =  GetIndex() + "-" + value;
    }
    #endregion ---

    #region table type 28 duration:---
    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    [IntegerType("duration", "耗时", 54,0,999999999 )]
    [Text("耗时",LangCode.zh)]
    public int Duration { get; set; }
    #endregion ---
    
}
