/*
 * Describes a warning-level log entry that the table initialization service creates a monthly
 * table for; each Content assignment is numbered from a process-wide counter so entries keep their
 * order.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.ClassModel;
using System;

namespace Torlador.Melbetro.Logger.Models
{
    [Serializable]
    [TablePartitioner("year_month")]
    [Table("警告日志","log_warn", "id")]
    public class WarnLog : LogBase
    {
        /// <summary>
        /// Shared by every WarnLog in the process and kept apart from InfoLog's counter; only
        /// Content assignments advance it.
        /// </summary>
        static long index = 0;
        string _content = "";

        public WarnLog() : base()
        {
            this.LogType = LogSource.Server;
        }

        public WarnLog(long logTime)
            : this()
        {
            this.SetLogTime(logTime);
        }

        public static void ResetIndex()
            => index = 0;

        public override string GetIndex()
        {
            index += 1;
            return index.ToString();
        }

        [StringType(dbType: 30)]
        [Text("日志级别")]
        public override LogLevel LogLevel => LogLevel.Warning;

        [PropertyView(ViewFlag.All, "default")]
        [TextType(dbType: 250)]
        [Text("日志内容")]
        public override string Content
        {
            get => _content;
            // Prefixes the next index, e.g. the second assignment of "x" stores "2-x"; null is
            // stored as "2-".
            set => _content = GetIndex() + "-" + (value ?? "").Replace("\'", "\'");
        }
    }
}
