/*
 * Produces HTML responses, either from a string given directly, from a template rendered by the
 * ITextTemplateEngineService found in ServicesContainer, or, in ViewResult<T>, from a built-in
 * page describing an enum code. The static NewResult methods await the render and wrap its text;
 * ToString returns Html as is.
 */
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.WebApi
{
    public class ViewResult : IResponseResult
    {
        public string? Html { get; set; }

        /// <summary>
        /// Lets ViewResult&lt;T&gt; set Html itself after construction.
        /// </summary>
        protected ViewResult(){ }

        public ViewResult(string html)
        {
            Html = html;
        }

        public override string ToString()
        {
            return Html!;
        }

        /// <summary>
        /// 返回模板渲染后的内容。
        /// </summary>
        /// <param name="tplUrl">模板地址。</param>
        /// <param name="data">数据源。</param>
        /// <returns></returns>
        public static async Task<ViewResult> NewResult(string tplUrl, JsonObject data)
        {
            // The service is fetched on every call; the data object is handed to the template with
            // TemplateFormat.Double.
            var textTemplateService = ServicesContainer.GetService<ITextTemplateEngineService>();

            return new ViewResult(
                await textTemplateService.RenderTextAsync(
                    tplUrl,
                    data,
                    TemplateFormat.Double)!);
        }

        /// <summary>
        /// 返回模板渲染后的内容。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tplUrl">模板地址。</param>
        /// <param name="lang">语言类型。</param>
        /// <param name="code">状态/代码。</param>
        /// <param name="args">参数。</param>
        /// <returns></returns>
        public static async Task<ViewResult> NewResult<T>(string tplUrl, LangCode lang, T code, params string?[]? args)
            where T : struct, Enum
        {
            var textTemplateService = ServicesContainer.GetService<ITextTemplateEngineService>();

            // The template sees two values: Text, the localized message for the code with args
            // filled in, and Code, the member name. A failing lookup here is not caught and faults
            // the returned task.
            var data = new JsonObject
            {
                { "Text", code.GetText(lang, args) },
                { "Code",code.ToString()}
            };

            return new ViewResult(
                await textTemplateService.RenderTextAsync(
                    tplUrl,
                    data,
                    TemplateFormat.Double)!);
        }
    }

    public class ViewResult<T> : ViewResult where T : struct, Enum
    {
        public ViewResult() : base() { }

        public ViewResult(T code, params string?[]? args) : this(code, LangCode.Default, args)
        {

        }

        public ViewResult(T code, LangCode lang, params string?[]? args)
        {
            try
            {
                // Builds a minimal page with the code name as title and, as body, its text
                // followed by the code in parentheses; if text lookup throws, the failure is
                // submitted through the W1110 hook and a plain fallback message is used.
                Html = $"<html><head><title>代码：{code.ToString()}</title></head><body>{code.GetText(lang, args)}({code.ToString()})</body></html>";
            }
            catch (System.Exception ex)
            {
                new ExceptionHook<MetaCodes>(MetaCodes.W1110, new string[] { code.ToString(), ex.ToString() })
                    .Submit(OperationType.CommitAndError, LogSource.System);

                Html = $"发生错误(代码：{code.ToString()})，错误码解析失败。";
            }
        }
    }
}
