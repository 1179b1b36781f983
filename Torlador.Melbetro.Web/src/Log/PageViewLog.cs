/*
 * Describes one page-view log row with page, description and data text columns. Its level is fixed
 * to PageView, and GetIndex numbers instances from a counter of its own.
 */
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ModelProvider;
using Torlador.Melbetro.Server;
using Torlador.Melbetro.Web.Core;
using System;
using System.ComponentModel;
namespace Torlador.Melbetro.Web.Log
{
    /// <summary>
    /// PV访问日志记录
    /// </summary>
    [Serializable]
    [Table("PV日志", "log_p_view", "id")]
    public class PageViewLog : UILogBase
    {
        static Int64 index = 0;
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("log_level", Name = "日志等级", Ordinal = UILogConsts.LogBaseMaxOrdinal + 1, Length = 20)]
        [DisplayName("日志等级")]
        public override UILogLevelTypes LogLevel
        {
            // Fixed level; the empty setter discards any assigned value.
            get { return UILogLevelTypes.PageView; }
            set { }
        }
        /// <summary>
        /// Page and Data allow 300 characters, while Text allows only 50.
        /// </summary>
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("page", Name = "页面", Ordinal = UILogConsts.LogBaseMaxOrdinal + 20, Length = 300)]
        [DisplayName("页面")]
        public string Page { get; set; }
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("text", Name = "描述", Ordinal = UILogConsts.LogBaseMaxOrdinal + 21, Length = 50)]
        [DisplayName("描述")]
        public string Text { get; set; }
        [PropertyFlag(PropertyFlag.DefaultColumnsPage)]
        [StringType("data", Name = "数据", Ordinal = UILogConsts.LogBaseMaxOrdinal + 22, Length = 300)]
        [DisplayName("数据")]
        public string Data { get; set; }

        public PageViewLog()
        {
        }


        /// <summary>
        /// Uses a counter separate from PageTimingLog's; the first call returns "1".
        /// </summary>
        public override string GetIndex()
        {
            index++;
            return index.ToString();
        }
    }
}
