using System;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.ORM.ClassModel;

namespace Torlador.Melbetro.Developer.Models
{
    /// <summary>
    /// 版本变更记录：同步组件、控制类、页面、API与模型时增删的内容
    /// </summary>
    [Serializable]
    [Table("版本变更记录", "dev_version_log")]
    class VersionLog : DevModelBase
    {
        /// <summary>
        /// 变更内容
        /// </summary>
        [TextType("content", "变更内容", 22, 1000)]
        [Text("变更内容")]
        public string Content { get; set; } = "";

        /// <summary>
        /// 发布时间（同步时间戳）
        /// </summary>
        [IntegerType("publish_time", "发布时间", 24, 13)]
        [Text("发布时间")]
        public long PublishTime { get; set; }
    }
}
