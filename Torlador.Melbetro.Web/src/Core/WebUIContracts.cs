using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Web;

namespace Torlador.Melbetro.Web.Core
{
    /// <summary>
    /// 前端框架服务（UIController 经服务注册表取得）：从来源主机取前端文件，压缩后输出
    /// </summary>
    public interface IWebUIService : IService
    {
        string SourceHost { get; set; }
        string PathPrefix { get; set; }
        string DefaultIndex { get; set; }
        void WebPathMap(HttpContext context, string sourceHost, string url, bool compress);
    }

    /// <summary>
    /// 扩展脚本的位置：在文件内容之前或之后
    /// </summary>
    public enum ExJsPositionTypes
    {
        None = 0,
        Start = 1,
        End = 2
    }

    /// <summary>
    /// 脚本包的文件列表：包名（请求的 .js 路径，小写）对应的文件
    /// </summary>
    public interface IJsFileListService : IService
    {
        string[] GetFiles(string bundle);
    }

    /// <summary>
    /// 脚本包的文件列表，登记在内存中；未登记的包没有文件（按单个文件取）
    /// </summary>
    public class JsFileListService : BaseService, IJsFileListService
    {
        private readonly ConcurrentDictionary<string, string[]> _bundles = new ConcurrentDictionary<string, string[]>();

        public JsFileListService() : base(false) { }

        public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;

        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);

        public void SetFiles(string bundle, params string[] files) => _bundles[bundle.ToLower()] = files;

        public string[] GetFiles(string bundle) => _bundles.TryGetValue((bundle ?? "").ToLower(), out var files) ? files : new string[0];
    }

    /// <summary>
    /// 前端框架的配置脚本（config.js）：版本号与发布时间取自脚本中的 version、releaseTime 项
    /// </summary>
    public class ObrorenConfig
    {
        public string Script { get; private set; }
        public string Version { get; private set; }
        public DateTime ReleaseTime { get; private set; }

        public ObrorenConfig(string script)
        {
            Script = script ?? "";
            Version = Item("version") ?? "";
            DateTime time;
            ReleaseTime = DateTime.TryParse(Item("releaseTime"), CultureInfo.InvariantCulture, DateTimeStyles.None, out time) ? time : DateTime.MinValue;
        }

        string Item(string name)
        {
            var m = Regex.Match(Script, name + @"[""']?\s*[:=]\s*[""']([^""']*)[""']", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value : null;
        }
    }
}
