/*
 * Hosts one V8 engine through ClearScript and renders templates in two different ways.
 * RenderTextTemplate is pure regex substitution of JsonObject keys and never runs script.
 * RenderHtmlTemplate rewrites the template into JavaScript source, evaluates it in the shared
 * engine and calls the result with the data as JSON. The file and URL variants load template text
 * with File.ReadAllText or the base HttpGetAsync and then hand it to one of these two.
 * LoadObrorenEngine runs a downloaded script in the same engine, so its globals stay visible to
 * later Execute, Evaluate and HTML renders.
 */
using Microsoft.ClearScript;
using Microsoft.ClearScript.V8;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Template;

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// The contract implemented by JavaScriptEngineService below: raw script execution and
    /// evaluation, plus text and HTML template rendering from a string, a local file or a URL.
    /// </summary>
    public interface IJavaScriptEngineService : IService
    {
        Task LoadObrorenEngine();

        void Execute(string code);

        object Evaluate(string code);

        /// <summary>
        /// 使用tpl script方式来渲染文本模板
        /// </summary>
        /// <param name="tplCode">tplCode</param>
        /// <param name="tplData">data</param>
        /// <returns>文本</returns>
        string RenderTextTemplate(string tplCode, JsonObject tplData);

        /// <summary>
        /// 使用tpl script方式来渲染Html模板
        /// </summary>
        /// <param name="tplCode">tplCode</param>
        /// <param name="tplData">data</param>
        /// <returns>文本</returns>
        string RenderHtmlTemplate(string tplCode, JsonObject tplData);


        /// <summary>
        /// 使用tpl script方式来渲染文本模板
        /// </summary>
        /// <param name="tplFile">模板文件</param>
        /// <param name="tplData">data</param>
        /// <returns>文本</returns>
        string RenderTextFromLocalFile(string tplFile, JsonObject tplData);


        /// <summary>
        /// 使用tpl script方式来渲染文本模板
        /// </summary>
        /// <param name="tplUrl">tplUrl</param>
        /// <param name="tplData">data</param>
        /// <returns>文本</returns>
        Task<string> RenderTextAsync(string tplUrl, JsonObject tplData);

        /// <summary>
        /// 使用tpl script方式来渲染Html模板
        /// </summary>
        /// <param name="tplFile">模板文件</param>
        /// <param name="tplData">data</param>
        /// <returns>文本</returns>
        string RenderHtmlFromLocalFile(string tplFile, JsonObject tplData);


        /// <summary>
        /// 使用tpl script方式来渲染Html模板
        /// </summary>
        /// <param name="tplUrl">tplUrl</param>
        /// <param name="tplData">data</param>
        /// <returns>文本</returns>
        Task<string> RenderHtmlAsync(string tplUrl, JsonObject tplData);
    }
}
namespace Torlador.Melbetro.Template
{
    using Exception = System.Exception;
    /// <summary>
    /// Keeps a single V8ScriptEngine for its whole lifetime, so globals defined by any call persist
    /// into every later call on the same instance.
    /// </summary>
    public class JavaScriptEngineService : BaseService, IJavaScriptEngineService
    {
        public override ServiceLifeScope LifeScope { get { return ServiceLifeScope.Sington; } }

        public V8ScriptEngine Engine { get; private set; }

        public string Obroren { get; private set; }

        public JavaScriptEngineService(string obrorenUrl = "") : base(false)
        {
            // DefaultAccess Full exposes all members of the host types to scripts, and file
            // loading lets scripts load documents from disk.
            Engine = new V8ScriptEngine();
            Obroren = obrorenUrl;

            Engine.DocumentSettings.AccessFlags = DocumentAccessFlags.EnableFileLoading;
            Engine.DefaultAccess = ScriptAccess.Full;
            // Scripts see console as MyConsole, so console.log prints a line. Console is
            // System.Console, which the generated HTML render code calls in its catch block.
            Engine.AddHostType("console", typeof(MyConsole));
            Engine.AddHostType("Console", typeof(Console));
        }

        public async Task LoadObrorenEngine()
        {
            // An empty URL makes this a no-op that still completes normally.
            if (!string.IsNullOrEmpty(Obroren))
            {
                var result = await HttpGetAsync(Obroren);
                if (result.Success)
                {
                    try
                    {
                        // Defines a window object holding empty document and Torlador objects,
                        // plus a global document alias, so a downloaded script can reference these
                        // names without a ReferenceError.
                        Engine.Execute("window={document:{},Torlador:{}};document=window.document;");
                        // Script errors are caught and discarded, and an unsuccessful download
                        // skips this step, so the caller gets no signal either way.
                        Engine.Execute(result.Respone);
                    }
                    catch (Exception er)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Exceptions are discarded without output, unlike Evaluate, which prints them.
        /// </summary>
        public void Execute(string code)
        {
            try
            {
                Engine.Execute(code);
            }
            catch (Exception er)
            {
            }
        }

        /// <summary>
        /// Returns null when evaluation throws, after printing the exception; a script that itself
        /// yields null or undefined can look the same to the caller.
        /// </summary>
        public object Evaluate(string code)
        {
            object result = null;
            try
            {
                result = Engine.Evaluate(code);
            }
            catch (Exception er)
            {
                Console.WriteLine(er.ToString());
            }
            return result;
        }

        /// <summary>
        /// 使用tpl script方式来渲染文本模板
        /// </summary>
        /// <param name="tpl">模板代码</param>
        /// <param name="tplData">data</param>
        /// <returns>文本</returns>
        public string RenderTextTemplate(string tpl, JsonObject tplData)
        {
            // Three passes run in this order: <%=key%>, then {{=key}}, then {key}. The order
            // matters: if the single-brace pass ran first on "{{=name}}", its lazy match would
            // take "{{=name}" and look up the key "{=name".
            var regTow = "<%=(.+?)%>";
            var regTwoT = "{{=(.+?)}}";

            var reg = "{(.+?)}";

            return Regex.Replace(Regex.Replace(Regex.Replace(tpl, regTow, delegate (Match match)
            {
                // The key is cut out by skipping the 3-character opener and dropping the
                // 2-character closer, e.g. "<%=name%>" (length 9) gives Substring(3, 4) = "name".
                // The key is not trimmed, so "<%= name %>" looks up " name ". A missing key
                // renders as "".
                var strKey = match.Value.Substring(3, match.Value.Length - 5);
                if (!tplData.ContainsKey(strKey))
                {
                    return "";
                }
                else
                {
                    return tplData[strKey].ToString();
                }
            }), regTwoT, delegate (Match match)
            {
                var strKey = match.Value.Substring(3, match.Value.Length - 5);
                if (!tplData.ContainsKey(strKey))
                {
                    return "";
                }
                else
                {
                    return tplData[strKey].ToString();
                }
            }), reg, delegate (Match match)
            {
                // "{a}" gives Substring(1, 1) = "a". This pass also hits any literal brace pair in
                // the text, so "{x}" becomes "" when x is not a data key.
                var strKey = match.Value.Substring(1, match.Value.Length - 2) ?? "";
                if (!tplData.ContainsKey(strKey))
                {
                    return "";
                }
                else
                {
                    return tplData[strKey].ToString();
                }
            });
        }

        /// <summary>
        /// 使用tpl script方式来渲染Html模板
        /// </summary>
        /// <param name="tplCode">模板代码</param>
        /// <param name="tplData">data</param>
        /// <returns>文本</returns>
        public string RenderHtmlTemplate(string tplCode, JsonObject tplData)
        {
            var result = "";
            try
            {
                // Syntax: <%=expr%> and {{=expr}} output a JavaScript expression, while <%code%>
                // and {{code}} insert raw statements.
                var regTow = "<%=(.+?)%>";
                var regTow2 = "{{=(.+?)}}";

                var reg = "<%(.+?)%>";
                var reg2 = "{{(.+?)}}";

                var input = tplCode;
                // Backslash is escaped first so that the backslashes added by the later rules are
                // not doubled again. Together the rules let the template text sit inside a
                // single-quoted JavaScript string literal.
                var kvEncoder = new List<KeyValuePair<string, string>>();
                kvEncoder.Add(new KeyValuePair<string, string>("\\", "\\\\"));
                kvEncoder.Add(new KeyValuePair<string, string>("'", "\\'"));
                kvEncoder.Add(new KeyValuePair<string, string>("\n", "\\n"));
                kvEncoder.Add(new KeyValuePair<string, string>("\r", "\\r"));
                kvEncoder.Add(new KeyValuePair<string, string>("\u2028", "\\u2028"));
                kvEncoder.Add(new KeyValuePair<string, string>("\u2029", "\\u2029"));
                kvEncoder.Add(new KeyValuePair<string, string>("\"", "\\\"")); //12月10日新增
                foreach (var kv in kvEncoder)
                {
                    input = input.Replace(kv.Key, kv.Value);
                }


                // Output forms run before the statement forms, because "<%(.+?)%>" would also
                // match "<%=x%>". For example, "<%=name%>" becomes "' + (name===undefined?'':name)
                // + '", which closes the literal, concatenates the value and reopens it.
                input = Regex.Replace(input, regTow, delegate (Match match)
                {
                    var strKey = match.Value.Substring(3, match.Value.Length - 5);
                    return "' + (" + strKey + "===undefined?'':" + strKey + ") + '";
                });
                input = Regex.Replace(input, regTow2, delegate (Match match)
                {
                    var strKey = match.Value.Substring(3, match.Value.Length - 5);
                    return "' + (" + strKey + "===undefined?'':" + strKey + ") + '";
                });


                // A statement closes the literal, emits the code and restarts accumulation, e.g.
                // "<%if(x){%>" becomes "';if(x){p+='". The entities &lt; and &rt; inside the code
                // are turned back into < and >.
                input = Regex.Replace(input, reg, delegate (Match match)
                {
                    return ("';" + match.Value.Substring(2, match.Value.Length - 4) + "p+='").Replace("&lt;", "<").Replace("&rt;", ">");
                });
                input = Regex.Replace(input, reg2, delegate (Match match)
                {
                    return ("';" + match.Value.Substring(2, match.Value.Length - 4) + "p+='").Replace("&lt;", "<").Replace("&rt;", ">");
                });

                // Wraps the body in function(json), which parses the data and runs inside
                // with(data), so data keys resolve as bare identifiers. Removing the escaped
                // sequence \n drops template line breaks, and a runtime error returns "render
                // template failed:" plus its message instead of throwing.
                var runCode = @"(function(json){var data = JSON.parse(json);var p = ''; try{with(data){p += '" + input.Replace("\\n", "").Replace("&lt;", "<").Replace("&rt;", ">") + "';}}catch(err){p='render template failed:' + err.message;Console.WriteLine(err.message);Console.WriteLine(data);}return p;})";
                // The generated function is built and evaluated again on every render; it is not
                // cached.
                dynamic renderFn = Engine.Evaluate(runCode);

                // Null or empty data becomes "{}", so with(data) gets an empty object; otherwise
                // the text of tplData.ToString() must be JSON that JSON.parse accepts.
                dynamic resultx = renderFn(tplData==null||tplData.Count==0? "{}" :  tplData.ToString());
                result = resultx == null ? "" : resultx.ToString();
            }

            catch (ScriptEngineException ex)
            {

                // Errors in compiling the generated source land here. Like all other failures,
                // they are returned as text rather than thrown.
                result = "JavaScriptEngineService Render Template Error:" + ex.Message;
                Console.WriteLine(ex.ToString());
            }
            catch (Exception ex)
            {
                result = ex.Message;
                Console.WriteLine(ex.ToString());
            }


            // Strips any remaining two-character \n sequences from the output, including any that
            // came from the data values.
            return result.Replace("\\n", "");
        }

        /// <summary>
        /// 使用tpl script方式来渲染文本模板
        /// </summary>
        /// <param name="tplFile">模板文件</param>
        /// <param name="tplData">data</param>
        /// <returns>文本</returns>
        public string RenderTextFromLocalFile(string tplFile, JsonObject tplData)
        {

            // A missing file returns "", which cannot be told apart from a template that renders
            // empty.
            if (File.Exists(tplFile))
            {
                var tpl = File.ReadAllText(tplFile);
                return RenderTextTemplate(tpl, tplData);
            }
            return "";
        }

        /// <summary>
        /// 使用tpl script方式来渲染文本模板
        /// </summary>
        /// <param name="tplUrl">tplUrl</param>
        /// <param name="tplData">data</param>
        /// <returns>文本</returns>
        public async Task<string> RenderTextAsync(string tplUrl, JsonObject tplData)
        {
            // A failed download returns "", unlike RenderHtmlAsync, which returns the failure
            // message.
            var result = await HttpGetAsync(tplUrl);
            if (result.Success)
            {
                return RenderTextTemplate(result.Respone, tplData);
            }
            return "";
        }

        /// <summary>
        /// 渲染Html模板
        /// </summary>
        /// <param name="tplFile">模板本地文件</param>
        /// <param name="tplData">数据</param>
        /// <returns></returns>
        public string RenderHtmlFromLocalFile(string tplFile, JsonObject tplData)
        {
            if (File.Exists(tplFile))
            {
                var tpl = File.ReadAllText(tplFile);
                return RenderHtmlTemplate(tpl, tplData); ;
            }
            return "";
        }

        /// <summary>
        /// 渲染Html模板
        /// </summary>
        /// <param name="tplUrl">模板文件地址</param>
        /// <param name="tplData">数据</param>
        /// <returns></returns>
        public async Task<string> RenderHtmlAsync(string tplUrl, JsonObject tplData)
        {
            var result = await HttpGetAsync(tplUrl);
            if (result.Success)
            {
                return RenderHtmlTemplate(result.Respone, tplData);
            }
            // On failure, the caller receives the HTTP message with the URL appended in place of
            // rendered HTML.
            return result.Message + "(tplUrl:" + tplUrl + ")";
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            throw new NotImplementedException();
        }
    }
}
