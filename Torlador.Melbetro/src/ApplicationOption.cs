/*
 * Startup options for an application: the registration fields inherited from RegistOption plus a
 * log output level and a config environment, which default to LogLevel.ALL and
 * SystemEnvironment.Production. The parameterless constructor leaves the inherited project id and
 * key unset and unchecked, while the full constructor runs the base checks first.
 */
namespace Torlador.Melbetro
{
    using Torlador.Melbetro.Core;
    using Torlador.Melbetro.Log;

    /// <summary>
    /// 应用启动配置项
    /// </summary>
    public class ApplicationOption : RegistOption
    {
        /// <summary>
        /// 系统日志输出等级
        /// </summary>
        public LogLevel LogLevel { get; set; } = LogLevel.ALL;

        /// <summary>
        /// 配置文件环境
        /// </summary>
        public SystemEnvironment ConfigEnvironment { get; set; } = SystemEnvironment.Production;

        /// <summary>
        /// 初始化一个Option类型的实例
        /// </summary>
        public ApplicationOption()
        {
        }

        /// <summary>
        /// 初始化一个ApplicationOption实例
        /// </summary>
        /// <param name="projectId">项目唯一编码</param>
        /// <param name="projectKey">项目唯一秘钥</param>
        /// <param name="registData">注册认证服务器地址</param>
        /// <param name="registMethod">注册认证方式</param>
        /// <param name="configEnvironment">配置文件环境</param>
        /// <param name="logLevel">系统日志输出等级</param>
        public ApplicationOption(string projectId, string projectKey, string registData = "http://registry.example/project/regist", RegistMethodType registMethod = RegistMethodType.RemoteHost, SystemEnvironment configEnvironment = SystemEnvironment.Production, LogLevel logLevel = LogLevel.ALL)
            : base(projectId, projectKey, registData, registMethod)
        {
            // These are assigned only after the base constructor has accepted projectId and
            // projectKey, so an invalid id or key throws before either option is stored.
            this.LogLevel = logLevel;
            this.ConfigEnvironment = configEnvironment;
        }
    }
}
