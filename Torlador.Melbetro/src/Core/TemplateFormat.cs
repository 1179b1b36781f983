namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 模板格式类型
    /// </summary>
    public enum TemplateFormat
    {
        /// <summary>
        /// 代码定义格式
        /// </summary>
        Code = 0,
        /// <summary>
        /// 双大括号，如 {{key}}
        /// </summary>
        Double = 1,
        /// <summary>
        /// 以@起始，带大括号或不带 [@key|@{key}]
        /// </summary>
        Single = 2,
        // the name the Developer plug-in (014) uses for its HTML templates ({{key}})
        Html = Double
    }
}
