using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Obroren.Core
{
    /// <summary>
    /// 模板引擎接口
    /// </summary>
    public interface ITemplateService:IService
    {
        /// <summary>
        /// 根据 代码 渲染 HTML
        /// </summary>
        /// <param name="tplCode"></param>
        /// <param name="tplData"></param>
        /// <returns></returns>
        string RenderHtmlCode(string tplCode, JsonObject tplData);
        /// <summary>
        /// 根据 本机文件 渲染 HTML
        /// </summary>
        /// <param name="tplFile"></param>
        /// <param name="tplData"></param>
        /// <returns></returns>
        string RenderHtmlLocalFile(string tplFile, JsonObject tplData);
        /// <summary>
        /// 根据 网络文件 渲染 HTML
        /// </summary>
        /// <param name="tplUrl"></param>
        /// <param name="tplData"></param>
        /// <returns></returns>
        Task<string> RenderHtmlUrlAsync(string tplUrl, JsonObject tplData);
        /// <summary>
        /// 添加一个日志
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="content"></param>
        void AddLog(string filePath, string content);
    }
}
