/*
 * Serves front-end files for a web UI through the ASP.NET response. Each reader picks one of three
 * sources: an absolute http(s) file URL, a relative path appended to a remote uiHost, or a path
 * under a local uiHost folder. Local paths must pass IsInsideFolder before they are read. The
 * batch readers CompressJs and CompressCss can minify through one shared CompressService instance,
 * and they return alert snippets in place of failed files. WebPathMap and ObrorenPathMap choose a
 * content type from the lowercased request path without its query (.js, .css, a listed image
 * extension, else HTML) and send the request to those readers. ObrorenPathMap also assembles a
 * script bundle: globals on window.Torlador, then a config script, then the listed framework
 * files. WebIndex and the Write* helpers write HTML tags straight into the response.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Net;
using System.Web;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.SessionState;
using System.Runtime.Serialization.Json;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Security;
using Torlador.Melbetro.Web.Script;


namespace Torlador.Melbetro.Web.Core
{
    /// <summary>
    /// Web框架服务
    /// </summary>
    public sealed class WebUIService : BaseService, IWebUIService
    {
        public WebUIService(string sourceHost, string pathPrefix = "", string defaultIndex= "WebIndex",bool isDebug = false):base(false)
        {
            SourceHost = sourceHost.Trim(new char[] { '/' }) + "/";
            PathPrefix = pathPrefix;
            DefaultIndex = defaultIndex;
            this.IsDebug = isDebug;
        }
        #region IWebUIService Members
        /// <summary>
        /// 获取代理,Web框架服务不需提供代理服务
        /// </summary>
        public override ServiceProxcy Proxcy
        {
            // Returns the default value of ServiceProxcy, so no proxy instance is ever created for
            // this service.
            get {return default(ServiceProxcy); }
        }

        /// <summary>
        /// 框架来源
        /// </summary>
        public string SourceHost { get; set; }

        /// <summary>
        /// 路径前缀
        /// </summary>
        public string PathPrefix { get; set; }

        /// <summary>
        /// 默认的框架首页名
        /// </summary>
        public string DefaultIndex{ get; set; }

        /// <summary>
        /// 请求文件并转换成字节码
        /// </summary>
        /// <param name="isAjax"></param>
        /// <param name="uiHost"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        public byte[] RequestFileBytes(bool isAjax, string uiHost, string file)
        {
            // The result stays null when nothing is read. That happens when a remote fetch throws
            // (the error is reported through SubmitError and swallowed), or when a local path is
            // outside uiHost or missing. WebPathMap and ObrorenPathMap turn a null or empty result
            // into a 404.
            byte[] result = null;
            string srcFile = file;
            if (srcFile.ToLower().StartsWith("http://") || srcFile.ToLower().StartsWith("https://"))
            {
                try
                {
                    // Network streams don't report a length, so the response is copied in 1 KB
                    // chunks into a MemoryStream. The loop ends when Read returns 0, and the final
                    // Write of 0 bytes adds nothing.
                    using (Stream stream = WebRequest.Create(srcFile).GetResponse().GetResponseStream())
                    {
                        MemoryStream stmIn = new MemoryStream();
                        // l starts at 1024 only so that the while condition passes on the first
                        // pass, before any Read has run.
                        int l = 1024;
                        byte[] buffer = new byte[1024];
                        while (l > 0)
                        {
                            l = stream.Read(buffer, 0, 1024);
                            stmIn.Write(buffer, 0, l);
                        }
                        stmIn.Flush();
                        // The memory buffer is rewound to the start so that the following Read
                        // copies its whole Length into the result array.
                        stmIn.Seek(0, SeekOrigin.Begin);
                        result = new byte[stmIn.Length];
                        stmIn.Read(result, 0, result.Length);
                        stream.Close();
                    }
                }
                catch (System.Exception ex)
                {
                    // The failure is reported with the W5003 code and the full URL, and then
                    // swallowed, so the caller sees a null result rather than an exception.
                    ExtendMethods.SubmitError(ErrorCodes.W5003, srcFile, ex.ToString());
                }

            }
            else if (uiHost.ToLower().StartsWith("http://") || uiHost.ToLower().StartsWith("https://"))
            {
                try
                {
                    srcFile = uiHost + srcFile.Trim(new char[] { '.' });
                    using (Stream stream = WebRequest.Create(srcFile).GetResponse().GetResponseStream())
                    {
                        MemoryStream stmIn = new MemoryStream();
                        int l = 1024;
                        byte[] buffer = new byte[1024];
                        while (l > 0)
                        {
                            l = stream.Read(buffer, 0, 1024);
                            stmIn.Write(buffer, 0, l);
                        }
                        stmIn.Flush();
                        stmIn.Seek(0, SeekOrigin.Begin);
                        result = new byte[stmIn.Length];
                        stmIn.Read(result, 0, result.Length);
                        stream.Close();
                    }
                }
                catch (System.Exception ex)
                {
                    ExtendMethods.SubmitError(ErrorCodes.W5003, srcFile, ex.ToString());
                }
            }
            else
            {
                var filePath = Path.Combine(uiHost.Replace("\\", "/").TrimEnd(new char[] { '/' }), srcFile.TrimStart(new char[] { '/' }).Split(new char[] { '?' })[0]);
                // IsInsideFolder rejects combined paths that resolve outside uiHost, such as a
                // file value of "../web.config". The File.Exists test turns a missing file into a
                // null result instead of an exception.
                if (IsInsideFolder(uiHost, filePath) && File.Exists(filePath))
                {
                    // This local branch has no try/catch, so an error while opening or reading the
                    // file propagates to the caller, unlike the two remote branches above. The
                    // length is cast to int to size the array.
                    using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        result = new byte[(int)stream.Length];
                        stream.Read(result, 0, result.Length);
                        stream.Close();
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 请求文件并转换成字符流
        /// </summary>
        /// <param name="isAjax"></param>
        /// <param name="uiHost"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        public Stream RequestFileStream(bool isAjax, string uiHost, string file)
        {
            // Returns an open stream that the caller owns and must dispose: the raw response
            // stream for remote sources, or a MemoryStream over the file's bytes for local ones.
            // It returns null when a fetch fails or a local file is missing or outside uiHost.
            Stream result = null;
            string srcFile = file;
            if (srcFile.ToLower().StartsWith("http://") || srcFile.ToLower().StartsWith("https://"))
            {
                try
                {
                    // Only the response stream is handed back; it is not read here, so the content
                    // is consumed later by the caller.
                    result = WebRequest.Create(srcFile).GetResponse().GetResponseStream();
                }
                catch (System.Exception ex)
                {
                    ExtendMethods.SubmitError(ErrorCodes.W5003, srcFile, ex.ToString());
                }

            }
            else
            {
                // Unlike RequestFileBytes, the local branch is inside this try, so local I/O
                // errors are also reported under W5003 and yield null.
                try
                {
                    if (uiHost.ToLower().StartsWith("http://") || uiHost.ToLower().StartsWith("https://"))
                    {
                        srcFile = uiHost + srcFile.Trim(new char[] { '.' });
                        result = WebRequest.Create(srcFile).GetResponse().GetResponseStream();
                    }
                    else
                    {
                        var filePath = Path.Combine(uiHost.Replace("\\", "/").TrimEnd(new char[] { '/' }), srcFile.TrimStart(new char[] { '/' }).Split(new char[] { '?' })[0]);
                        if (IsInsideFolder(uiHost, filePath) && File.Exists(filePath))
                        {
                            // The file is read fully into memory and wrapped in a MemoryStream so
                            // that the FileStream can be closed before the method returns.
                            using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                            {
                                byte[] data = new byte[(int)stream.Length];
                                stream.Read(data, 0, data.Length);
                                stream.Close();
                                result = new MemoryStream(data);
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    ExtendMethods.SubmitError(ErrorCodes.W5003, srcFile, ex.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// 请求文件
        /// </summary>
        /// <param name="isAjax"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        public string RequestFileContent(bool isAjax, string uiHost, string file)
        {
            // Every branch leaves text in the result. It is the UTF-8 content on success, or a
            // JavaScript alert snippet on failure instead of an exception. isAjax picks the form
            // of the snippet: a bare statement for script responses, or a script element for HTML
            // pages.
            string result = "";
            string srcFile = file;
            if (srcFile.ToLower().StartsWith("http://") || srcFile.ToLower().StartsWith("https://"))
            {
                try
                {
                    // The remote body is read whole through a StreamReader created with UTF8, and
                    // disposing the reader closes the response stream.
                    using (StreamReader sr = new StreamReader(WebRequest.Create(srcFile).GetResponse().GetResponseStream(), Encoding.UTF8))
                    {
                        result = sr.ReadToEnd();
                    }
                }
                catch (System.Exception ex)
                {
                    // The error is returned as content so that the page or script that asked for
                    // the file shows an alert. The message combines the URL and the exception
                    // message.
                    if (isAjax)
                    {
                        result = "alert('请求" + srcFile + " 失败- " + ex.Message + "');";
                    }
                    else
                    {
                        result = "<script language=javascript>alert('请求" + srcFile + " 失败- " + ex.Message + "');</script>";
                    }
                }

            }
            else
            {
                try
                {
                    if (uiHost.ToLower().StartsWith("http://") || uiHost.ToLower().StartsWith("https://"))
                    {
                        srcFile = uiHost + srcFile.Trim(new char[] { '.' });
                        using (StreamReader sr = new StreamReader(WebRequest.Create(srcFile).GetResponse().GetResponseStream(), Encoding.UTF8))
                        {
                            result = sr.ReadToEnd();
                        }
                    }
                    else
                    {
                        // The local path is built exactly as in RequestFileBytes, and it must pass
                        // the same IsInsideFolder and existence checks.
                        var filePath = Path.Combine(uiHost.Replace("\\", "/").TrimEnd(new char[] { '/' }), srcFile.TrimStart(new char[] { '/' }).Split(new char[] { '?' })[0]);
                        if (IsInsideFolder(uiHost, filePath) && File.Exists(filePath))
                        {
                            result = File.ReadAllText(filePath, Encoding.UTF8);
                        }
                        else
                        {
                            if (isAjax)
                            {
                                // The path is escaped with JavaScriptStringEncode so that quotes
                                // and backslashes in it stay inside the alert's single-quoted
                                // literal.
                                result = "alert('请求" + HttpUtility.JavaScriptStringEncode(srcFile) + "失败 - 不存在。');";
                            }
                            else
                            {
                                result = "<script language=javascript>alert('请求" + HttpUtility.JavaScriptStringEncode(srcFile) + " - 失败- 不存在。');</script>";
                            }
                        }



                    }
                }
                catch (System.Exception ex)
                {
                    // Any exception in the relative-path branch, remote or local, ends up here and
                    // becomes alert text; nothing is logged through SubmitError in this method.
                    if (isAjax)
                    {
                        result = "alert('请求" + srcFile + " 失败- " + ex.Message + "');";
                    }
                    else
                    {
                        result = "<script language=javascript>alert('请求" + srcFile + " 失败- " + ex.Message + "');</script>";
                    }
                }
            }
            return result;
        }

        /// <summary> 
        /// 压缩Css 
        /// </summary> 
        /// <param name="isAjax"></param>
        /// <param name="uiHost"></param>
        /// <param name="compress"></param>
        /// <param name="files">[]</param> 
        /// <returns></returns>
        public string[] CompressCss(bool isAjax,string uiHost,bool compress, params string[] files)
        {
            // Produces one string per input file, in input order, so callers can address results
            // by position; ObrorenPathMap and WriteJavaScriptEx read index 0. A file that fails
            // still adds an entry holding alert text, so the array length always equals the number
            // of files.
            List<string> result = new List<string>();
            foreach (string file in files)
            {
                string txt = "";
                string srcFile = file;
                // An absolute http/https file URL is fetched directly, and uiHost is not used for
                // that file.
                if (srcFile.ToLower().StartsWith("http://") || srcFile.ToLower().StartsWith("https://"))
                {
                    try
                    {
                        using (StreamReader sr = new StreamReader(WebRequest.Create(srcFile).GetResponse().GetResponseStream(), Encoding.UTF8))
                        {
                            string tmp = sr.ReadToEnd();
                            // The compress flag decides whether the text goes through the
                            // single-string CompressCss overload. That overload already returns
                            // the original CSS if the compress service throws.
                            if (compress)
                            {
                                try
                                {
                                    tmp = CompressCss(tmp);
                                }
                                catch (System.Exception ex)
                                {

                                    if (isAjax)
                                    {
                                        txt = "alert('请求" + srcFile + "失败 - " + ex.Message + "。');";
                                    }
                                    else
                                    {
                                        txt = "<script language=javascript>alert('请求" + srcFile + "失败 - " + ex.Message + "。');</script>";
                                    }
                                }
                            }
                            txt = tmp;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        if (isAjax)
                        {
                            txt = "alert('请求" + srcFile + " 失败- " + ex.Message + "');";
                        }
                        else
                        {
                            txt = "<script language=javascript>alert('请求" + srcFile + "失败 - " + ex.Message + "');</script>";
                        }
                    }
                }
                else
                {
                    try
                    {
                        if (uiHost.ToLower().StartsWith("http://") || uiHost.ToLower().StartsWith("https://"))
                        {
                            srcFile = uiHost.TrimEnd('/') + "/" + srcFile.Trim(new char[] { '.' }).TrimStart(new char[] { '/' });
                            using (StreamReader sr = new StreamReader(WebRequest.Create(srcFile).GetResponse().GetResponseStream(), Encoding.UTF8))
                            {
                                var tmp = sr.ReadToEnd();
                                if (compress)
                                {
                                    try
                                    {
                                        tmp = CompressCss(tmp);
                                    }
                                    catch (System.Exception ex)
                                    {

                                        if (isAjax)
                                        {
                                            txt = "alert('请求" + srcFile + "失败 - " + ex.Message + "。');";
                                        }
                                        else
                                        {
                                            txt = "<script language=javascript>alert('请求" + srcFile + "失败 - " + ex.Message + "。');</script>";
                                        }
                                    }
                                }
                                txt = tmp;
                            }
                        }
                        else
                        {
                            // Same local path construction and IsInsideFolder check as the
                            // single-file readers. A missing or outside file produces a "not
                            // found" alert entry rather than being skipped.
                            var filePath = Path.Combine(uiHost.Replace("\\", "/").TrimEnd(new char[] { '/' }), srcFile.TrimStart(new char[] { '/' }).Split(new char[] { '?' })[0]);
                            if (IsInsideFolder(uiHost, filePath) && File.Exists(filePath))
                            {
                                string tmp = File.ReadAllText(filePath, Encoding.UTF8);
                                if (compress)
                                {
                                    try
                                    {
                                        tmp = CompressCss(tmp);
                                    }
                                    catch (System.Exception ex)
                                    {

                                        if (isAjax)
                                        {
                                            txt = "alert('请求" + srcFile + "失败 - " + ex.Message + "。');";
                                        }
                                        else
                                        {
                                            txt = "<script language=javascript>alert('请求" + srcFile + "失败 - " + ex.Message + "。');</script>";
                                        }
                                    }
                                }
                                txt = tmp;
                            }
                            else
                            {
                                // The not-found alert is a bare statement for Ajax requests and a
                                // script element otherwise, matching how the response will be
                                // interpreted.
                                if (isAjax)
                                {
                                    txt = "alert('请求" + srcFile + "失败 - 不存在。');";
                                }
                                else
                                {
                                    txt = "<script language=javascript>alert('请求" + srcFile + "失败 - 不存在。');</script>";
                                }
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // An error in this file's fetch becomes alert text for this entry only;
                        // the loop continues with the next file.
                        if (isAjax)
                        {
                            txt = "alert('请求" + srcFile + "失败 - " + ex.Message + "');";
                        }
                        else
                        {
                            txt = "<script language=javascript>alert('请求" + srcFile + "失败 - " + ex.Message + "');</script>";
                        }
                    }
                }
                // Exactly one entry is added per file, whatever branch ran, which keeps the output
                // aligned with the input list.
                result.Add(txt);
            }
            return result.ToArray();
        }

        /// <summary> 
        /// 压缩JS 
        /// </summary> 
        /// <param name="isAjax"></param>
        /// <param name="uiHost"></param>
        /// <param name="compress"></param>
        /// <param name="files">[]</param> 
        /// <returns></returns>
        public string[] CompressJs(bool isAjax,string uiHost, bool compress, params string[] files)
        {
            // The script counterpart of the CSS batch reader. It has the same source choice, the
            // same one-entry-per-file ordering and the same alert text for failures, but
            // minification goes through the single-string CompressJs overload.
            List<string> result = new List<string>();
            foreach (string file in files)
            {
                string txt = "";
                string srcFile = file;
                //支持网络
                if (srcFile.ToLower().StartsWith("http://") || srcFile.ToLower().StartsWith("https://"))
                {
                    try
                    {
                        using (StreamReader sr = new StreamReader(WebRequest.Create(srcFile).GetResponse().GetResponseStream(), Encoding.UTF8))
                        {
                            string tmp = sr.ReadToEnd();
                            // With compress off, the fetched script is returned as is;
                            // ObrorenPathMap passes includePolyfill here, so scripts under
                            // "plugin/" are served unminified.
                            if (compress)
                            {
                                try
                                {
                                    tmp = CompressJs(tmp);
                                }
                                catch (System.Exception ex)
                                {
                                    // If minification throws, the unminified script is kept,
                                    // trailing semicolons are trimmed, and an alert reporting the
                                    // file and error is appended.
                                    if (isAjax)
                                    {
                                        tmp = tmp.TrimEnd(new char[] { ';' }) + "alert('请求" + srcFile + "失败 - " + ex.Message + "');";
                                    }
                                    else
                                    {
                                        tmp = tmp.TrimEnd(new char[] { ';' }) + "<script language=javascript>alert('请求" + srcFile + "失败 - " + ex.Message + "');</script>";
                                    }
                                }
                            }
                            txt = tmp;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        if (isAjax)
                        {
                            txt = "alert('请求" + srcFile + "失败 - " + ex.Message + "');";
                        }
                        else
                        {
                            txt = "<script language=javascript>alert('请求" + srcFile + "失败 - " + ex.Message + "');</script>";
                        }
                    }
                }
                else
                {
                    try
                    {
                        if (uiHost.ToLower().StartsWith("http://") || uiHost.ToLower().StartsWith("https://"))
                        {
                            // The remote uiHost join is the same as in the CSS reader: dots and
                            // leading slashes are trimmed, and a single slash is inserted after
                            // uiHost without its trailing slash.
                            srcFile = uiHost.TrimEnd('/') + "/" + srcFile.Trim(new char[] { '.' }).TrimStart(new char[] { '/' });
                            using (StreamReader sr = new StreamReader(WebRequest.Create(srcFile).GetResponse().GetResponseStream(), Encoding.UTF8))
                            {
                                var tmp = sr.ReadToEnd();
                                if (compress)
                                {
                                    try
                                    {
                                        tmp = CompressJs(tmp);
                                    }
                                    catch (System.Exception ex)
                                    {
                                        if (isAjax)
                                        {
                                            tmp = tmp.TrimEnd(new char[] { ';' }) + ";alert('请求" + srcFile + "失败 - " + ex.Message + "');";
                                        }
                                        else
                                        {
                                            tmp = tmp.TrimEnd(new char[] { ';' }) + "<script language=javascript>alert('请求" + srcFile + "失败 - " + ex.Message + "');</script>";
                                        }
                                    }
                                }
                                txt = tmp;
                            }
                        }
                        else
                        {
                            // The local path keeps only the part before '?', so versioned names
                            // such as "control/Grid.js?v=..&t=.." from ObrorenPathMap read the
                            // plain file from disk.
                            var filePath = Path.Combine(uiHost.Replace("\\", "/").TrimEnd(new char[] { '/' }), srcFile.TrimStart(new char[] { '/' }).Split(new char[] { '?' })[0]);
                            if (IsInsideFolder(uiHost, filePath) && File.Exists(filePath))
                            {
                                var tmp = File.ReadAllText(filePath, Encoding.UTF8);
                                if (compress)
                                {
                                    try
                                    {
                                        tmp = CompressJs(tmp);
                                    }
                                    catch (System.Exception ex)
                                    {
                                        if (isAjax)
                                        {
                                            tmp = tmp.TrimEnd(new char[] { ';' }) + "alert('请求" + srcFile + "失败 - " + ex.Message + "');";
                                        }
                                        else
                                        {
                                            tmp = tmp.TrimEnd(new char[] { ';' }) + "<script language=javascript>alert('请求" + srcFile + "失败 - " + ex.Message + "');</script>";
                                        }
                                    }
                                }
                                txt = tmp;
                            }
                            else
                            {
                                // A missing or outside file yields an alert statement that is
                                // concatenated into the bundle in place of that file's code.
                                if (isAjax)
                                {
                                    txt = "alert('请求" + srcFile + "失败 - 不存在。');";
                                }
                                else
                                {

                                    txt = "<script language=javascript>alert('请求" + srcFile + "失败 - 不存在。');</script>";
                                }
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Errors from URL building, the network or disk I/O in this branch become
                        // an alert entry for this file alone.
                        if (isAjax)
                        {
                            txt = "alert('请求" + srcFile + "失败 - " + ex.Message + "');";
                        }
                        else
                        {
                            txt = "<script language=javascript>alert('请求" + srcFile + "失败 - " + ex.Message + "');</script>";
                        }
                    }
                }
                result.Add(txt);
            }
            return result.ToArray();
        }
        /// <summary>
        /// WebPath映射
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sourceHost"></param>
        public void WebPathMap(HttpContext context, string sourceHost)
        {
            // Uses the request's raw URL both as the path that selects the content type and as the
            // single file to fetch, with compression on.
            WebPathMap(context, sourceHost, context.Request.RawUrl, true, context.Request.RawUrl);
        }

        /// <summary>
        /// WebPath映射
        /// </summary>
        /// <param name="context"></param>
        public void WebPathMap(HttpContext context)
        {
            // Same as the overload above but reads from the configured SourceHost.
            WebPathMap(context, this.SourceHost, context.Request.RawUrl, true, context.Request.RawUrl);
        }
        /// <summary>
        /// WebPath映射
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sourceHost"></param>
        /// <param name="url"></param>
        /// <param name="compress"></param>
        public void WebPathMap(HttpContext context, string sourceHost,string url, bool compress)
        {
            // The url doubles as the file list, so the path that picks the content type is also
            // the one fetched.
            WebPathMap(context, sourceHost, url, compress, url);
        }

        /// <summary>
        /// WebPath映射
        /// </summary>
        /// <param name="context"></param>
        /// <param name="url"></param>
        /// <param name="compress"></param>
        public void WebPathMap(HttpContext context, string url, bool compress)
        {
            // Uses the configured SourceHost, and the url serves as both the type selector and the
            // only file.
            WebPathMap(context, this.SourceHost, url, compress, url);
        }

        /// <summary>
        /// WebPath映射
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sourceHost"></param>
        /// <param name="requestUrl"></param>
        /// <param name="compress"></param>
        /// <param name="files"></param>
        public void WebPathMap(HttpContext context, string sourceHost, string requestUrl, bool compress, params string[] files)
        {
            // With nothing to fetch, the request is completed without setting a content type,
            // cache headers or a body.
            if (files.Length == 0)
            {
                // CompleteRequest does not stop the running code, so this return is what keeps the
                // rest of the method from writing.
                context.ApplicationInstance.CompleteRequest();
                return;
            }
            context.Response.Cache.SetCacheability(HttpCacheability.Public);
            // In debug the response expires at once; otherwise public caches may keep it for 30
            // days.
            context.Response.Cache.SetExpires(this.IsDebug ? DateTime.Now : DateTime.Now.AddDays(30));
            // The content type comes from requestUrl, lowercased and without its query, not from
            // the files. For example "/app/Main.JS?v=2" becomes "/app/main.js" and takes the
            // script branch, even when files points elsewhere.
            string f = requestUrl.ToLower().Split(new char[] { '?' })[0];
            if (f.EndsWith(".js"))
            {
                context.Response.ContentType = "application/javascript";
                // All files are read in order and optionally minified. Each is written with its
                // trailing semicolons collapsed to exactly one, so the concatenated scripts stay
                // separate statements.
                string[] jss = this.CompressJs(context.Request.IsAjaxRequest(), sourceHost, compress, files);
                foreach (string tmpjs in jss)
                {
                    context.Response.Write(tmpjs.TrimEnd(new char[] { ';' }) + ";");
                }
                context.ApplicationInstance.CompleteRequest();
            }
            else if (f.EndsWith(".css"))
            {
                context.Response.ContentType = "text/css";
                string[] cs = this.CompressCss(context.Request.IsAjaxRequest(), sourceHost, compress, files);
                foreach (string tmpcs in cs)
                {
                    context.Response.Write(tmpcs);
                }
                context.ApplicationInstance.CompleteRequest();
            }
            else
            {
                // PictureExt returns an empty value for paths with no listed extension, so the
                // test uses IsNullOrEmpty. Only files[0] is served as an image, and its content
                // type is "image/" plus the extension, for example "image/jpg".
                string ext = this.PictureExt(f);
                if (!string.IsNullOrEmpty(ext))
                {
                    byte[] imgbytes = this.RequestFileBytes(false, sourceHost, files[0]);
                    if (imgbytes != null && imgbytes.Length > 0)
                    {
                        context.Response.ContentType = "image/" + ext;
                        context.Response.BinaryWrite(imgbytes);
                        context.ApplicationInstance.CompleteRequest();
                    }
                    else
                    {
                        // A null or empty byte result, from a failed fetch or a missing file,
                        // becomes a 404 with no body.
                        context.Response.StatusCode = 404;
                        context.ApplicationInstance.CompleteRequest();
                    }
                }
                else
                {
                    // Everything else is sent as UTF-8 HTML from files[0]. A failed fetch shows up
                    // as a script-tag alert in the body with a 200 status, because
                    // RequestFileContent returns text rather than throwing.
                    context.Response.ContentType = "text/html;charset=utf-8";
                    var debugStr = RequestFileContent(false, sourceHost, files[0]);
                    context.Response.Write(debugStr);
                    context.ApplicationInstance.CompleteRequest();
                }

            }
        }

        /// <summary>
        /// WebPath映射
        /// </summary>
        /// <param name="context"></param>
        /// <param name="requestUrl"></param>
        /// <param name="compress"></param>
        /// <param name="files"></param>
        public void WebPathMap(HttpContext context,  string requestUrl, bool compress, params string[] files)
        {
            // Uses the configured SourceHost.
            WebPathMap(context, this.SourceHost, requestUrl, compress, files);
        }

        /// <summary>
        /// 读取Web框架Index
        /// </summary>
        /// <param name="context"></param>
        /// <param name="obrorenVersion"></param>
        /// <param name="appJs">应用程序的js</param>
        /// <param name="exJs">扩展的js</param>
        /// <param name="css"></param>
        public void WebIndex(HttpContext context, string obrorenVersion, string appJs, string exJs, params string[] css)
        {
            // Delegates with a fixed framework host and the "Blue" skin; all other arguments pass
            // through unchanged.
            WebIndex(context, "//js.webui-cdn.example/", "Blue", obrorenVersion, appJs, exJs, css);
        }
       
        public void WebIndex(HttpContext context, string obrorenHost,string skin, string obrorenVersion, string appJs, string exJs, params string[] css)
        {
            // Builds the page from tags alone. The framework files are referenced by URL rather
            // than inlined, so the browser fetches them separately.
            context.Response.ContentType = "text/html;charset=utf-8";
            context.Response.Cache.SetCacheability(HttpCacheability.Public);
            context.Response.Cache.SetExpires(this.IsDebug ? DateTime.Now : DateTime.Now.AddDays(30));
            context.Response.Write("<!-- this html page is builded by peltarex AI coding at " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " -->");
            context.Response.Write("<!DOCTYPE html>");
            context.Response.Write("<meta http-equiv= \"Content-Type\" content = \"text/html;charset=utf-8\" >");
            WriteLinkFiles(context, obrorenHost.TrimEnd(new char[] { '/' }) + "/resources/css/Torlador.css?t=" + obrorenVersion, obrorenHost.TrimEnd(new char[] { '/' }) + "/resources/css/"+ skin + ".css?t=" + obrorenVersion);
            // The framework script URL carries both the version and ServicesContainer.ProjectId as
            // appid, so that the script request identifies the project.
            WriteScriptFiles(context, obrorenHost.TrimEnd(new char[] { '/' }) + "/Torlador-all.js?t="+ obrorenVersion + "&appid=" + ServicesContainer.ProjectId);
            // Caller stylesheets come after the framework's. Then the optional exJs is written,
            // and appJs is written last, so the browser runs appJs only after the framework and
            // extension scripts.
            foreach (var s in css)
            {
                WriteLinkFiles(context, s);
            }
            if (!string.IsNullOrEmpty(exJs))
            {
                // Leading slashes are removed from exJs and appJs, so both are written as paths
                // relative to the page's location.
                WriteScriptFiles(context, exJs.TrimStart(new char[] { '/' }));
            }
            WriteScriptFiles(context, appJs.TrimStart(new char[] { '/' }));
            context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Redjs映射
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sourceHost"></param>
        /// <param name="url"></param>
        /// <param name="urlEn"></param>
        public void ObrorenPathMap(HttpContext context, string sourceHost, string url, string domainName = "localhost", bool urlEn = true)
        {
            // uiHost is sourceHost with exactly one trailing slash and serves the framework files,
            // while config.js below is read against sourceHost as passed.
            string uiHost = sourceHost.TrimEnd(new char[] { '/' }) + "/";
            string jsHomePath = context.Request.Url.AbsoluteUri;
            jsHomePath = jsHomePath.Split(new char[] { '?' })[0];
            jsHomePath = jsHomePath.Replace(context.Request.Path, "");

            jsHomePath = jsHomePath.Trim(new char[] { '/' }) + (urlEn ? "/?" : "/");

            // includePolyfill starts true and turns false when url begins with any prefix in skip,
            // here only "plugin/". The flag is then passed as the compress argument, so plugin
            // files are served unminified.
            string[] skip = new string[] { ("plugin/") };
            bool includePolyfill = true;
            foreach (string i in skip)
            {
                if (url.StartsWith(i))
                {
                    includePolyfill = false;
                    break;
                }
            }

            context.Response.Cache.SetCacheability(HttpCacheability.Public);
            // The lowercased path without its query decides the branch; url itself, with its
            // original case and query, is what gets fetched.
            string f = url.ToLower().Split(new char[] { '?' })[0];

            if (f.EndsWith(".js"))
            {
                // The file-list service is taken from ServicesContainer, with a new
                // JsFileListService passed in, and it maps the requested path to the files that
                // make up its bundle.
                IJsFileListService jslistService = ServicesContainer.GetService<IJsFileListService>(new JsFileListService());
                context.Response.ContentType = "application/javascript";
                // torlador.js is served with a prefix that creates window.Torlador if needed and
                // sets __isAgentHost and __jsHomePath before the file's own code. Response.End
                // then finishes the request.
                if (f.EndsWith("torlador.js"))
                {
                    var rsdjs = this.CompressJs(context.Request.IsAjaxRequest(),uiHost,includePolyfill,url);
                    context.Response.Write("window.Torlador=window.Torlador||{};Torlador.__isAgentHost=" + (urlEn ? "true" : "false") + ";Torlador.__jsHomePath= '" + jsHomePath + "';" + rsdjs[0]);
                    context.Response.End();
                    return;
                }
                else
                {
                    // For other scripts the list service is asked for the bundle's files. An empty
                    // list skips the bundle and falls through to the wxapp check and the
                    // single-file branch below.
                    var files = jslistService.GetFiles(f);
                    if (files.Length > 0)
                    {
                        ObrorenConfig obrorenConfig = null;
                        // config.js is requested with the current timestamp as v, so each bundle
                        // request asks for a fresh copy. It is read from sourceHost with
                        // compression on.
                        string[] confs = new string[] {
                            ("config.js?v=" + DateTime.Now.ToLongTimeStamp().ToString())
                        };
                        var txts = this.CompressJs(context.Request.IsAjaxRequest(), sourceHost, true, confs);
                        // The batch reader returns one entry for the one config file, and that
                        // entry may be alert text if the fetch failed. Whatever it holds is what
                        // ObrorenConfig parses.
                        if (txts.Length > 0)
                        {
                            obrorenConfig = new ObrorenConfig(txts[0]);
                        }
                        if (obrorenConfig == null)
                        {
                            context.Response.StatusCode = 404;
                            context.Response.End();
                            return;
                        }

                        // A url with a query is treated as versioned: 30-day expiry,
                        // Response.Expires of 43200 minutes (30 × 24 × 60), and Last-Modified from
                        // the config's ReleaseTime. Without a query, caching is turned off and the
                        // response expires immediately.
                        if (url.Contains("?"))
                        {
                            context.Response.Cache.SetExpires(DateTime.Now.AddDays(30));
                            context.Response.Expires = 43200;
                            context.Response.AddHeader("Last-Modified", obrorenConfig.ReleaseTime.ToString("yyyy-MM-dd HH:mm:ss ffffff"));
                        }
                        else
                        {
                            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
                            context.Response.Cache.SetExpires(DateTime.Now);
                            context.Response.Expires = 0;
                        }

                        // The stamps and the version are captured once, so every file in the
                        // bundle carries the same v and t values and __buildStartTime marks the
                        // start of assembly.
                        string buildStartTime = (DateTime.Now.ToLongTimeStamp()).ToString();
                        string version = obrorenConfig.Version;
                        string releaseTime = obrorenConfig.ReleaseTime.ToLongTimeStamp().ToString();


                        //1 主类程序文件
                        List<string> tmps = new List<string>();
                        foreach (string a in files)
                        {
                            // Chart and RichTextBox are left out of this bundle. Both sides are
                            // lowercased, so the exclusion ignores the case of the listed names.
                            if ((a.ToLower() == "control/Chart.js".ToLower() || a.ToLower() == "control/RichTextBox.js".ToLower()))
                            {
                                continue;
                            }
                            // Each entry becomes a path such as
                            // "control/Grid.js?v=<Version>&t=<release stamp>". The local reader
                            // cuts the query off, while a remote uiHost receives it.
                            tmps.Add(a.Trim() + "?v=" + version + "&t=" + releaseTime);
                        }
                        // The bundle files are read against uiHost, with includePolyfill deciding
                        // minification, and they come back in list order.
                        var txtss = this.CompressJs(context.Request.IsAjaxRequest(), uiHost, includePolyfill, tmps.ToArray());
                        context.Response.Write("window.Torlador=window.Torlador||{};");
                        {
                            // appid is read from the query string and escaped with
                            // JavaScriptStringEncode before it is placed in a single-quoted script
                            // literal.
                            var __appId = context.Request.QueryString["appid"];
                            context.Response.Write("window.Torlador.__isAgentHost=" + (urlEn ? "true" : "false") + ";");
                            context.Response.Write("window.Torlador.__jsHomePath= '" + jsHomePath + "';");
                            context.Response.Write("window.Torlador.__appId= '" + HttpUtility.JavaScriptStringEncode(__appId) + "';");
                            context.Response.Write("window.Torlador.__requestUrl='" + (context.Request.Url != null ? context.Request.Url.AbsoluteUri : "") + "';");
                            context.Response.Write("window.Torlador.__refererHost='" + (context.Request.UrlReferrer != null ? context.Request.UrlReferrer.AbsoluteUri : "") + "';");
                            // Build start and end stamps come from the server clock, and load
                            // start and end come from the browser's clock when the script runs.
                            // Together they bracket the config and the bundled files.
                            context.Response.Write("window.Torlador.__buildStartTime=" + buildStartTime + ";");
                            context.Response.Write("window.Torlador.__loadStartTime= new Date().getTime();");
                            //2 配置文件
                            context.Response.Write((obrorenConfig.Script).TrimEnd(new char[] { ';' }) + ";");
                            foreach (string a in txtss)
                            {
                                context.Response.Write((a).TrimEnd(new char[] { ';' }) + ";");
                            }
                            // The end stamp is taken after all files have been read, so its
                            // difference from __buildStartTime covers the config and bundle
                            // fetches.
                            context.Response.Write("window.Torlador.__buildEndTime=" + DateTime.Now.ToLongTimeStamp().ToString() + ";");
                            context.Response.Write("window.Torlador.__loadEndTime= new Date().getTime();");
                            context.Response.End();
                            return;
                        }
                    }
                }
                // Reached when the list service gave no files for this path. This branch writes a
                // module: it exports wx.torlador when that is already set, and otherwise builds
                // Torlador from wxApp/Torlador.js, the config and wxApp/Adapter.js before
                // exporting it.
                if (f.EndsWith("torlador-wxapp.js"))
                {
                    ObrorenConfig obrorenConfig = null;
                    string[] confs = new string[] {
                            ("config.js?v=" + DateTime.Now.ToLongTimeStamp().ToString())
                        };
                    var txts = this.CompressJs(context.Request.IsAjaxRequest(), sourceHost, true, confs);
                    if (txts.Length > 0)
                    {
                        obrorenConfig = new ObrorenConfig(txts[0]);
                    }
                    if (obrorenConfig == null)
                    {
                        context.Response.StatusCode = 404;
                        context.Response.End();
                        return;
                    }

                    // Same cache policy as the bundle branch: versioned URLs with a query are
                    // cached for 30 days, and other URLs are not cached.
                    if (url.Contains("?"))
                    {
                        context.Response.Cache.SetExpires(DateTime.Now.AddDays(30));
                        context.Response.Expires = 43200;
                        context.Response.AddHeader("Last-Modified", obrorenConfig.ReleaseTime.ToString("yyyy-MM-dd HH:mm:ss ffffff"));
                    }
                    else
                    {
                        context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
                        context.Response.Cache.SetExpires(DateTime.Now);
                        context.Response.Expires = 0;
                    }

                    string buildStartTime = (DateTime.Now.ToLongTimeStamp()).ToString();
                    string version = obrorenConfig.Version;
                    string releaseTime = obrorenConfig.ReleaseTime.ToLongTimeStamp().ToString();

                    string[] files = new string[] {
                            "wxApp/Torlador.js",

                        };

                    string[] files_a = new string[] {
                            "wxApp/Adapter.js",

                      };

                    List<string> tmps = new List<string>();
                    foreach (string a in files)
                    {
                        tmps.Add(a.Trim() + "?v=" + version + "&t=" + releaseTime);
                    }
                    var txtss = this.CompressJs(context.Request.IsAjaxRequest(), uiHost, includePolyfill, tmps.ToArray());
                    foreach (string a in txtss)
                    {
                        context.Response.Write((a).TrimEnd(new char[] { ';' }) + ";");
                    }
                    // The code written from here up to the closing "}" in the last write runs only
                    // when wx.torlador is not yet set.
                    context.Response.Write("if(wx.torlador){module.exports=wx.torlador;}else{");
                    context.Response.Write("Torlador.__isAgentHost=" + (urlEn ? "true" : "false") + ";");
                    context.Response.Write("Torlador.__buildStartTime=" + buildStartTime + ";");
                    context.Response.Write("Torlador.__loadStartTime= new Date().getTime();");
                    // getApp from the surrounding script scope is stored on Torlador, and Torlador
                    // is stored on wx.torlador, so the next load takes the guard's first branch.
                    context.Response.Write("Torlador.getApp = getApp;");
                    context.Response.Write("wx.torlador = Torlador;");
                    //2 配置文件
                    context.Response.Write((obrorenConfig.Script).TrimEnd(new char[] { ';' }) + ";");

                    List<string> tmps2 = new List<string>();
                    tmps.Clear();
                    foreach (string a in tmps2)
                    {
                        tmps.Add(a.Trim() + "?v=" + version + "&t=" + releaseTime);
                    }
                    foreach (string a in this.CompressJs(context.Request.IsAjaxRequest(), uiHost, includePolyfill, tmps.ToArray()))
                    {
                        context.Response.Write("<script language=\"javascript\" type=\"text/javascript\">" + (a).TrimEnd(new char[] { ';' }) + ";</script>");
                    }
                    context.Response.Write("Torlador.__buildEndTime=" + DateTime.Now.ToLongTimeStamp().ToString() + ";");
                    context.Response.Write("Torlador.__loadEndTime= new Date().getTime();");

                    // tmps is cleared and refilled, so the adapter is read with the same version
                    // and release stamp as the framework file.
                    tmps.Clear();
                    foreach (string a in files_a)
                    {
                        tmps.Add(a.Trim() + "?v=" + version + "&t=" + releaseTime);
                    }
                    foreach (string a in this.CompressJs(context.Request.IsAjaxRequest(), uiHost, includePolyfill, tmps.ToArray()))
                    {
                        context.Response.Write((a).TrimEnd(new char[] { ';' }) + ";");
                    }
                    // Closes the else block opened by the guard and exports the Torlador just
                    // built.
                    context.Response.Write("module.exports=Torlador;}");
                    context.Response.End();
                }
                else
                {
                    // Any other script is read on its own against uiHost. includePolyfill serves
                    // as the compress flag, and its single entry is written unchanged.
                    var txts = this.CompressJs(context.Request.IsAjaxRequest(), uiHost, includePolyfill, url);
                    context.Response.Write(txts[0]);
                    context.Response.End();
                }

            }
            else if (f.EndsWith(".css"))
            {
                // A stylesheet is read as a single file against uiHost, again with includePolyfill
                // as the compress flag.
                context.Response.ContentType = "text/css";
                 var txts = this.CompressCss(context.Request.IsAjaxRequest(), uiHost, includePolyfill, url);
                context.Response.Write(txts[0]);
                context.Response.End();
            }
            else
            {
                // Images are read as bytes against uiHost. An empty result becomes a 404, and both
                // outcomes end the response.
                string ext = this.PictureExt(f);
                if (!string.IsNullOrEmpty(ext))
                {
                    byte[] imgbytes = this.RequestFileBytes(false, uiHost, url);
                    if (imgbytes != null && imgbytes.Length > 0)
                    {
                        context.Response.ContentType = "image/" + ext;
                        context.Response.BinaryWrite(imgbytes);
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                    context.Response.End();
                }
                else
                {
                    // Other paths are served as UTF-8 HTML, with any failure shown as a script-tag
                    // alert in the body.
                    context.Response.ContentType = "text/html;charset=utf-8";
                    var debugStr = this.RequestFileContent(false, uiHost, url);
                    context.Response.Write(debugStr);
                    context.Response.End();

                }
            }
        }

        public void ObrorenPathMap(HttpContext context,  string url, string domainName = "localhost", bool urlEn = true)
        {
            // Uses the configured SourceHost for both the framework files and config.js.
            ObrorenPathMap(context,this.SourceHost,url, domainName, urlEn);
        }
        /// <summary>
        /// 是否图片后缀
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public string PictureExt(string file)
        {
            // Returns the first extension in _fileFilter that the path ends with, without its dot;
            // "x.jpg" fails ".jpeg" and ".gif" and then matches "jpg". The test is case-sensitive,
            // so callers pass a lowercased path. A path with no listed extension still matches the
            // final empty entry, since every string ends with "", and gets an empty string.
            string result = null;
            foreach (var f in _fileFilter)
            {
                if (file.EndsWith(f))
                {
                    result = f.Trim(new char[] { '.' });
                    break;
                }
            }
            return result;
        }

        /// <summary> 
        /// 压缩Css
        /// 修正了CompressCss造成的alert错误 
        /// 去掉了url(..\*.ttf)的Url, 
        /// 将class中最后一个属性后的;号去掉了
        /// </summary> 
        /// <param name="css"></param> 
        /// <returns></returns>
        public string CompressCss(string css)
        {
            // Returns the input unchanged if the compress service throws. The error is reported
            // under W2020 together with the original CSS, so a minifier failure never loses the
            // stylesheet.
            string result = css;
            try
            {
                result = this.compressService.CompressCss(css);

            }
            catch (System.Exception ex)
            {
                ExtendMethods.SubmitError(ErrorCodes.W2020, OperationType.MethodInvoke, ex.ToString(), css);
            }
            return result;
        }

        /// <summary> 
        ///压缩JS
        ///修正了CompressJs造成的alert错误 
        /// </summary> 
        /// <param name="js"></param> 
        /// <returns></returns>
        public string CompressJs(string js)
        {
            // Returns the input script unchanged if the compress service throws, after reporting
            // W2016 with the original code.
            string result = js;
            try
            {
                result = this.compressService.CompressJs(js);
            }
            catch (System.Exception ex)
            {
                ExtendMethods.SubmitError(ErrorCodes.W2016, OperationType.MethodInvoke, ex.ToString(), js);
            }
            return result;
        }

        public void WriteJavaScript(HttpContext context, params string[] jsCodeList)
        {
            // Wraps each code string in its own script element and writes them all in one
            // Response.Write. The code is inserted as given, without escaping.
            StringBuilder result = new StringBuilder();
            foreach (string jsCode in jsCodeList)
            {
                result.Append("<script language=javascript>" + jsCode + "</script>");
            }
            context.Response.Write(result.ToString());
        }

        public void WriteJavaScriptEx(HttpContext context,string uiHost, string jsFile,string exJs="", ExJsPositionTypes type= ExJsPositionTypes.End)
        {
            // jsFile is read and minified through the batch reader. exJs is prepended for Start,
            // appended for End (the default) and ignored for any other value; in every case the
            // result goes inside a single script element.
            var txts = this.CompressJs(context.Request.IsAjaxRequest(),uiHost, true, jsFile);
            switch (type)
            {
                case ExJsPositionTypes.Start:
                    WriteJavaScript(context, new string[] { (exJs) + txts[0] });
                    break;
                case ExJsPositionTypes.End:
                    WriteJavaScript(context, new string[] { txts[0] + (exJs) });
                    break;
                default:
                    WriteJavaScript(context, new string[] { txts[0] });
                    break;
            }
        }

        /// <summary>
        /// 写入JS
        /// </summary>
        /// <param name="context"></param>
        /// <param name="uiHost"></param>
        /// <param name="files"></param>
        public void WriteJavaScript(HttpContext context,string uiHost, params string[] files)
        {
            // Reads and minifies each file, then wraps each result in its own script element, in
            // file order.
            var txts = this.CompressJs(context.Request.IsAjaxRequest(), uiHost, true, files);
            WriteJavaScript(context, txts);
        }

        public void WriteScriptFiles(HttpContext context, params string[] files)
        {
            // Delegates with the default script type.
            WriteScriptFiles(context, files, "text/javascript");
        }
        public void WriteScriptFiles(HttpContext context, string[] files, string type = "text/javascript")
        {

            // Writes one external script element per entry, with the value inserted into src as
            // given; because the elements are written in order, they also load in order.
            foreach (string file in files)
            {
                context.Response.Write("<script type=\"text/javascript\" src=\"" + file + "\"></script>");

            }

        }

        /// <summary>
        /// 写入CSS
        /// </summary>
        /// <param name="context"></param>
        /// <param name="uiHost"></param>
        /// <param name="files"></param>
        public void WriteCss(HttpContext context, string uiHost, params string[] files)
        {
            // Reads and minifies each file, then writes each result in its own style element, in
            // file order.
            var txts = this.CompressCss(context.Request.IsAjaxRequest(), uiHost, true, files);
            foreach (var cssTxt in txts)
            {
                context.Response.Write("<style>" + cssTxt + "</style>");
            }

        }
        public void WriteCss(HttpContext context, string css)
        {
            StringBuilder result = new StringBuilder();
            // Minifies inline CSS through the single-string overload, which falls back to the
            // original text on error, and wraps it in one style element.
            result.Append("<style>" + this.CompressCss(css) + "</style>");
            context.Response.Write(result.ToString());
        }

        public void WriteLinkFiles(HttpContext context, params string[] files)
        {
            // Delegates with the "stylesheet" relation.
            WriteLinkFiles(context, files, "stylesheet");
        }
        public void WriteLinkFiles(HttpContext context, string[] files, string rel = "stylesheet")
        {
            foreach (string file in files)
            {
                // Writes one stylesheet link per entry, with the value inserted into href as
                // given.
                context.Response.Write("<link type=\"text/css\" rel=\"stylesheet\" href=\"" + file + "\" />");

            }
        }
        public void WriteMessage(string msg, bool back = false, bool end = false)
        {
            // Uses HttpContext.Current rather than a passed context, so it must be called on a
            // thread that is serving a request.
            HttpContext context = HttpContext.Current;
            // Single quotes and CRLF pairs are removed so that the message fits on one line inside
            // the single-quoted alert literal; "can't\r\nsave" becomes "cantsave".
            msg = msg.Replace("'", "");
            msg = msg.Replace("\r\n", "");
            // An empty message writes no alert, but back and end are still applied.
            if (msg != "" && msg != null)
            {
                context.Response.Write("<script language=javascript>alert('" + msg + "');</script>");
            }
            if (back)
            {
                // history.back() is written after the alert, so the user sees the message before
                // the browser returns to the previous page.
                context.Response.Write("<script language=javascript>history.back();</script>");
            }
            if (end)
            {
                // CompleteRequest skips the remaining pipeline events, but the calling code keeps
                // running after this method returns.
                context.ApplicationInstance.CompleteRequest();
            }
        }
        public void CloseWindow()
        {
            HttpContext context = HttpContext.Current;
            // Writes a script that closes the browser window and then completes the request.
            WriteJavaScript(context, new string[] { "window.close();" });
            context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// 获得不含不规则HTML代码
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public string GetSafeHtml(string val)
        {
            // Null or empty input returns an empty string before any regex runs.
            if (string.IsNullOrEmpty(val))
            {
                return string.Empty;
            }
            string s = val;

            // reg_properties keeps only the tag name and drops everything from the first space to
            // the closing bracket: "<a href='x'>" becomes "<a>". A tag with no space, such as
            // "<p>", does not match and stays as it is.
            Regex reg_properties = new Regex("<([^>]+?)( [^>]+)>");
            // reg_error then removes empty elements such as "<b></b>". The opening name may not
            // contain '>', '^' or '/', and the closing tag need not match it, so "<b></i>" is
            // removed too.
            Regex reg_error = new Regex("<[^>^/]+></[^>]+>");
            var s2 = reg_properties.Replace(s, "<$1>");
            return reg_error.Replace(s2, "");
        }

        #endregion

        #region Service Implements
        /// <summary>
        /// One CompressService per WebUIService instance, used by both single-string compress
        /// overloads.
        /// </summary>
        private CompressService compressService = new CompressService();

        /// <summary>
        /// Resolves both paths to absolute form and checks that the file lies under the folder,
        /// ignoring case. The root gets a trailing separator, so "ui2/x" does not pass for folder
        /// "ui". An empty uiHost means the process's current directory, and any path error gives
        /// false.
        /// </summary>
        private static bool IsInsideFolder(string uiHost, string filePath)
        {
            try
            {
                string folder = uiHost.Replace("\\", "/").TrimEnd(new char[] { '/' });
                // Relative folders resolve against the process's current directory, so for example
                // a folder of "ui" becomes "<current dir>" + "/ui/" before the comparison.
                string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string full = Path.GetFullPath(filePath);
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Image extensions separated by '|'. Because the source text ends with a separator, Split
        /// adds an empty last entry.
        /// </summary>
        private static string[] _fileFilter = ".jpeg|.gif|.jpg|.png|.bmp|.pic|.tiff|.ico|.iff|.lbm|.mag|.mac|.mpt|.opt|".Split(new char[] { '|' });
        #endregion

       
    }
}
