/*
 * Holds an information-level server log record that is stored in a year_month-partitioned table.
 * Each value assigned to Content is prefixed with a running sequence number.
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
    [Table("信息日志", "log_info", "id")]
    public class InfoLog : LogBase
    {
        /// <summary>
        /// This counter is shared by every InfoLog in the process, and only ResetIndex sets it back
        /// to zero.
        /// </summary>
        static long index = 0;
        string _content = "";

        public InfoLog() : base()
        {
            this.LogType = LogSource.Server;
        }

        public InfoLog(long logTime)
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
        public override LogLevel LogLevel => LogLevel.Information;

        [PropertyView(ViewFlag.All, "default")]
        [TextType(dbType: 300)]
        [Text("日志内容")]
        public override string Content
        {
            get => _content;
            // Each assignment takes a new number, so a third assignment of "x" stores "3-x". A
            // null value is stored as the number followed by an empty text.
            set => _content = GetIndex() + "-" + (value ?? "").Replace("\'", "\'");
        }
    }
}
