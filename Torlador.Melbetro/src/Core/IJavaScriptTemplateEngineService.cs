using System.Threading.Tasks;

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// Javascript模板引擎服务接口
    /// </summary>
    public interface IJavaScriptTemplateEngineService : IService
    {
        /// <summary>
        /// 执行JavaScript表达式
        /// </summary>
        /// <param name="code"></param>
        void Execute(string code);
        /// <summary>
        /// 执行JavaScript表达式并返回执行结果
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        object Evaluate(string code);
        /// <summary>
        /// 呈现Html模板
        /// </summary>
        /// <param name="tplCode"></param>
        /// <param name="tplData"></param>
        /// <returns></returns>
        string RenderHtmlTemplate(string tplCode, JsonObject tplData);
        /// <summary>
        /// 从本地文件加载模板进行呈现
        /// </summary>
        /// <param name="tplFile"></param>
        /// <param name="tplData"></param>
        /// <returns></returns>
        string RenderHtmlTemplateFromLocalFile(string tplFile, JsonObject tplData);
        /// <summary>
        /// 从URL中加载模板进行呈现
        /// </summary>
        /// <param name="tplUrl"></param>
        /// <param name="tplData"></param>
        /// <returns></returns>
        Task<string> RenderHtmlTemplateAsync(string tplUrl, JsonObject tplData);
    }

}
