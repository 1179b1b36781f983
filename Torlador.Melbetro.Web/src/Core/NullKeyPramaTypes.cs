namespace Torlador.Melbetro.Web.Core
{
    /// <summary>
    /// Action处理函数调用时必须存在的参数定义
    /// </summary>
    public enum NullKeyPramaTypes
    {
        /// <summary>
        /// 无需检查
        /// </summary>
        None = 0,

        /// <summary>
        /// 检查URL QueryStrung 参数
        /// </summary>
        QueryString = 1,

        /// <summary>
        /// 检查FORM表单提交参数
        /// </summary>
        FormData = 2,

        /// <summary>
        /// 检查URL QueryString和FORM表单所有参数
        /// </summary>
        All = 3
    }
}
