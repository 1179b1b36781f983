using Torlador.Melbetro.Core;
using Torlador.Melbetro.Log;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// Startup options for a web service; the channel defaults name separate cache areas so
    /// session, schema, object and request data never share keys unless two names are set equal.
    /// </summary>
    public class WebApplicationOption : ApplicationOption
    {
        /// <summary>
        /// 产品名称
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 系统(平台)代码
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 登录地址
        /// </summary>
        public string LoginUrl { get; set; }

        /// <summary>
        /// 应用内部缓存渠道名
        /// </summary>
        public string ApplicationInnerCacheChannelName { get; set; } = "FOR_SYSTEM";
        /// <summary>
        /// 跨应用缓存渠道名
        /// </summary>
        public string CrossApplicationCacheChannelName { get; set; } = "FOR_CROSS_APP";
        /// <summary>
        /// 接口请求缓存渠道名
        /// </summary>
        public string ApiRequestCacheChannelName { get; set; } = "FOR_API_REQ";
        /// <summary>
        /// 接口描述缓存渠道名
        /// </summary>
        public string ApiDescriptionCacheChannelName { get; set; } = "FOR_API_DES";
        /// <summary>
        /// 会话缓存渠道名
        /// </summary>
        public string SessionCacheChannelName { get; set; } = "FOR_APP";
        /// <summary>
        /// 应用类型缓存渠道名
        /// </summary>
        public string MyTypeCacheChannelName { get; set; } = "FOR_MYTYPE";
        /// <summary>
        /// 数据架构缓存渠道名
        /// </summary>
        public string ModelSchemaCacheChannelName { get; set; } = "FOR_SCHEMA";
        /// <summary>
        /// 对象缓存渠道名
        /// </summary>
        public string ObjectCacheChannelName { get; set; } = "FOR_OBJECT";

        /// <summary>
        /// 缺省构造
        /// </summary>
        public WebApplicationOption()
        {

        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="title">产品名称</param>
        /// <param name="projectId">项目ID</param>
        /// <param name="projectKey">项目证书</param>
        /// <param name="registData">项目注册时的资料文件路径,通常是项目的http地址加 /project/regist</param>
        /// <param name="methodType">方法</param>
        /// <param name="environment">应用环境</param>
        /// <param name="logLevel">日志级别控制</param>
        public WebApplicationOption(string title, string projectId, string projectKey, string registData = "http://registry.example/project/regist", RegistMethodType methodType = RegistMethodType.RemoteHost, SystemEnvironment environment = SystemEnvironment.Development, LogLevel logLevel = LogLevel.Debug | LogLevel.Warn | LogLevel.Info | LogLevel.Error) : base(projectId, projectKey,registData,methodType, environment, logLevel)
        {
            // Only the title is checked here; project id, key and registration data are passed to
            // the base constructor unchecked at this level.
            if (string.IsNullOrWhiteSpace(title))
            {
                // Whitespace-only titles are rejected as well as null or empty ones.
                throw new ArgumentException("参数title不合法");
            }
            this.Title = title;
        }
    }
}
