namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 服务实例生命周期范围
    /// </summary>
    public enum ServiceLifeScope
    {
        /// <summary>
        /// 单例
        /// </summary>
        Sington = 0,

        /// <summary>
        /// 回话
        /// </summary>
        Session=1,
        /// <summary>
        /// 线程
        /// </summary>
        Thread =2,
        // the names the other parts use for the same scopes
        Singleton = Sington, Single = Sington, Default = Sington, Monopolize = Sington,
        Scoped = Session, Request = Session, Transient = Session, InstancePerRequest = Session,
        // Admin (011: one instance per process) and Logger (016: per-request buffers)
        AppDomain = Sington, Share = Sington, UserRequest = Session,
        // ClientLogger (012: a service locked per user; its log batch is kept on the thread that captures and commits it)
        OperationProxy = Session
    }
}
