using System;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// 控制器Html页面标注
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ControllerPageAttribute : Attribute
    {

        /// <summary>
        /// The optional master class and code arguments default to empty strings, not null.
        /// AllowMultiple lets one controller declare several pages, each described by its own
        /// attribute instance.
        /// </summary>
        public ControllerPageAttribute(string name, string htmlFilePath, string className, string masterClassName = "", string pageConfigCode = "", string pageDataCode = "")
        {
            this.Name = name;
            this.HtmlFilePath = htmlFilePath;
            this.ClassName = className;
            this.MasterClassName = masterClassName;
            this.PageConfigCode = pageConfigCode;
            this.PageDataCode = pageDataCode;
        }
        /// <summary>
        /// 页面名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// HTMl文件路径
        /// </summary>
        public string HtmlFilePath { get; set; }
        /// <summary>
        /// 类名
        /// </summary>
        public string ClassName { get; set; }
        /// <summary>
        /// 界面类名 (母版类名)
        /// </summary>
        public string MasterClassName { get; set; }
        /// <summary>
        ///  页面配置 Command 或 Function
        /// </summary>
        public string PageConfigCode { get; set; }

        /// <summary>
        /// 页面数据 Command 或 Function
        /// </summary>
        public string PageDataCode { get; set; }

    }

}
