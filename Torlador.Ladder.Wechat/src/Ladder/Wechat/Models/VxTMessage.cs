using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.ModelProvider;
using Torlador.Ladder.Wechat.Core;
using System;
using System.ComponentModel;

namespace Torlador.Ladder.Wechat.Models
{
    /// <summary>
    /// Template message definitions, stored in vx_tmessage. The older column attributes also named
    /// the fields of Content ("datas") and Keyword ("emphasis_keyword"); the current ones take no such name.
    /// </summary>
    [Serializable, Table("小程序模板消息", "vx_tmessage", "id")]
    public class VxTMessage: BizObjectBase, IWechatModel
    {
        [StringType("name", "name", 24, 256), DisplayName("name")]
        public string Name { get; set; }

        [StringType("templateid", "templateid", 26, 256), DisplayName("templateid")]
        public string TemplateId { get; set; }

        [TextType("content", "内容", 28, 256), DisplayName("内容")]
        public string Content { get; set; }

        [StringType("keyword", "关键字", 30, 256), DisplayName("关键字")]
        public string Keyword { get; set; }

        [IntegerType("status", "状态", 32), DisplayName("状态")]
        public int Status { get; set; }
    }
}
