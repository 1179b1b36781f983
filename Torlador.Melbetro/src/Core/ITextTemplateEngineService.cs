using System;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 文本模板引擎服务
    /// </summary>
    public interface ITextTemplateEngineService:IService
    {
        /// <summary>
        /// 呈现文本模板
        /// </summary>
        /// <param name="tplCode"></param>
        /// <param name="tplData"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        string RenderTextTemplate(string tplCode, JsonObject tplData, TemplateFormat format = TemplateFormat.Double);
        /// <summary>
        /// 从URL中加载模板进行呈现
        /// </summary>
        /// <param name="tplUrl"></param>
        /// <param name="tplData"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        Task<string> RenderTextAsync(string tplUrl, JsonObject tplData, TemplateFormat format = TemplateFormat.Double);
        /// <summary>
        /// 从本地文件加载模板进行呈现
        /// </summary>
        /// <param name="tplFile"></param>
        /// <param name="tplData"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        string RenderTextFromLocalFile(string tplFile, JsonObject tplData, TemplateFormat format = TemplateFormat.Double);

    }

}
