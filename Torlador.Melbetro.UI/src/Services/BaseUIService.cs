using Torlador.Melbetro.Core;
using Torlador.Melbetro.UI.Core;
using Torlador.Melbetro.UI.Script;
using Torlador.Melbetro.Web;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
namespace Torlador.Melbetro.UI.Services
{
    using Exception = System.Exception;
    public abstract class BaseUIService : BaseService
    {
        /// <summary>
        /// One compressor per service instance. Only the single-string CompressCss and CompressJs
        /// overloads use it, and they wrap it in logging fallbacks.
        /// </summary>
        private CompressService compressService = new CompressService();

        /// <summary>
        /// GetPictureExt checks these image suffixes in order. The trailing separator leaves an
        /// empty last entry, and since every string ends with the empty string, that entry matches
        /// any name no earlier suffix matched.
        /// </summary>
        private static string[] _fileFilter = ".jpeg|.gif|.jpg|.png|.bmp|.pic|.tiff|.ico|.iff|.lbm|.mag|.mac|.mpt|.opt|".Split('|');

        /// <summary>
        /// Returns the default value of ServiceProxcy rather than a configured scope.
        /// </summary>
        public override ServiceProxcy LifeScope { get { return default(ServiceProxcy); } }

        protected BaseUIService() : base(false)
        {
        }

        public virtual void WebIndex(HttpContext context, string obrorenVersion, string appJs, string exJs,
            params string[] css)
        {
            // Supplies the framework host, built from the request's own scheme, and the skin
            // "Blue", then defers to the full overload. Pages reached over https therefore load
            // the framework over https too.
            WebIndex(context, context.Request.Url.Scheme + "://js.vendor.example/", "Blue", obrorenVersion, appJs, exJs, css);
        }
        public virtual void WebIndex(HttpContext context, string obrorenHost,string skin, string obrorenVersion, string appJs, string exJs,
            params string[] css)
        {
            context.Response.ContentType = "text/html;charset=utf-8";
            context.Response.Cache.SetCacheability(HttpCacheability.Public);
            // In debug the expiry is the current moment, so edits show at once; otherwise the
            // publicly cacheable page may be reused for 30 days.
            context.Response.Cache.SetExpires(IsDebug ? DateTime.Now : DateTime.Now.AddDays(30));
            context.Response.Write("<!-- this html page is builded by examplesoft AI coding at " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " -->"); //用于标识页面是何时生成的。
            context.Response.Write("<!DOCTYPE html>"); //html5的标识
            context.Response.Write("<meta http-equiv= \"Content-Type\" content = \"text/html;charset=utf-8\" >");//设置utf-8
            // Trailing slashes are trimmed from the host, so "host/" and "host" give the same URL.
            // The version goes into the query string, so a new version number makes caches fetch
            // fresh copies. The base stylesheet is written before the skin stylesheet, so skin
            // rules override it.
            WriteLinkFiles(context, new[] { $"{obrorenHost.TrimEnd('/')}/resources/css/Torlador.css?t={obrorenVersion}", $"{obrorenHost.TrimEnd('/')}/resources/css/{skin}.css?t={obrorenVersion}" }); //出入css
            // The project id is appended as appid so the framework script receives the
            // application's identity.
            WriteScriptFiles(context, new[] { $"{obrorenHost.TrimEnd('/')}/Torlador-all.js?t={obrorenVersion}&appid={ServicesContainer.ProjectId}" });//库
            foreach (var item in css)
            {
                // Page stylesheets follow the framework ones, so their rules can override them.
                WriteLinkFiles(context, new[] { item });//引入本页面css
            }
            if (!String.IsNullOrEmpty(exJs))
            {
                // The extra script is written before the app script, so app code can use what it
                // defines. Leading slashes are trimmed, so "/js/ex.js" becomes "js/ex.js", which
                // the browser resolves relative to the page URL.
                WriteScriptFiles(context, new string[] { exJs.TrimStart('/') });
            }
            WriteScriptFiles(context, new string[] { appJs.TrimStart('/') });//引入本页面js
            // Skips the remaining pipeline events once the shell is written.
            context.ApplicationInstance.CompleteRequest();

        }


        //返回图片类型
        public string GetPictureExt(string file)
        {
            // Returns the first listed suffix the name ends with, without its dot: "logo.png"
            // gives "png". The comparison is case-sensitive, so "LOGO.PNG" passes every real
            // suffix and reaches the empty last entry, giving "".
            string ext = null;
            foreach (string name in _fileFilter)
            {
                if (file.EndsWith(name))
                {
                    ext = name.Trim('.');
                    break;
                }
            }
            return ext;
        }

        #region 请求数据
        public byte[] RequestFileBytes(string file)
        {
            // Stays null when the remote fetch fails or the local file is missing. Local read
            // errors are not caught here and reach the caller.
            byte[] bytes = null;
            var fileName = file;
            if (fileName.ToLower().StartsWith("http://") || fileName.ToLower().StartsWith("https://"))
            {
                try
                {
                    // The response body is copied into memory in 1024-byte chunks until Read
                    // returns 0, and the final zero-length write adds nothing. The buffer is then
                    // rewound and copied into an array of exactly its length.
                    using (var stream = System.Net.WebRequest.Create(fileName).GetResponse().GetResponseStream())
                    {
                        MemoryStream ms = new MemoryStream();
                        int readT = 1024;
                        byte[] btemp = new byte[readT];
                        while (readT > 0)
                        {
                            readT = stream.Read(btemp, 0, 1024);
                            ms.Write(btemp, 0, readT);
                        }
                        ms.Flush();
                        ms.Seek(0, SeekOrigin.Begin);
                        bytes = new byte[ms.Length];
                        ms.Read(bytes, 0, bytes.Length);
                        stream.Close();
                    }
                }
                catch (Exception ex)
                {
                    // Remote failures are logged with the URL and swallowed, so the result stays
                    // null.
                    this.LogError(ResultCode.W5003, fileName, ex.ToString());
                }
            }
            else
            {
                // For local lookup, backslashes in the base directory become forward slashes, and
                // the name loses its leading slashes and everything from the first '?'. Example:
                // "/scripts/app.js?v=3" under base "C:\site\" resolves to
                // "C:/site/scripts/app.js". Without the trim, Path.Combine would treat
                // "/scripts/app.js" as rooted and ignore the base directory.
                var vFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory.Replace("\\", "/").TrimEnd('/'), fileName.TrimStart('/').Split('?')[0]);
                if (File.Exists(vFileName))
                {
                    using (FileStream fs = new FileStream(vFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {

                        // The whole file is read in one call into an array sized from its length,
                        // which is cast to int and so must fit in one.
                        bytes = new byte[(int)fs.Length];
                        fs.Read(bytes, 0, bytes.Length);
                        fs.Close();
                    }
                }
            }
            return bytes;
        }
        public Stream RequestFileStream(string file)
        {
            // Returns null on any failure or when the local file is missing, so callers must check
            // before use.
            Stream st = null;
            var fileName = file;

            if (fileName.ToLower().StartsWith("http://") || fileName.ToLower().StartsWith("https://"))
            {
                try
                {
                    // The remote result is the live response stream, handed to the caller
                    // unclosed, so the caller must dispose it.
                    st = System.Net.WebRequest.Create(fileName).GetResponse().GetResponseStream();
                }
                catch (Exception ex)
                {
                    this.LogError(ResultCode.W5003, fileName, ex.ToString());
                }
            }
            else
            {
                try
                {
                    var vFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory.Replace("\\", "/").TrimEnd('/'), fileName.TrimStart('/').Split('?')[0]);
                    if (File.Exists(vFileName))
                    {
                        // A local file is read fully and its handle released, then wrapped in a
                        // MemoryStream, so the returned stream does not hold the file open.
                        using (FileStream fs = new FileStream(vFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            byte[] bytes = new byte[(int)fs.Length];
                            fs.Read(bytes, 0, bytes.Length);
                            fs.Close();
                            st = new MemoryStream(bytes);
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.LogError(ResultCode.W5003, fileName, ex.ToString());
                }

            }
            return st;
        }
        public string RequestFileContent(string file)
        {
            // Unlike the other Request methods, this one returns an empty string rather than null
            // on failure, so callers cannot tell a failed read from an empty file.
            string cont = "";
            string fileName = file;
            if (fileName.ToLower().StartsWith("http://") || fileName.ToLower().StartsWith("https://"))
            {
                try
                {
                    using (StreamReader sr = new StreamReader(System.Net.WebRequest.Create(fileName).GetResponse().GetResponseStream(), Encoding.UTF8))
                    {
                        cont = sr.ReadToEnd();
                    }
                }
                catch (Exception ex)
                {
                    this.LogError(ResultCode.W5003, fileName, ex.ToString());
                }
            }
            else
            {
                try
                {
                    var vFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory.Replace("\\", "/").TrimEnd('/'), fileName.TrimStart('/').Split('?')[0]);
                    if (File.Exists(vFileName))
                    {
                        cont = File.ReadAllText(vFileName, Encoding.UTF8);
                    }
                    else
                    {
                        // A missing local file is logged with the message that the local file does
                        // not exist, and the empty string is still returned.
                        this.LogError(ResultCode.W5003, fileName, "本地文件不存在");
                    }

                }
                catch (Exception ex)
                {
                    this.LogError(ResultCode.W5003, fileName, ex.ToString());
                }

            }
            return cont;
        }
        #endregion
        #region 压缩
        public string[] CompressCss(bool isAjax, bool compress, params string[] files)
        {
            // One entry is added per input name, in input order, so callers can index the result
            // by the position of the file they passed.
            List<string> cssList = new List<string>();
            foreach (var item in files)
            {
                string str = "";
                string fileName = item;
                if (fileName.ToLower().StartsWith("http://") || fileName.ToLower().StartsWith("https://"))
                {
                    try
                    {
                        using (StreamReader sr = new StreamReader(System.Net.WebRequest.Create(fileName).GetResponse().GetResponseStream(), Encoding.UTF8))
                        {
                            string cont = sr.ReadToEnd();
                            if (compress)
                            {
                                try
                                {
                                    cont = CompressCss(cont);
                                }
                                catch (Exception ex)
                                {
                                    // isAjax picks the error form: a bare alert call for responses
                                    // evaluated as script, or an alert wrapped in a script element
                                    // for HTML pages.
                                    if (isAjax)
                                        str = "alert('请求" + fileName + "失败 - " + ex.Message + "。');";
                                    else
                                        str = "<script language=javascript>alert('请求" + fileName + "失败 - " + ex.Message + "。');</script>";
                                }

                            }
                            str = cont;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (isAjax)
                            str = "alert('请求" + fileName + " 失败- " + ex.Message + "');";
                        else
                            str = "<script language=javascript>alert('请求" + fileName + "失败 - " + ex.Message + "');</script>";
                    }
                }
                else
                {
                    try
                    {
                        var vFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory.Replace("\\", "/").TrimEnd('/'), fileName.TrimStart('/').Split('?')[0]);
                        if (File.Exists(vFileName))
                        {
                            var cont = File.ReadAllText(vFileName, Encoding.UTF8);
                            if (compress)
                            {
                                try
                                {
                                    cont = CompressCss(cont);
                                }
                                catch (Exception ex)
                                {
                                    if (isAjax)
                                        str = "alert('请求" + fileName + "失败 - " + ex.Message + "。');";
                                    else
                                        str = "<script language=javascript>alert('请求" + fileName + "失败 - " + ex.Message + "。');</script>";
                                }
                            }
                            str = cont;
                        }
                        else
                        {
                            // A missing local file yields an alert naming the file in place of its
                            // content.
                            if (isAjax)
                                str = "alert('请求" + fileName + "失败 - 不存在。');";
                            else
                                str = "<script language=javascript>alert('请求" + fileName + "失败 - 不存在。');</script>";
                        }

                    }
                    catch (Exception ex)
                    {
                        if (isAjax)
                            str = "alert('请求" + fileName + "失败 - " + ex.Message + "');";
                        else
                            str = "<script language=javascript>alert('请求" + fileName + "失败 - " + ex.Message + "');</script>";
                    }
                }
                cssList.Add(str);
            }
            return cssList.ToArray();
        }

        /// <summary>
        /// Uses the same lookup and per-file, in-order output as the CSS version. It differs on a
        /// compression failure: the uncompressed code is kept, its trailing semicolons are trimmed,
        /// and the alert is appended to it.
        /// </summary>
        public string[] CompressJs(bool isAjax, bool compress, params string[] files)
        {
            List<string> jsList = new List<string>();
            foreach (var item in files)
            {
                string str = "";
                string fileName = item;
                if (fileName.ToLower().StartsWith("http://") || fileName.ToLower().StartsWith("https://"))
                {
                    try
                    {
                        using (StreamReader sr = new StreamReader(System.Net.WebRequest.Create(fileName).GetResponse().GetResponseStream(), Encoding.UTF8))
                        {
                            string cont = sr.ReadToEnd();
                            if (compress)
                            {
                                try
                                {
                                    cont = CompressJs(cont);
                                }
                                catch (Exception ex)
                                {
                                    if (isAjax)
                                        cont = cont.TrimEnd(';') + "alert('请求" + fileName + "失败 - " + ex.Message + "');";
                                    else
                                        cont = cont.TrimEnd(';') + "<script language=javascript>alert('请求" + fileName + "失败 - " + ex.Message + "');</script>";
                                }
                            }
                            str = cont;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (isAjax)
                            str = "alert('请求" + fileName + "失败 - " + ex.Message + "');";
                        else
                            str = "<script language=javascript>alert('请求" + fileName + "失败 - " + ex.Message + "');</script>";
                    }
                }
                else
                {
                    try
                    {
                        var vFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory.Replace("\\", "/").TrimEnd('/'), fileName.TrimStart('/').Split('?')[0]);
                        if (File.Exists(vFileName))
                        {
                            var cont = File.ReadAllText(vFileName, Encoding.UTF8);
                            if (compress)
                            {
                                try
                                {
                                    cont = CompressJs(cont);
                                }
                                catch (Exception ex)
                                {
                                    if (isAjax)
                                        cont = cont.TrimEnd(';') + "alert('请求" + fileName + "失败 - " + ex.Message + "');";
                                    else
                                        cont = cont.TrimEnd(';') + "<script language=javascript>alert('请求" + fileName + "失败 - " + ex.Message + "');</script>";
                                }
                            }
                            str = cont;
                        }
                        else
                        {
                            if (isAjax)
                                str = "alert('请求" + fileName + "失败 - 不存在。');";
                            else
                                str = "<script language=javascript>alert('请求" + fileName + "失败 - 不存在。');</script>";
                        }

                    }
                    catch (Exception ex)
                    {
                        if (isAjax)
                            str = "alert('请求" + fileName + "失败 - " + ex.Message + "');";
                        else
                            str = "<script language=javascript>alert('请求" + fileName + "失败 - " + ex.Message + "');</script>";
                    }
                }

                jsList.Add(str);
            }
            return jsList.ToArray();
        }

        /// <summary>
        /// Returns the input text unchanged when compression throws, and logs the error together
        /// with the source, so the caller always gets CSS back.
        /// </summary>
        public string CompressCss(string css)
        {
            string ret = css;
            try
            {

                ret = compressService.CompressCss(css);
            }
            catch (Exception ex)
            {
                this.LogError(ResultCode.W2020, ex.ToString(), css);
            }
            return ret;
        }
        /// <summary>
        /// Applies the same fallback for script: on failure the original code is returned and the
        /// error is logged with it.
        /// </summary>
        public string CompressJs(string js)
        {
            string ret = js;
            try
            {
                ret = compressService.CompressJs(js);
            }
            catch (Exception ex)
            {
                this.LogError(ResultCode.W2016, ex.ToString(), js);
            }
            return ret;
        }

        #endregion
        #region write方法
        /// <summary>
        /// Each code string gets its own script element; all of them are buffered and written in a
        /// single Response.Write.
        /// </summary>
        public void WriteJavaScript(HttpContext context, params string[] jsCodeList)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in jsCodeList)
            {
                sb.Append("<script language=javascript>" + item + "</script>");
            }
            context.Response.Write(sb.ToString());
        }
        public void WriteJavaScriptEx(HttpContext context, string jsFile, string exJs = "",
            ExJsPositionTypes type = ExJsPositionTypes.End)
        {
            // Passing one file yields a one-entry array, so cons[0] is that file's code, or its
            // alert text if it could not be read. Compression is always on, and the request's ajax
            // flag picks the error form.
            var cons = CompressJs(context.Request.IsAjaxRequest(), true, jsFile);
            switch (type)
            {
                // Start puts exJs ahead of the file code and End puts it after, inside the same
                // script element. For example, exJs "var x=1;" with End gives the file code
                // followed by "var x=1;". Any other position value drops exJs.
                case ExJsPositionTypes.Start:
                    WriteJavaScript(context, exJs + cons[0]);
                    break;
                case ExJsPositionTypes.End:
                    WriteJavaScript(context, cons[0] + exJs);
                    break;
                default:
                    WriteJavaScript(context, cons[0]);
                    break;
            }

        }

        /// <summary>
        /// 寫js檔方法
        /// </summary>
        /// <param name="files">連接清單</param>
        public void WriteScriptFiles(HttpContext context, params string[] files)//连接串列
        {
            // Delegates to the array overload with the default type.
            WriteScriptFiles(context, files, "text/javascript");
        }
        public void WriteScriptFiles(HttpContext context, string[] files, string type = "text/javascript")
        {
            foreach (string file in files)
            {
                // Each entry becomes a script tag whose src is written verbatim, so names must
                // already be valid URL text.
                context.Response.Write("<script type=\"text/javascript\" src=\"" + file + "\"></script>");
            }
        }
        /// <summary>
        /// 寫CSS
        /// </summary>
        public void WriteCss(HttpContext context, params string[] files)//连接串列
        {
            // Files are read and compressed on the server and inlined as style elements, one per
            // file in input order, rather than linked.
            var strs = CompressCss(context.Request.IsAjaxRequest(), true, files);
            foreach (var item in strs)
            {
                context.Response.Write($"<style>{item}</style>");
            }
        }
        public void WriteLinkFiles(HttpContext context, params string[] files)//连接串列
        {
            WriteLinkFiles(context, files, "stylesheet");
        }
        public void WriteLinkFiles(HttpContext context, string[] files, string rel = "stylesheet")
        {
            foreach (string file in files)
            {
                // Each entry becomes a stylesheet link whose href is written verbatim.
                context.Response.Write("<link type=\"text/css\" rel=\"stylesheet\" href=\"" + file + "\" />");
            }
        }

        public void WriteMessage(string msg, bool back = false, bool end = false)
        {
            // Takes the context of the current request instead of a passed one, so it only works
            // on a thread serving a request.
            HttpContext context = System.Web.HttpContext.Current;

            // Single quotes and CRLF pairs are removed so the message cannot close the
            // single-quoted alert string or break the line. For example, "it's done" becomes "its
            // done".
            msg = msg.Replace("'", "");
            msg = msg.Replace("\r\n", "");
            // An empty message writes no alert, so back and end can be used on their own.
            if (msg != "" && msg != null)
                context.Response.Write("<script language=javascript>alert('" + msg + "');</script>");
            if (back)
                context.Response.Write("<script language=javascript>history.back();</script>");
            if (end)
                context.ApplicationInstance.CompleteRequest();
        }
        public void CloseWindow()
        {
            // The close script is written before the request is completed, so it reaches the
            // browser.
            WriteJavaScript(HttpContext.Current, "window.close();");
            HttpContext.Current.ApplicationInstance.CompleteRequest();
        }
        #endregion
        /// <summary>
        /// 清除html标记
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public string GetSafeHtml(string val)
        {
            if (string.IsNullOrEmpty(val))
            {
                return string.Empty;
            }
            string content = val;
            // Cleans the markup in three passes. regex0 removes whole script elements with their
            // content, in any case. regex1 reduces any tag that carries attributes to its bare
            // name. regex2 removes empty element pairs. Example: "<p
            // class='a'>hi</p><b></b><script>x()</script>" becomes "<p>hi</p>".
            Regex regex0 = new Regex(@"<script[^>]*>[\s\S]*?</script[^>]*>", RegexOptions.IgnoreCase);
            Regex regex1 = new Regex(@"<([^>\s]+)\s[^>]*>");
            Regex regex2 = new Regex(@"<[^>^/]+></[^>]+>");

            string ret = regex1.Replace(regex0.Replace(content, ""), "<$1>");
            return regex2.Replace(ret, "");
        }
    }
}
