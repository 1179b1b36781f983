namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 系统环境
    /// </summary>
    public enum SystemEnvironment
    {
        /// <summary>
        /// 开发环境
        /// </summary>
        [Torlador.Melbetro.Attributes.Text("开发环境", LangCode.zh_CN)]
        Development = 0,

        /// <summary>
        /// 测试环境
        /// </summary>
        [Torlador.Melbetro.Attributes.Text("测试环境", LangCode.zh_CN)]
        Test = 1,

        /// <summary>
        /// 生产环境
        /// </summary>
        [Torlador.Melbetro.Attributes.Text("生产环境", LangCode.zh_CN)]
        Production = 2
    }
}
