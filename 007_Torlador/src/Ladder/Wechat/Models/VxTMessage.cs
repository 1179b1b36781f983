using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.ModelProvider;
using System;
using System.ComponentModel;

namespace Torlador.Ladder.Wechat.Models
{
    /// <summary>
    /// Template message definitions, stored in vx_tmessage. Content maps to the "datas" field name
    /// and Keyword to "emphasis_keyword".
    /// </summary>
    [Serializable, Table("小程序模板消息", "vx_tmessage", "vx_tmessage", "id")]
    public class VxTMessage: BizObjectBase
    {
        [StringType("name", "name", 24, 256), DisplayName("name")]
        public string Name { get; set; }

        [StringType("templateid", "templateid", 26, 256), DisplayName("templateid")]
        public string TemplateId { get; set; }

        [TextType("content", "datas", "内容", 28, 256), DisplayName("内容")]
        public string Content { get; set; }

        [StringType("keyword", "emphasis_keyword", "关键字", 30, 256), DisplayName("关键字")]
        public string Keyword { get; set; }

        [IntegerType("status", "status", "状态", 32), DisplayName("状态")]
        public int Status { get; set; }
    }
}
