using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace Torlador.Melbetro.Web.Site
{
    /// <summary>
    /// Serves the site (the folder above bin/) on 127.0.0.1 in this process: an ASP.NET application host takes the
    /// requests of an HttpListener. mono Torlador.Melbetro.Web.Site.exe [--Url=http://127.0.0.1:5080/] [--Key=value ...];
    /// a --Key=value overrides the appSettings entry of Web.config with that key.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var settings = args.Where(a => a.StartsWith("--") && a.Contains("="))
                .ToDictionary(a => a.Substring(2, a.IndexOf('=') - 2), a => a.Substring(a.IndexOf('=') + 1));
            string url;
            if (!settings.TryGetValue("Url", out url)) url = "http://127.0.0.1:5080/";
            var site = Path.GetDirectoryName(Path.GetDirectoryName(typeof(Program).Assembly.Location));
            var host = (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", site);
            host.Run(url.TrimEnd('/') + "/", settings);
        }
    }

    public class SiteHost : MarshalByRefObject
    {
        public override object InitializeLifetimeService() => null;

        public void Run(string url, Dictionary<string, string> settings)
        {
            foreach (var s in settings) AppDomain.CurrentDomain.SetData("site:" + s.Key, s.Value);
            AppDomain.CurrentDomain.SetData("site:Url", url);
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Console.WriteLine("listening on " + url);
            while (true)
            {
                var context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => HttpRuntime.ProcessRequest(new ListenerWorkerRequest(context)));
            }
        }
    }

    /// <summary>
    /// One HttpListener request handed to ASP.NET: verb, headers and body in; status, headers and body out.
    /// </summary>
    class ListenerWorkerRequest : SimpleWorkerRequest
    {
        private readonly HttpListenerContext _context;
        private readonly byte[] _body;

        public ListenerWorkerRequest(HttpListenerContext context)
            : base(context.Request.Url.AbsolutePath.TrimStart('/'), context.Request.Url.Query.TrimStart('?'), TextWriter.Null)
        {
            _context = context;
            using (var memory = new MemoryStream())
            {
                context.Request.InputStream.CopyTo(memory);
                _body = memory.ToArray();
            }
        }

        // as IIS and xsp split it: path info only after a file segment (Base.asmx/GetDes), none on a routed path (dev/Dev/Index)
        public override string GetFilePath() { var path = _context.Request.Url.AbsolutePath; var end = path.IndexOf('/', path.IndexOf('.') + 1); return path.Contains(".") && end > 0 ? path.Substring(0, end) : path; }
        public override string GetPathInfo() => _context.Request.Url.AbsolutePath.Substring(GetFilePath().Length);
        public override string GetHttpVerbName() => _context.Request.HttpMethod;
        public override string GetRawUrl() => _context.Request.RawUrl;
        public override string GetRemoteAddress() => _context.Request.RemoteEndPoint.Address.ToString();
        public override int GetRemotePort() => _context.Request.RemoteEndPoint.Port;
        public override string GetLocalAddress() => _context.Request.LocalEndPoint.Address.ToString();
        public override int GetLocalPort() => _context.Request.LocalEndPoint.Port;
        public override string GetKnownRequestHeader(int index) => _context.Request.Headers[GetKnownRequestHeaderName(index)];
        public override string GetUnknownRequestHeader(string name) => _context.Request.Headers[name];
        public override string[][] GetUnknownRequestHeaders() => _context.Request.Headers.AllKeys
            .Where(k => GetKnownRequestHeaderIndex(k) < 0).Select(k => new[] { k, _context.Request.Headers[k] }).ToArray();
        public override byte[] GetPreloadedEntityBody() => _body;
        public override bool IsEntireEntityBodyIsPreloaded() => true;
        public override int ReadEntityBody(byte[] buffer, int size) => 0;

        public override void SendStatus(int statusCode, string statusDescription)
        {
            _context.Response.StatusCode = statusCode;
            _context.Response.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value) => SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);

        public override void SendUnknownResponseHeader(string name, string value)
        {
            if (name == "Content-Type") _context.Response.ContentType = value;
            else if (name != "Content-Length" && name != "Transfer-Encoding" && name != "Connection" && name != "Keep-Alive") _context.Response.AppendHeader(name, value);
        }

        public override void SendResponseFromMemory(byte[] data, int length) => _context.Response.OutputStream.Write(data, 0, length);

        // a static file's body (the site's own files, e.g. the images under upload/)
        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            var data = File.ReadAllBytes(filename);
            _context.Response.OutputStream.Write(data, (int)offset, (int)(length < 0 ? data.Length - offset : length));
        }

        public override void FlushResponse(bool finalFlush) => _context.Response.OutputStream.Flush();

        public override void EndOfRequest() => _context.Response.Close();
    }
}
