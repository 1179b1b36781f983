/*
 * Describes one page log row for persistence, with its columns declared by attributes. A static
 * counter shared by every instance hands out sequential index strings through GetIndex, and
 * ResetIndex restarts that sequence.
 */
using System;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.ClientLogger.Core;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;

namespace Torlador.Melbetro.ClientLogger.Models
{
    [Serializable]
    [Table("页面埋点日志", "log_page", "id", "key", DeleteType.Physically)]
    public class PageLog: ClientLogBase
    {
        /// <summary>
        /// Shared by every PageLog instance, not kept per object, so calls from any instance
        /// advance the same sequence.
        /// </summary>
        private static long index = 0;

        [PropertyFlag(PropertyFlag.AllImportAndExportAndEdit)]
        [StringType("log_type", "日志类型", 34, 20)]
        [Text("日志类型")]
        public PageLogType Type
        {
            // Backed by _logType, so a new entry reports Info until assigned.
            get { return this._logType; }
            set { this._logType = value; }
        }

        /// <summary>
        /// 日志相关消息
        /// </summary>
        [PropertyFlag(PropertyFlag.AllImportAndExportAndEdit)]
        [StringType("message", "Message", 41, 200)]
        [Text("Message")]
        public string Message { get; set; }

        /// <summary>
        /// 日志相关数据
        /// </summary>
        [PropertyFlag(PropertyFlag.AllImportAndExportAndEdit)]
        [StringType("data", "数据", 50, 500)]
        [Text("数据")]
        public string Data { get; set; }

        /// <summary>
        /// 原始数据
        /// </summary>
        [PropertyFlag(PropertyFlag.AllImportAndExportAndEdit)]
        [StringType("origin_data", "原始数据", 77, 2500)]
        [Text("原始数据")]
        public string OriginData { get; set; }

        /// <summary>
        /// After this, the next GetIndex call returns "1".
        /// </summary>
        public static void ResetIndex()
        {
            index = 0;
        }

        private PageLogType _logType = PageLogType.Info;

        /// <summary>
        /// Defaults to PageLog for each new entry, replacing whatever the base class supplies.
        /// </summary>
        [PropertyFlag(PropertyFlag.AllImportAndExportAndEdit)]
        [StringType("log_level", "日志等级", 31, 20)]
        [Text("日志等级")]
        public override ClientLogType LogType { get; set; } = ClientLogType.PageLog;

        public override string GetIndex()
        {
            // The counter is incremented before formatting, so after a reset the calls return "1",
            // "2", "3" in turn.
            index++;
            return index.ToString();
        }
    }
}
