using System.ComponentModel;

namespace Torlador.Melbetro.Web.Core
{
    /// <summary>
    /// 插件类别
    /// </summary>
    public enum ServerPluginCategory
    {
        /// <summary>
        /// 通用
        /// </summary>
        [Description("通用")]
        Public = 0,

        /// <summary>
        /// 框架
        /// </summary>
        [Description("框架")]
        Framework = 1,

        /// <summary>
        /// 工具
        /// </summary>
        [Description("工具")]
        Tool = 2,

        /// <summary>
        /// 业务
        /// </summary>
        [Description("业务")]
        Biz = 3,

        /// <summary>
        /// 营销
        /// </summary>
        [Description("营销")]
        Marketing = 4,

        /// <summary>
        /// 微信
        /// </summary>
        [Description("微信接口")]
        Wechat = 5,

        /// <summary>
        /// 阿里云
        /// </summary>
        [Description("阿里云接口")]
        Aliyun = 6,
    }
}
