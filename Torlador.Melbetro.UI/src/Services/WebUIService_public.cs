/*
 * Holds the service configuration and the small output helpers that the request handlers build on.
 * These helpers minify CSS and JavaScript through a CompressService and fall back to the input
 * when it throws. They also write inline script and style blocks or tag references into the
 * response, write alert messages, and clean HTML with regular expressions. The constructor
 * normalizes the host and sets the debug flag, which decides cache expiry in the handlers.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Web;
using Torlador.Melbetro.UI.Core;
using Torlador.Melbetro.UI.Script;
using Torlador.Melbetro.UI.Widget;

namespace Torlador.Melbetro.UI.Services
{
    /// <summary>
    /// UI服务类，提供静态资源管理、文件请求处理、代码压缩等UI相关服务
    /// </summary>
    public sealed partial class WebUIService : BaseService, IWebUIService
    {
        /// <summary>
        /// 获取服务代理对象
        /// </summary>
        public override ServiceProxcy LifeScope { get { return ServiceProxcy.Sington; } }

        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);

        /// <summary>
        /// 获取或设置资源主机地址
        /// </summary>
        public string SourceHost { get; set; }

        /// <summary>
        /// 获取或设置路径前缀
        /// </summary>
        public string PathPrefix { get; set; }

        /// <summary>
        /// 获取或设置默认索引页面
        /// </summary>
        public string DefaultIndex { get; set; }

        /// <summary>
        /// Shared by the two single-string compress methods below.
        /// </summary>
        CompressService compressService = new CompressService();

        /// <summary>
        /// 初始化UI服务实例
        /// </summary>
        /// <param name="sourceHost">资源主机地址</param>
        /// <param name="pathPrefix">路径前缀</param>
        /// <param name="defaultIndex">默认索引页面名称</param>
        /// <param name="isDebug">是否为调试模式</param>
        public WebUIService(string sourceHost, string pathPrefix = "", string defaultIndex = "WebIndex", bool isDebug = false) : base(false)
        {
            //去除尾返回
            this.SourceHost = sourceHost.Trim('/') + "/";
            //路径前缀
            this.PathPrefix = pathPrefix;
            //请求默认文件
            this.DefaultIndex = defaultIndex;
            this.IsDebug = isDebug;
        }

        /// <summary>
        /// 获取图片文件的扩展名（不含点）
        /// </summary>
        /// <param name="file">文件路径</param>
        /// <returns>扩展名</returns>
        public string PictureExt(string file)
        {
            string ext = null;
            // Returns the first matching entry without its dot, e.g. "a.png" gives "png". The
            // match is case-sensitive, and the trailing empty filter matches everything else,
            // giving "" for non-images.
            foreach (var filter in _fileFilter)
            {
                if (file.EndsWith(filter))
                {
                    ext = filter.Trim('.');
                    break;
                }
            }
            return ext;
        }

        /// <summary>
        /// 压缩CSS代码，失败时返回原代码
        /// </summary>
        /// <param name="css">CSS代码</param>
        /// <returns>压缩后的CSS代码</returns>
        public string CompressCss(string css)
        {
            string result = css;
            try
            {
                result = compressService.CompressCss(css);
            }
            catch (System.Exception ex)
            {
                // On a compressor error the failure is logged under W2020 and the original css is
                // returned, so callers still get usable text.
                this.LogError(ResultCode.W2020, ex.ToString(), css);
            }
            return result;
        }

        /// <summary>
        /// 压缩JavaScript代码，失败时返回原代码
        /// </summary>
        /// <param name="js">JavaScript代码</param>
        /// <returns>压缩后的JavaScript代码</returns>
        public string CompressJs(string js)
        {
            string result = js;
            try
            {
                result = compressService.CompressJs(js);
            }
            catch (System.Exception ex)
            {
                // Same fallback for scripts: the error is logged under W2016 and the input comes
                // back unchanged.
                this.LogError(ResultCode.W2016, ex.ToString(), js);
            }
            return result;
        }

        /// <summary>
        /// 输出JavaScript代码
        /// </summary>
        /// <param name="context">HTTP上下文对象</param>
        /// <param name="jsCodeList">JavaScript代码列表</param>
        public void WriteJavaScript(HttpContext context, params string[] jsCodeList)
        {
            var sb = new StringBuilder();
            foreach (var code in jsCodeList)
            {
                // Each code string becomes its own script element, and all of them go out in one
                // write.
                sb.Append("<script language=javascript>" + code + "</script>");
            }
            context.Response.Write(sb.ToString());
        }

        /// <summary>
        /// 输出JavaScript文件内容，并在指定位置附加扩展代码
        /// </summary>
        /// <param name="context">HTTP上下文对象</param>
        /// <param name="uiHost">UI资源主机地址</param>
        /// <param name="jsFile">JavaScript文件路径</param>
        /// <param name="exJs">扩展JavaScript代码</param>
        /// <param name="type">扩展代码位置</param>
        public void WriteJavaScriptEx(HttpContext context, string uiHost, string jsFile, string exJs = "", ExJsPositionTypes type = ExJsPositionTypes.End)
        {
            // js[0] is the file's text, compressed, or an alert script on failure. exJs is joined
            // at the chosen end with no separator, and any other position writes the file alone.
            var js = this.CompressJs(context.Request.IsAjaxRequest(), uiHost, true, jsFile);
            switch (type)
            {
                case ExJsPositionTypes.Start:
                    WriteJavaScript(context, new string[] { exJs + js[0] });
                    return;
                case ExJsPositionTypes.End:
                    WriteJavaScript(context, new string[] { js[0] + exJs });
                    return;
                default:
                    WriteJavaScript(context, new string[] { js[0] });
                    return;
            }
        }

        /// <summary>
        /// 输出JavaScript文件内容
        /// </summary>
        /// <param name="context">HTTP上下文对象</param>
        /// <param name="uiHost">UI资源主机地址</param>
        /// <param name="files">JavaScript文件列表</param>
        public void WriteJavaScript(HttpContext context, string uiHost, params string[] files)
        {
            // Every file's text, or its alert, is wrapped in its own script element.
            var js = this.CompressJs(context.Request.IsAjaxRequest(), uiHost, true, files);
            WriteJavaScript(context, js);
        }

        /// <summary>
        /// 输出脚本文件引用
        /// </summary>
        /// <param name="context">HTTP上下文对象</param>
        /// <param name="files">脚本文件列表</param>
        public void WriteScriptFiles(HttpContext context, params string[] files)
        {
            WriteScriptFiles(context, files, "text/javascript");
        }

        /// <summary>
        /// 输出脚本文件引用
        /// </summary>
        /// <param name="context">HTTP上下文对象</param>
        /// <param name="files">脚本文件列表</param>
        /// <param name="type">脚本类型</param>
        public void WriteScriptFiles(HttpContext context, string[] files, string type = "text/javascript")
        {
            foreach (var file in files)
            {
                // Each path becomes a script element with that path as its src, written as given.
                context.Response.Write("<script type=\"text/javascript\" src=\"" + file + "\"></script>");
            }
        }

        /// <summary>
        /// 输出CSS文件内容
        /// </summary>
        /// <param name="context">HTTP上下文对象</param>
        /// <param name="uiHost">UI资源主机地址</param>
        /// <param name="files">CSS文件列表</param>
        public void WriteCss(HttpContext context, string uiHost, params string[] files)
        {
            foreach (var css in this.CompressCss(context.Request.IsAjaxRequest(), uiHost, true, files))
            {
                // Each stylesheet is inlined in its own style element, in file order.
                context.Response.Write("<style>" + css + "</style>");
            }
        }

        /// <summary>
        /// 输出CSS代码
        /// </summary>
        /// <param name="context">HTTP上下文对象</param>
        /// <param name="css">CSS代码</param>
        public void WriteCss(HttpContext context, string css)
        {
            var sb = new StringBuilder();
            sb.Append("<style>" + this.CompressCss(css) + "</style>");
            context.Response.Write(sb.ToString());
        }

        /// <summary>
        /// 输出样式文件引用
        /// </summary>
        /// <param name="context">HTTP上下文对象</param>
        /// <param name="files">样式文件列表</param>
        public void WriteLinkFiles(HttpContext context, params string[] files)
        {
            WriteLinkFiles(context, files, "stylesheet");
        }

        /// <summary>
        /// 输出样式文件引用
        /// </summary>
        /// <param name="context">HTTP上下文对象</param>
        /// <param name="files">样式文件列表</param>
        /// <param name="rel">链接关系</param>
        public void WriteLinkFiles(HttpContext context, string[] files, string rel = "stylesheet")
        {
            foreach (var file in files)
            {
                // Each path becomes a stylesheet link element with that path as its href.
                context.Response.Write("<link type=\"text/css\" rel=\"stylesheet\" href=\"" + file + "\" />");
            }
        }

        /// <summary>
        /// 输出提示消息
        /// </summary>
        /// <param name="msg">消息内容</param>
        /// <param name="back">是否返回上一页</param>
        /// <param name="end">是否结束请求</param>
        public void WriteMessage(string msg, bool back = false, bool end = false)
        {
            var context = HttpContext.Current;
            // Single quotes and CRLF pairs are removed so the message sits on one line inside the
            // single-quoted alert literal.
            msg = msg.Replace("'", "");
            msg = msg.Replace("\r\n", "");
            if (msg != "" && msg != null)
            {
                context.Response.Write("<script language=javascript>alert('" + msg + "');</script>");
            }
            if (back)
            {
                context.Response.Write("<script language=javascript>history.back();</script>");
            }
            if (end)
            {
                // CompleteRequest skips the remaining pipeline stages, but unlike Response.End it
                // lets this method return.
                context.ApplicationInstance.CompleteRequest();
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        public void CloseWindow()
        {
            WriteJavaScript(HttpContext.Current, new string[] { "window.close();" });
            HttpContext.Current.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// 获取安全的HTML（去除脚本、标签属性和空标签）
        /// </summary>
        /// <param name="val">HTML内容</param>
        /// <returns>处理后的HTML</returns>
        public string GetSafeHtml(string val)
        {
            if (string.IsNullOrEmpty(val))
            {
                return string.Empty;
            }
            string html = val;
            // Three passes run in order: script elements are removed, every opening tag loses its
            // attributes, then one round of empty element pairs is removed.
            var scriptRegex = new Regex("<script[^>]*>[\\s\\S]*?</script[^>]*>", RegexOptions.IgnoreCase);
            var attributeRegex = new Regex("<([^>\\s]+)(\\s[^>]*)>");
            var emptyTagRegex = new Regex("<[^>^/]+></[^>]+>");
            // For example, "<p class=\"x\"><b></b>hi</p><script>x</script>" loses the script,
            // becomes "<p><b></b>hi</p>", and then "<p>hi</p>". Closing tags have no whitespace,
            // so the attribute pattern leaves them alone.
            string stripped = attributeRegex.Replace(scriptRegex.Replace(html, ""), "<$1>");
            return emptyTagRegex.Replace(stripped, "");
        }
    }
}
