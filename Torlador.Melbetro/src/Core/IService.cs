using Torlador.Melbetro.Log;

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 服务接口
    /// </summary>
    public interface IService
    {
        /// <summary>
        /// 优先级（0-3,用于在外部调用时，如果存在多个相同接口实现类存在时，自动使用优先级高的默认实现）
        /// </summary>
        int Priority { get; }

        /// <summary>
        /// 自动从项目文件obj/Debug/net?/Torlador.Melbetro.Services.App.GeneratedValues.cs中读取生成的项目标识
        /// </summary>
        string ProjectId { get; }

        /// <summary>
        /// 安全标识
        /// </summary>
        string Token { get; }

        /// <summary>
        /// 使用范围（生命域）
        /// </summary>
        ServiceLifeScope LifeScope { get; }

        /// <summary>
        /// 服务代理的相应对象是否错误的
        /// </summary>
        bool IsProxcyError { get; set; }

        /// <summary>
        /// 会话标识
        /// </summary>
        string SessionId { get; }

        /// <summary>
        /// 用户
        /// </summary>
        string User { get; }

        /// <summary>
        /// 是否调试模式
        /// </summary>
        bool IsDebug { get; }

        /// <summary>
        /// 克隆服务对象
        /// </summary>
        /// <param name="sessionId"></param>
        /// <returns></returns>
        object Clone(string sessionId);

        /// <summary>
        /// 反射执行方法
        /// </summary>
        /// <param name="methodName"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        object Invoke(string methodName, params object[] args);

        #region impl|提供运行时信息获取功能方法
        /// <summary>
        /// 获取监控信息
        /// </summary>
        /// <returns></returns>
        IMonitorInfo GetMonitorInfo();
        #endregion

    }
}
