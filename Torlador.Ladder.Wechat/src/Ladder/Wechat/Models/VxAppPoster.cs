/*
 * Poster record for the mini program, stored in vx_app_poster with id as its key. Each property's
 * attribute names the column it maps to.
 */
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.ModelProvider;
using Torlador.Ladder.Wechat.Core;
using System;
using System.ComponentModel;

namespace Torlador.Ladder.Wechat.Models
{
    [Serializable, Table("小程序海报", "vx_app_poster", "id")]
    public class VxAppPoster : BizObjectBase, IWechatModel
    {
        [StringType("title", "标题", 26, 256), DisplayName("标题")]
        public string Title { get; set; }

        [IntegerType("type", "分类", 24), DisplayName("分类")]
        public int Type { get; set; }


        [StringType("thumb", "海报URL", 28, 256), DisplayName("海报URL")]
        public string Thumb { get; set; }

        [StringType("bgimg", "背景图片", 30, 256), DisplayName("背景图片")]
        public string BgImg { get; set; }

        /// <summary>
        /// Data is mapped with TextType, not StringType like the other text fields.
        /// </summary>
        [TextType("data", "数据", 32, 256), DisplayName("数据")]
        public string Data { get; set; }

        [IntegerType("status", "状态", 38), DisplayName("状态")]
        public int Status { get; set; }
    }
}
