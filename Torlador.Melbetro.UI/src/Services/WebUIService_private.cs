/*
 * Serves UI resources inside the ASP.NET pipeline: scripts, stylesheets, images and HTML text come
 * from an absolute URL, from a UI host URL, or from a local directory that the path must stay
 * inside, and are written to the response. The three RequestFile methods and the list-based
 * CompressCss and CompressJs all make the same three-way choice of source. Remote failures go to
 * the log or come back as alert script text. The WebPathMap and ObrorenPathMap handlers pick a
 * branch from the lowercased request extension, call those fetchers, set the cache headers and
 * content type, then end the request. WebIndex writes a page shell of link and script tags in a
 * fixed order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Net;
using System.Text;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Web;
using Torlador.Melbetro.UI.Core;

namespace Torlador.Melbetro.UI.Services
{
    /// <summary>
    /// UI服务类，提供静态资源管理、文件请求处理、代码压缩等UI相关服务
    /// </summary>
    public sealed partial class WebUIService : IWebUIService
    {
        /// <summary>
        /// File endings that PictureExt treats as images, checked in this order. The string ends
        /// with '|', so Split leaves a final empty entry. EndsWith("") is true for every string, so
        /// a name with no listed ending gives "" rather than null, and callers test the result with
        /// string.IsNullOrEmpty.
        /// </summary>
        private static string[] _fileFilter = ".jpeg|.gif|.jpg|.png|.bmp|.pic|.tiff|.ico|.iff|.lbm|.mag|.mac|.mpt|.opt|".Split('|');

        /// <summary>
        /// 获取本地文件路径，路径不在资源目录内时返回null
        /// </summary>
        private static string GetLocalFilePath(string uiHost, string filePath)
        {
            var root = uiHost.Replace("\\", "/").TrimEnd('/');
            // Leading slashes and any query string are removed before combining. For example, root
            // "C:/ui" and "/js/a.js?v=3" give "C:/ui/js/a.js". Without TrimStart, Path.Combine
            // would treat "/js/a.js" as rooted and discard the root.
            var path = Path.Combine(root, filePath.TrimStart('/').Split('?')[0]);
            try
            {
                var baseDir = Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                var fullPath = Path.GetFullPath(path);
                // Path.GetFullPath resolves ".." segments, so "/../other.txt" lands outside the
                // root and gives null. The comparison ignores case. When the test passes, the
                // method returns the combined path as built, not fullPath.
                return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase) ? path : null;
            }
            catch (System.Exception)
            {
                // Paths that make GetFullPath throw also give null. File.Exists(null) is false, so
                // callers handle these the same way as a file that does not exist.
                return null;
            }
        }

        /// <summary>
        /// 请求文件并返回字节数组
        /// </summary>
        /// <param name="isAjax">是否为Ajax请求</param>
        /// <param name="uiHost">UI资源主机地址</param>
        /// <param name="file">文件路径</param>
        /// <returns>文件的字节数组，如果文件不存在则返回null</returns>
        public byte[] RequestFileBytes(bool isAjax, string uiHost, string file)
        {
            // Stays null unless a branch reads content. A failed remote fetch and a missing local
            // file therefore both return null, and the image branches of the path handlers answer
            // 404 in that case.
            byte[] jsCode = null;
            string filePath = file;

            // 处理HTTP/HTTPS请求
            if (filePath.ToLower().StartsWith("http://") || filePath.ToLower().StartsWith("https://"))
            {
                // An absolute http or https file path is fetched as given and uiHost is ignored.
                // The scheme test ignores case because both strings are lowercased first.
                try
                {
                    var req = WebRequest.Create(filePath);
                    var resp = req.GetResponse();
                    using (var stream = resp.GetResponseStream())
                    {
                        // Copies the response into memory in 1024-byte chunks, so the content
                        // length need not be known. Read returns 0 at the end, which stops the
                        // loop after a final zero-length Write that adds nothing.
                        MemoryStream buff = new MemoryStream();
                        int length = 1024;
                        var b = new byte[length];
                        while (length > 0)
                        {
                            length = stream.Read(b, 0, 1024);
                            buff.Write(b, 0, length);
                        }
                        buff.Flush();
                        buff.Seek(0, SeekOrigin.Begin);
                        // The buffer is rewound first so that this Read copies every collected
                        // byte into an array of the same length.
                        jsCode = new byte[buff.Length];
                        buff.Read(jsCode, 0, jsCode.Length);
                        stream.Close();
                    }
                }
                catch (System.Exception ex)
                {
                    // The failure is logged under W5003 with the URL and the exception text, and
                    // jsCode stays null.
                    this.LogError(ResultCode.W5003, filePath, ex.ToString());
                }

            }
            // 处理UI主机HTTP请求
            else if (uiHost.ToLower().StartsWith("http://") || uiHost.ToLower().StartsWith("https://"))
            {
                // Reached only when the file path is not absolute and uiHost itself is an http or
                // https URL; the path is appended to the host.
                try
                {
                    //处理相对路径
                    filePath = uiHost + filePath.Trim('.');

                    var req = WebRequest.Create(filePath);
                    var resp = req.GetResponse();
                    using (var stream = resp.GetResponseStream())
                    {
                        MemoryStream buff = new MemoryStream();
                        int length = 1024;
                        var b = new byte[length];
                        while (length > 0)
                        {
                            length = stream.Read(b, 0, 1024);
                            buff.Write(b, 0, length);
                        }
                        buff.Flush();
                        buff.Seek(0, SeekOrigin.Begin);
                        jsCode = new byte[buff.Length];
                        buff.Read(jsCode, 0, jsCode.Length);
                        stream.Close();
                    }
                }
                catch (System.Exception ex)
                {
                    // filePath already holds the combined URL here, so the log names the address
                    // that was actually requested.
                    this.LogError(ResultCode.W5003, filePath, ex.ToString());
                }
            }
            // 处理本地文件
            else
            {
                // Local reads go through GetLocalFilePath. A null result makes File.Exists false,
                // so a path outside the root reads nothing and the method returns null.
                var path = GetLocalFilePath(uiHost, filePath);
                if (File.Exists(path))
                {
                    // FileShare.Read lets other readers open the file at the same time. The whole
                    // file is read with one Read call into an array sized to the file length.
                    using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        jsCode = new byte[fs.Length];
                        fs.Read(jsCode, 0, jsCode.Length);
                        fs.Close();
                    }
                }
            }
            return jsCode;
        }

        /// <summary>
        /// 请求文件并返回流对象
        /// </summary>
        /// <param name="isAjax">是否为Ajax请求</param>
        /// <param name="uiHost">UI资源主机地址</param>
        /// <param name="file">文件路径</param>
        /// <returns>文件的流对象，如果文件不存在则返回null</returns>
        public System.IO.Stream RequestFileStream(bool isAjax, string uiHost, string file)
        {
            // Holds one of three results: the remote response stream unread, a MemoryStream
            // holding a local file's bytes, or null on failure or a missing file. The caller is
            // responsible for disposing the returned stream.
            System.IO.Stream stream = null;
            string filePath = file;

            // 处理HTTP/HTTPS请求
            if (filePath.ToLower().StartsWith("http://") || filePath.ToLower().StartsWith("https://"))
            {
                try
                {
                    var req = WebRequest.Create(filePath);
                    var resp = req.GetResponse();
                    // The response stream is handed back open and unread; the response object
                    // itself is not disposed here.
                    stream = resp.GetResponseStream();
                }
                catch (System.Exception ex)
                {
                    this.LogError(ResultCode.W5003, filePath, ex.ToString());
                }
            }
            else
            {
                // Unlike RequestFileBytes, the UI-host and local branches sit inside this try, so
                // a local read error is logged under W5003 and null is returned.
                try
                {
                    // 处理UI主机HTTP请求
                    if (uiHost.ToLower().StartsWith("http://") || uiHost.ToLower().StartsWith("https://"))
                    {
                        //处理相对路径
                        filePath = uiHost + filePath.Trim('.');

                        var req = WebRequest.Create(filePath);
                        var resp = req.GetResponse();
                        stream = resp.GetResponseStream();
                    }
                    // 处理本地文件
                    else
                    {
                        var path = GetLocalFilePath(uiHost, filePath);
                        if (File.Exists(path))
                        {
                            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                            {
                                byte[] jsCode = new byte[fs.Length];
                                fs.Read(jsCode, 0, jsCode.Length);
                                fs.Close();
                                // The bytes are copied into a MemoryStream so the FileStream can
                                // close before the method returns, while the caller still gets a
                                // readable stream at position 0.
                                stream = new MemoryStream(jsCode);
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    this.LogError(ResultCode.W5003, filePath, ex.ToString());
                }
            }
            return stream;
        }


        /// <summary>
        /// 请求文件并返回内容字符串
        /// </summary>
        /// <param name="isAjax">是否为Ajax请求</param>
        /// <param name="uiHost">UI资源主机地址</param>
        /// <param name="file">文件路径</param>
        /// <returns>文件的内容字符串，如果文件不存在则返回空字符串</returns>
        public string RequestFileContent(bool isAjax, string uiHost, string file)
        {
            // Starts as the empty string. Each path below replaces it, either with text decoded as
            // UTF-8 or with an alert script describing the failure.
            string jsCode = "";
            string filePath = file;

            // 处理HTTP/HTTPS请求
            if (filePath.ToLower().StartsWith("http://") || filePath.ToLower().StartsWith("https://")) 
            {
                try
                {
                    var req = WebRequest.Create(filePath);
                    var resp = req.GetResponse();
                    var stream = resp.GetResponseStream();
                    using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
                    {
                        jsCode = sr.ReadToEnd();
                    }
                }
                catch (System.Exception ex)
                {
                    // Ajax callers get a bare alert statement that can be run as script. Other
                    // callers get the statement wrapped in a script tag, so it runs when written
                    // into an HTML page.
                    if (isAjax)
                    {
                        jsCode = "alert('请求" + filePath + " 失败- " + ex.Message + "');";
                    }
                    else 
                    {
                        jsCode = "<script language=javascript>alert('请求" + filePath + " 失败- " + ex.Message + "');</script>";
                    }
                }
                
            }
            else
            {
                try
                {
                    // 处理UI主机HTTP请求
                    if (uiHost.ToLower().StartsWith("http://") || uiHost.ToLower().StartsWith("https://"))
                    {
                        //处理相对路径
                        filePath = uiHost + filePath.Trim('.');

                        var req = WebRequest.Create(filePath);
                        var resp = req.GetResponse();
                        var stream = resp.GetResponseStream();
                        using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
                        {
                            jsCode = sr.ReadToEnd();
                        }
                    }
                    // 处理本地文件
                    else
                    {
                        var path = GetLocalFilePath(uiHost, filePath);
                        if (File.Exists(path))
                        {
                            // A local file is read as UTF-8 in one call.
                            jsCode = File.ReadAllText(path, Encoding.UTF8);
                        }
                        else
                        {
                            if (isAjax)
                            {
                                // The missing path goes through JavaScriptStringEncode before it
                                // is placed inside the quoted alert text.
                                jsCode = "alert('请求" + HttpUtility.JavaScriptStringEncode(filePath) + "失败 - 不存在。');";
                            }
                            else 
                            {
                                jsCode = "<script language=javascript>alert('请求" + HttpUtility.JavaScriptStringEncode(filePath) + " - 失败- 不存在。');</script>";
                            }

                        }
                    }
                }
                catch (System.Exception ex)
                {
                    if (isAjax)
                    {
                        jsCode = "alert('请求" + filePath + " 失败- " + ex.Message + "');";
                    }
                    else
                    {
                        jsCode = "<script language=javascript>alert('请求" + filePath + " 失败- " + ex.Message + "');</script>";
                    }
                }
            }
            return jsCode;
        }


        /// <summary>
        /// 压缩CSS代码
        /// </summary>
        /// <param name="isAjax">是否为Ajax请求</param>
        /// <param name="uiHost">UI资源主机地址</param>
        /// <param name="compress">是否进行压缩</param>
        /// <param name="files">CSS文件列表</param>
        /// <returns>压缩后的CSS代码数组</returns>
        public string[] CompressCss(bool isAjax, string uiHost, bool compress, params string[] files)
        {
            // Results keep the order of files, and each file adds exactly one entry whether it
            // succeeds or fails. Callers can therefore index by file position, as with css[0] for
            // a one-file call.
            var css = new List<string>();
            foreach (var file in files)
            {
                // This file's contribution: the stylesheet text, minified when compress is true,
                // or an alert script when the fetch or read fails.
                string text = "";
                string filePath = file;

                // 处理HTTP/HTTPS请求
                if (filePath.ToLower().StartsWith("http://") || filePath.ToLower().StartsWith("https://"))
                {
                    try
                    {
                        // An absolute URL is fetched directly and its body is decoded as UTF-8.
                        var req = WebRequest.Create(filePath);
                        var resp = req.GetResponse();
                        var stream = resp.GetResponseStream();
                        using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
                        {
                            var temp = sr.ReadToEnd();
                            if (compress)
                            {
                                try
                                {
                                    // The single-string overload already logs compressor errors
                                    // and returns its input unchanged.
                                    temp = this.CompressCss(temp);
                                }
                                catch (System.Exception ex)
                                {
                                    if (isAjax)
                                    {
                                        text = "alert('请求" + filePath + "失败 - " + ex.Message + "。');";
                                    }
                                    else
                                    {
                                        text = "<script language=javascript>alert('请求" + filePath + "失败 - " + ex.Message + "。');</script>";
                                    }

                                }
                            }
                            text = temp;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        if (isAjax)
                        {
                            text = "alert('请求" + filePath + " 失败- " + ex.Message + "');";
                        }
                        else
                        {
                            text = "<script language=javascript>alert('请求" + filePath + "失败 - " + ex.Message + "');</script>";
                        }
                    }
                }
                else
                {
                    try
                    {
                        // 处理UI主机HTTP请求
                        if (uiHost.ToLower().StartsWith("http://") || uiHost.ToLower().StartsWith("https://"))
                        {
                            filePath = uiHost.TrimEnd('/') + "/" + filePath.Trim('.').TrimStart('/');
                            var req = WebRequest.Create(filePath);
                            var resp = req.GetResponse();
                            var stream = resp.GetResponseStream();
                            string temp;
                            using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
                            {
                                temp = sr.ReadToEnd();
                                if (compress)
                                {
                                    try
                                    {
                                        temp = this.CompressCss(temp);
                                    }
                                    catch (System.Exception ex)
                                    {
                                        if (isAjax)
                                        {
                                            text = "alert('请求" + filePath + "失败 - " + ex.Message + "。');";
                                        }
                                        else
                                        {
                                            text = "<script language=javascript>alert('请求" + filePath + "失败 - " + ex.Message + "。');</script>";
                                        }

                                    }
                                }
                                text = temp;
                            }
                        }
                        else
                        {
                            // 处理本地文件
                            var path = GetLocalFilePath(uiHost, filePath);
                            // A missing or out-of-root local file yields an alert that names the
                            // path, not an empty stylesheet.
                            if (File.Exists(path))
                            {
                                var temp = File.ReadAllText(path, Encoding.UTF8);
                                if (compress)
                                {
                                    try
                                    {
                                        temp = this.CompressCss(temp);
                                    }
                                    catch (System.Exception ex)
                                    {
                                        if (isAjax)
                                        {
                                            text = "alert('请求" + filePath + "失败 - " + ex.Message + "。');";
                                        }
                                        else
                                        {
                                            text = "<script language=javascript>alert('请求" + filePath + "失败 - " + ex.Message + "。');</script>";
                                        }

                                    }
                                }
                                text = temp;
                            }
                            else
                            {
                                if (isAjax)
                                {
                                    text = "alert('请求" + filePath + "失败 - 不存在。');";
                                }
                                else
                                {
                                    text = "<script language=javascript>alert('请求" + filePath + "失败 - 不存在。');</script>";
                                }

                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        if (isAjax)
                        {
                            text = "alert('请求" + filePath + "失败 - " + ex.Message + "');";
                        }
                        else
                        {
                            text = "<script language=javascript>alert('请求" + filePath + "失败 - " + ex.Message + "');</script>";
                        }
                    }
                }
                // Added once per file, whichever branch ran, which keeps results lined up with
                // files.
                css.Add(text);
            }
            return css.ToArray();
        }


        /// <summary>
        /// 压缩JavaScript代码
        /// </summary>
        /// <param name="isAjax">是否为Ajax请求</param>
        /// <param name="uiHost">UI资源主机地址</param>
        /// <param name="compress">是否进行压缩</param>
        /// <param name="files">JavaScript文件列表</param>
        /// <returns>压缩后的JavaScript代码数组</returns>
        public string[] CompressJs(bool isAjax, string uiHost, bool compress, params string[] files)
        {
            // Works like the CSS version: one entry per input file, in input order. The text comes
            // from an absolute URL, from uiHost as a URL, or from a local file under uiHost, and
            // is minified through the single-string CompressJs when compress is true.
            var js = new List<string>();
            foreach (var file in files)
            {
                string text = "";
                string filePath = file;

                // 处理HTTP/HTTPS请求
                if (filePath.ToLower().StartsWith("http://") || filePath.ToLower().StartsWith("https://"))
                {
                    try
                    {
                        var req = WebRequest.Create(filePath);
                        var resp = req.GetResponse();
                        var stream = resp.GetResponseStream();
                        using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
                        {
                            var temp = sr.ReadToEnd();
                            if (compress)
                            {
                                try
                                {
                                    temp = this.CompressJs(temp);
                                }
                                catch (System.Exception ex)
                                {
                                    if (isAjax)
                                    {
                                        temp = temp.TrimEnd(';') + "alert('请求" + filePath + "失败 - " + ex.Message + "');";
                                    }
                                    else
                                    {
                                        temp = temp.TrimEnd(';') + ";alert('请求" + filePath + "失败 - " + ex.Message + "');";
                                    }

                                }
                            }
                            text = temp;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        if (isAjax)
                        {
                            text = "alert('请求" + filePath + "失败 - " + ex.Message + "');";
                        }
                        else
                        {
                            text = "<script language=javascript>alert('请求" + filePath + "失败 - " + ex.Message + "');</script>";
                        }
                    }
                }
                else
                {
                    try
                    {
                        // 处理UI主机HTTP请求
                        if (uiHost.ToLower().StartsWith("http://") || uiHost.ToLower().StartsWith("https://"))
                        {
                            filePath = uiHost.TrimEnd('/') + "/" + filePath.Trim('.').TrimStart('/');
                            var req = WebRequest.Create(filePath);
                            var resp = req.GetResponse();
                            var stream = resp.GetResponseStream();
                            string temp;
                            using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
                            {
                                temp = sr.ReadToEnd();
                                if (compress)
                                {
                                    try
                                    {
                                        temp = this.CompressJs(temp);
                                    }
                                    catch (System.Exception ex)
                                    {
                                        if (isAjax)
                                        {
                                            temp = temp.TrimEnd(';') + ";alert('请求" + filePath + "失败 - " + ex.Message + "');";
                                        }
                                        else
                                        {
                                            temp = temp.TrimEnd(';') + "<script language=javascript>alert('请求" + filePath + "失败 - " + ex.Message + "');</script>";
                                        }

                                    }
                                }
                                text = temp;
                            }
                        }
                        else
                        {
                            // 处理本地文件
                            var path = GetLocalFilePath(uiHost, filePath);
                            if (File.Exists(path))
                            {
                                var temp = File.ReadAllText(path, Encoding.UTF8);
                                if (compress)
                                {
                                    try
                                    {
                                        temp = this.CompressJs(temp);
                                    }
                                    catch (System.Exception ex)
                                    {
                                        if (isAjax)
                                        {
                                            temp = temp.TrimEnd(';') + "alert('请求" + filePath + "失败 - " + ex.Message + "');";
                                        }
                                        else
                                        {
                                            temp = temp.TrimEnd(';') + "<script language=javascript>alert('请求" + filePath + "失败 - " + ex.Message + "');</script>";
                                        }

                                    }
                                }
                                text = temp;
                            }
                            else
                            {
                                // A missing or out-of-root script becomes an alert naming the
                                // path, in the form that suits the caller.
                                if (isAjax)
                                {
                                    text = "alert('请求" + filePath + "失败 - 不存在。');";
                                }
                                else
                                {
                                    text = "<script language=javascript>alert('请求" + filePath + "失败 - 不存在。');</script>";
                                }

                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        if (isAjax)
                        {
                            text = "alert('请求" + filePath + "失败 - " + ex.Message + "');";
                        }
                        else
                        {
                            text = "<script language=javascript>alert('请求" + filePath + "失败 - " + ex.Message + "');</script>";
                        }
                    }
                }
                // Exactly one entry is added per file, so callers such as ObrorenPathMap can read
                // js[0] for a single-file request.
                js.Add(text);
            }
            return js.ToArray();
        }

        /// <summary>
        /// 将请求文件输出到网页（兼容旧版，固定了上下文，请调用WebPathMap(HttpContext context, string sourceHost, ...)）
        /// </summary>
        /// <param name="context">HTTP上下文对象</param>
        /// <param name="sourceHost">源主机地址</param>
        public void WebPathMap(HttpContext context, string sourceHost)
        {
            // The raw URL serves both as the request URL that decides the content type and as the
            // single file to fetch. Compression is on.
            WebPathMap(context, sourceHost, context.Request.RawUrl, true, context.Request.RawUrl);
        }
        /// <summary>
        /// 将请求文件输出到网页（兼容旧版，固定了上下文和参数，请调用WebPathMap(HttpContext context)）
        /// </summary>
        /// <param name="context">HTTP上下文对象</param>
        public void WebPathMap(HttpContext context)
        {
            // Same as the overload above, but with the SourceHost set in the constructor.
            this.WebPathMap(context, this.SourceHost, context.Request.RawUrl, true, context.Request.RawUrl);
        }
        /// <summary>
        /// 将请求文件输出到网页（兼容旧版，固定了上下文，请调用WebPathMap(HttpContext context, string sourceHost, string url, bool urlEn)）
        /// </summary>
        /// <param name="context">HTTP上下文对象</param>
        /// <param name="sourceHost">资源主机地址</param>
        /// <param name="url">请求的URL</param>
        /// <param name="compress">是否压缩代码</param>
        public void WebPathMap(HttpContext context, string sourceHost, string url, bool compress)
        {
            // The request URL also serves as the single file to fetch.
            WebPathMap(context, sourceHost, url, compress, url);
        }

        /// <summary>
        /// 将请求文件输出到网页（兼容旧版，固定了上下文和参数，请调用WebPathMap(HttpContext context, string url, bool urlEn)）
        /// </summary>
        /// <param name="context">HTTP上下文对象</param>
        /// <param name="url">请求的URL</param>
        /// <param name="compress">是否压缩代码</param>
        public void WebPathMap(HttpContext context, string url, bool compress)
        {
            // Uses the instance SourceHost, with the URL as both request and file.
            WebPathMap(context, this.SourceHost, url, compress, url);
        }

        /// <summary>
        /// 将请求文件输出到网页
        /// </summary>
        /// <param name="context">HTTP上下文对象</param>
        /// <param name="sourceHost">资源主机地址</param>
        /// <param name="requestUrl">请求的URL</param>
        /// <param name="compress">是否压缩代码</param>
        /// <param name="files">文件列表</param>
        public void WebPathMap(HttpContext context, string sourceHost, string requestUrl, bool compress, params string[] files)
        {
            // With no files, the request is completed without any body or headers from this
            // method.
            if (files.Length == 0)
            {
                context.ApplicationInstance.CompleteRequest();
                return;
            }

            context.Response.Cache.SetCacheability(HttpCacheability.Public);
            // In debug mode responses expire at once, so edited files show on reload. Otherwise
            // clients may keep them for 30 days.
            context.Response.Cache.SetExpires(IsDebug ? DateTime.Now : DateTime.Now.AddDays(30));

            // The type comes from the lowercased request URL with its query removed, not from the
            // file names. For example, "/App/Main.JS?v=2" becomes "/app/main.js" and takes the
            // script branch even if files lists other paths.
            string url = requestUrl.ToLower().Split('?')[0];
            //请求文件
            if (url.EndsWith(".js"))
            {
                context.Response.ContentType = "application/javascript";
                var js = this.CompressJs(context.Request.IsAjaxRequest(), sourceHost, compress, files);
                foreach (var content in js)
                {
                    // Each script is written with exactly one trailing semicolon. "a()" and
                    // "b();;" therefore become "a();b();", so adjacent files cannot run together
                    // into one statement.
                    context.Response.Write(content.TrimEnd(';') + ";");
                }
                context.ApplicationInstance.CompleteRequest();
            }
            else if (url.EndsWith(".css"))
            {
                context.Response.ContentType = "text/css";
                var css = this.CompressCss(context.Request.IsAjaxRequest(), sourceHost, compress, files);
                foreach (var content in css)
                {
                    // Stylesheets are written one after another with no separator.
                    context.Response.Write(content);
                }
                context.ApplicationInstance.CompleteRequest();
            }
            else if (!string.IsNullOrEmpty(PictureExt(url)))
            {
                var type = PictureExt(url);
                // Only the first file is served for images, and it is fetched with isAjax false.
                var pic = this.RequestFileBytes(false, sourceHost, files[0]);
                if (pic != null && pic.Length > 0)
                {
                    context.Response.ContentType = "image/" + type;
                    context.Response.BinaryWrite(pic);
                    context.ApplicationInstance.CompleteRequest();
                }
                else
                {
                    // A null or empty byte array gets a 404 with no body.
                    context.Response.StatusCode = 404;
                    context.ApplicationInstance.CompleteRequest();
                }
            }
            else
            {
                context.Response.ContentType = "text/html;charset=utf-8";
                // Other types are served from the first file only, as UTF-8 HTML. Failures arrive
                // as a script-tag alert inside the page.
                var content = this.RequestFileContent(false, sourceHost, files[0]);
                context.Response.Write(content);
                context.ApplicationInstance.CompleteRequest();
            }
        }

        /// <summary>
        /// 将请求文件输出到网页（兼容旧版，固定了上下文，请调用WebPathMap(HttpContext context, string sourceHost, string url, bool urlEn)）
        /// </summary>
        /// <param name="context">HTTP上下文对象</param>
        /// <param name="requestUrl">请求的URL</param>
        /// <param name="compress">是否压缩代码</param>
        /// <param name="files">文件列表</param>
        public void WebPathMap(HttpContext context, string requestUrl, bool compress, params string[] files)
        {
            // Uses the instance SourceHost.
            this.WebPathMap(context, this.SourceHost, requestUrl, compress, files);
        }

        /// <summary>
        /// 将Web主页输出到网页
        /// </summary>
        /// <param name="context">HTTP上下文对象</param>
        /// <param name="obrorenVersion">Redjs库版本</param>
        /// <param name="appJs">应用JavaScript文件路径</param>
        /// <param name="exJs">扩展JavaScript文件路径</param>
        /// <param name="css">CSS文件列表</param>
        public void WebIndex(HttpContext context, string obrorenVersion, string appJs, string exJs, params string[] css)
        {
            // Supplies a default framework host and the "Blue" skin.
            WebIndex(context, "//js.jsvendor.example/", "Blue", obrorenVersion, appJs, exJs, css);
        }

        /// <summary>
        /// 将Web主页输出到网页
        /// </summary>
        /// <param name="context">HTTP上下文对象</param>
        /// <param name="obrorenHost">Redjs主机地址</param>
        /// <param name="skin">皮肤名称</param>
        /// <param name="obrorenVersion">Redjs库版本</param>
        /// <param name="appJs">应用JavaScript文件路径</param>
        /// <param name="exJs">扩展JavaScript文件路径</param>
        /// <param name="css">CSS文件列表</param>
        public void WebIndex(HttpContext context, string obrorenHost, string skin, string obrorenVersion, string appJs, string exJs, params string[] css)
        {
            #region 输出页面
            context.Response.ContentType = "text/html;charset=utf-8";
            context.Response.Cache.SetCacheability(HttpCacheability.Public);
            // Same cache rule as WebPathMap: immediate expiry in debug mode, otherwise 30 days.
            context.Response.Cache.SetExpires(IsDebug ? DateTime.Now : DateTime.Now.AddDays(30));
            // A generation timestamp goes first, as an HTML comment before the doctype.
            context.Response.Write("<!-- this html page is builded by jsvendor AI coding at " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " -->");
            context.Response.Write("<!DOCTYPE html>");
            // After this come the framework and skin stylesheets, the framework script, the caller
            // stylesheets, the optional exJs and then appJs, in that order. The browser loads the
            // framework script before the caller's scripts. The version goes into the query string
            // of the framework URLs, so a new version gives new URLs.
            context.Response.Write("<meta http-equiv= \"Content-Type\" content = \"text/html;charset=utf-8\" >");
            //样式文件
            WriteLinkFiles(context, obrorenHost.TrimEnd('/') + "/resources/css/Torlador.css?t=" + obrorenVersion, obrorenHost.TrimEnd('/') + "/resources/css/" + skin + ".css?t=" + obrorenVersion);
            //js资源
            WriteScriptFiles(context, obrorenHost.TrimEnd('/') + "/Torlador-all.js?t=" + obrorenVersion + "&appid="+ ServicesContainer.ProjectId);
            //css
            foreach (var c in css)
            {
                // Caller stylesheet paths are written as given, one link element each.
                WriteLinkFiles(context, c);
            }
            //auxScripts 
            if (!string.IsNullOrEmpty(exJs))
            {
                // The leading slash is removed, so the browser resolves exJs (and appJs below)
                // relative to the current page URL rather than the site root.
                WriteScriptFiles(context, exJs.TrimStart('/'));
            }
            //脚本文件
            WriteScriptFiles(context, appJs.TrimStart('/'));

            //输出
            context.ApplicationInstance.CompleteRequest();
            #endregion
        }

        /// <summary>
        /// Redjs请求资源文件处理器
        /// </summary>
        /// <param name="context">HTTP上下文对象</param>
        /// <param name="sourceHost">源主机地址</param>
        /// <param name="url">请求的资源URL</param>
        /// <param name="domainName">域名</param>
        /// <param name="urlEn">是否启用URL转换</param>
        public void ObrorenPathMap(HttpContext context, string sourceHost, string url, string domainName = "localhost", bool urlEn = true)
        {
            // sourceHost with exactly one trailing slash. It serves as uiHost for the files served
            // below, while config.js is fetched from sourceHost as passed.
            var WebURL = sourceHost.TrimEnd('/') + "/";
            //请求到的网站URl
            string jsPath = context.Request.Url.AbsoluteUri;
            jsPath = jsPath.Split('?')[0];
            jsPath = jsPath.Replace(context.Request.Path, "");
            jsPath = jsPath.Trim('/') + (urlEn ? "/?" : "/");
            //路径正则过滤器
            string[] Filter = new string[] { "plugin/" }; //不启用Ui转换的文件路径（可以忽略扩展名）
            // Passed as the compress flag for every file served below. It is true unless url
            // starts with an entry of Filter, so files under "plugin/" are sent uncompressed.
            bool UIIsDebug = true;
            foreach (string f in Filter)
            {
                if (url.StartsWith(f))
                {
                    UIIsDebug = false;
                    break;
                }
            }
            // Caching is public by default; the bundle branches below override this.
            context.Response.Cache.SetCacheability(HttpCacheability.Public);
            string ext = url.ToLower().Split('?')[0];
            if (ext.EndsWith(".js"))
            {
                var service = ServicesContainer.GetService<IJsFileListService>(new JsFileListService());
                context.Response.ContentType = "application/javascript";
                //处理一下Rsd.js 
                if (ext.EndsWith("torlador.js"))
                {
                    // The torlador.js entry file is served on its own, prefixed with globals
                    // giving the agent-host flag and the home path. js[0] exists because
                    // CompressJs returns one entry per file.
                    var js = this.CompressJs(context.Request.IsAjaxRequest(), WebURL, UIIsDebug, url);
                    context.Response.Write("window.Torlador=window.Torlador||{};Torlador.__isAgentHost=" + (urlEn ? "true" : "false") + ";Torlador.__jsHomePath= '" + jsPath + "';" + js[0]);
                    // Response.End ends processing of this request, and the return stops any later
                    // branch from running.
                    context.Response.End();
                    return;
                }
                //获取readjs的文件列表
                var files = service.GetFiles(ext);
                // A non-empty list from the file-list service marks a bundle request: the config,
                // the globals and every listed file are written as one script.
                if (files.Length > 0)
                {
                    //获取Readjs基础配置
                    ObrorenConfig config = null;
                    //从远端加载
                    var configFiles = new string[] { "config.js?v=" + DateTime.Now.ToLongTimeStamp().ToString() };
                    // config.js is requested with a new timestamp query each time, which gets past
                    // cached copies. It is always compressed.
                    var scripts = this.CompressJs(context.Request.IsAjaxRequest(), sourceHost, true, configFiles);
                    // Fetch failures come back as alert text rather than exceptions. A result that
                    // starts with either alert prefix is rejected, which leaves config null and
                    // gives the 404 below.
                    if (scripts.Length > 0 && !scripts[0].StartsWith("alert('请求", StringComparison.Ordinal) && !scripts[0].StartsWith("<script language=javascript>alert('请求", StringComparison.Ordinal))
                        config = new ObrorenConfig(scripts[0]);
                    //配置文件读取失败
                    if (config == null)
                    {
                        context.Response.StatusCode = 404;
                        context.Response.End();
                        return;
                    }

                    //优化缓存 
                    if (url.Contains("?"))
                    {
                        // A request with a query string is treated as versioned. It is cached for
                        // 30 days, with Response.Expires in minutes (43200 = 30 × 24 × 60), and
                        // Last-Modified comes from the config release time. A request without a
                        // query is sent no-cache.
                        context.Response.Cache.SetExpires(DateTime.Now.AddDays(30));
                        context.Response.Expires = 43200;
                        context.Response.AddHeader("Last-Modified", config.ReleaseTime.ToString("yyyy-MM-dd HH:mm:ss ffffff"));
                    }
                    else
                    {
                        context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
                        context.Response.Cache.SetExpires(DateTime.Now);
                        context.Response.Expires = 0;
                    }

                    // Build start time. It is written into the script along with the build end
                    // time, so the client can measure build and load times.
                    var startTime = DateTime.Now.ToLongTimeStamp().ToString();
                    var version = config.Version;
                    var releaseTime = config.ReleaseTime.ToLongTimeStamp().ToString();
                    var rawFiles = new List<string>();
                    foreach (var file in files)
                    {
                        // Chart.js and RichTextBox.js under control/ are left out of the bundle.
                        // Both sides are lowercased, so the match ignores case.
                        if (file.ToLower() == "control/Chart.js".ToLower()) { continue; }
                        if (file.ToLower() == "control/RichTextBox.js".ToLower()) { continue; }
                        // Each file gets version and release-time query parameters, e.g.
                        // "core/a.js?v=<version>&t=<releaseTime>".
                        rawFiles.Add(file.Trim() + "?v=" + version + "&t=" + releaseTime);
                    }
                    // Fetched from WebURL, giving one result per file in list order.
                    var js = this.CompressJs(context.Request.IsAjaxRequest(), WebURL, UIIsDebug, rawFiles.ToArray());
                    context.Response.Write("window.Torlador=window.Torlador||{};");
                    var appId = context.Request.QueryString["appid"];
                    context.Response.Write("window.Torlador.__isAgentHost=" + (urlEn ? "true" : "false") + ";");
                    context.Response.Write("window.Torlador.__jsHomePath= '" + jsPath + "';");
                    // The appid from the query string is JavaScript-encoded before it goes inside
                    // a quoted string.
                    context.Response.Write("window.Torlador.__appId= '" + HttpUtility.JavaScriptStringEncode(appId) + "';");
                    context.Response.Write("window.Torlador.__requestUrl='" + (context.Request.Url != null ? context.Request.Url.AbsoluteUri : "") + "';");
                    context.Response.Write("window.Torlador.__refererHost='" + (context.Request.UrlReferrer != null ? context.Request.UrlReferrer.AbsoluteUri : "") + "';");
                    context.Response.Write("window.Torlador.__buildStartTime=" + startTime + ";");
                    context.Response.Write("window.Torlador.__loadStartTime= new Date().getTime();");
                    //主入口文件，不压缩
                    context.Response.Write(config.Script.TrimEnd(';') + ";");
                    //最终的js  
                    foreach (var s in js)
                    {
                        // Each bundled file is written with exactly one trailing semicolon, after
                        // the config script, so the files run after it.
                        context.Response.Write(s.TrimEnd(';') + ";");
                    }
                    context.Response.Write("window.Torlador.__buildEndTime=" + DateTime.Now.ToLongTimeStamp().ToString() + ";");
                    context.Response.Write("window.Torlador.__loadEndTime= new Date().getTime();");

                    // Ends the request once the bundle is written.
                    context.Response.End();
                }
                //如果是微信小程序，输出另一段代码
                else if (ext.EndsWith("torlador-wxapp.js")) 
                {
                    //获取Readjs基础配置
                    ObrorenConfig config = null;
                    //从远端加载
                    var configFiles = new string[] { "config.js?v=" + DateTime.Now.ToLongTimeStamp().ToString() };
                    var scripts = this.CompressJs(context.Request.IsAjaxRequest(), sourceHost, true, configFiles);
                    if (scripts.Length > 0)
                        config = new ObrorenConfig(scripts[0]);
                    //配置文件读取失败
                    if (config == null)
                    {
                        context.Response.StatusCode = 404;
                        context.Response.End();
                        return;
                    }
                    //优化缓存 
                    if (url.Contains("?"))
                    {
                        context.Response.Cache.SetExpires(DateTime.Now.AddDays(30));
                        context.Response.Expires = 43200;
                        context.Response.AddHeader("Last-Modified", config.ReleaseTime.ToString("yyyy-MM-dd HH:mm:ss ffffff"));
                    }
                    else
                    {
                        context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
                        context.Response.Cache.SetExpires(DateTime.Now);
                        context.Response.Expires = 0;
                    }
                    var startTime = DateTime.Now.ToLongTimeStamp().ToString();
                    var version = config.Version;
                    var releaseTime = config.ReleaseTime.ToLongTimeStamp().ToString();
                    //初始化对象 
                    var jsInitFile = new string[] { "wxApp/Torlador.js" };
                    //运行对象
                    var jsRunFile = new string[] { "wxApp/Adapter.js" };
                    var rawFiles = new List<string>();
                    foreach (var file in jsInitFile)
                    {
                        rawFiles.Add(file.Trim() + "?v=" + version + "&t=" + releaseTime);
                    }
                    // The init file is written before the guard, so it runs every time the module
                    // is loaded.
                    var js = this.CompressJs(context.Request.IsAjaxRequest(), WebURL, UIIsDebug, rawFiles.ToArray());
                    // wx.torlador 是进入点
                    foreach (var s in js)
                    {
                        context.Response.Write(s.TrimEnd(';') + ";");
                    }
                    // Opens a guard: if wx.torlador already exists it is exported. Otherwise the
                    // block that follows sets up Torlador, stores it on wx and exports it. The
                    // else brace is closed by the last write of this branch.
                    context.Response.Write("if(wx.torlador){module.exports=wx.torlador;}else{");
                    
                    context.Response.Write("Torlador.__isAgentHost=" + (urlEn ? "true" : "false") + ";");
                    context.Response.Write("Torlador.__buildStartTime=" + startTime + ";");
                    context.Response.Write("Torlador.__loadStartTime= new Date().getTime();");
                    // Exposes the host's global getApp through Torlador.
                    context.Response.Write("Torlador.getApp = getApp;");
                    context.Response.Write("wx.torlador = Torlador;");
                    //主入口文件，不压缩
                    context.Response.Write(config.Script.TrimEnd(';') + ";");
                    //运行环境
                    var jsRunBase = new string[] { };
                    rawFiles.Clear();
                    foreach (var file in jsRunBase)
                    {
                        rawFiles.Add(file.Trim() + "?v=" + version + "&t=" + releaseTime);
                    }
                    //最终的js  
                    js = this.CompressJs(context.Request.IsAjaxRequest(), WebURL, UIIsDebug, rawFiles.ToArray());
                    foreach (var s in js)
                    {
                        context.Response.Write("<script language=\"javascript\" type=\"text/javascript\">"+s.TrimEnd(';') + ";</script>");
                    }
                    context.Response.Write("Torlador.__buildEndTime=" + DateTime.Now.ToLongTimeStamp().ToString() + ";");
                    context.Response.Write("Torlador.__loadEndTime= new Date().getTime();");
                    //最终的js  
                    rawFiles.Clear();
                    foreach (var file in jsRunFile)
                    {
                        rawFiles.Add(file.Trim() + "?v=" + version + "&t=" + releaseTime);
                    }
                    // The adapter file runs last inside the guard, after the config script.
                    js = this.CompressJs(context.Request.IsAjaxRequest(), WebURL, UIIsDebug, rawFiles.ToArray());
                    foreach (var s in js)
                    {
                        context.Response.Write(s.TrimEnd(';') + ";");
                    }
                    // Closes the else block opened by the guard and exports Torlador.
                    context.Response.Write("module.exports=Torlador;}");

                    context.Response.End();
                }
                else
                {
                    // Any other script is served alone, compressed unless it is under plugin/.
                    // js[0] holds its text or an alert.
                    var js = this.CompressJs(context.Request.IsAjaxRequest(), WebURL, UIIsDebug, url);
                    context.Response.Write(js[0]);
                    context.Response.End();
                }
            }
            else if (ext.EndsWith(".css"))
            {
                context.Response.ContentType = "text/css";
                // A stylesheet is served alone from WebURL, using the same compress flag.
                var css = this.CompressCss(context.Request.IsAjaxRequest(), WebURL, UIIsDebug, url);
                context.Response.Write(css[0]);
                context.Response.End();
            }
            else
            {
                // ext is already lowercased, so PictureExt's case-sensitive EndsWith also matches
                // upper-case file names.
                var type = PictureExt(ext);
                if (!string.IsNullOrEmpty(type))
                {
                    var pic = this.RequestFileBytes(false, WebURL, url);
                    if (pic != null && pic.Length > 0)
                    {
                        context.Response.ContentType = "image/" + type;
                        context.Response.BinaryWrite(pic);
                    }
                    else
                    {
                        // A missing image gets a 404; End runs in both cases.
                        context.Response.StatusCode = 404;
                    }
                    context.Response.End();
                }
                else
                {
                    context.Response.ContentType = "text/html;charset=utf-8";
                    // Anything else is returned as UTF-8 HTML text, with failures shown as a
                    // script-tag alert.
                    var content = this.RequestFileContent(false, WebURL, url);
                    context.Response.Write(content);
                    context.Response.End();
                }
            }
        }

        /// <summary>
        /// Redjs请求资源文件处理器
        /// </summary>
        /// <param name="context">HTTP上下文对象</param>
        /// <param name="url">请求的资源URL</param>
        /// <param name="domainName">域名</param>
        /// <param name="urlEn">是否启用URL转换</param>
        public void ObrorenPathMap(HttpContext context, string url, string domainName = "localhost", bool urlEn = true)
        {
            // Uses the instance SourceHost.
            this.ObrorenPathMap(context, this.SourceHost, url, domainName, urlEn);
        }

    }
}
