namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// 运行主机类型
    /// </summary>
    public enum RunHostType
    {
        /// <summary>
        /// 应用服务器
        /// </summary>
        DBServer = 0,
        /// <summary>
        /// 终端服务器
        /// </summary>
        ComputeServer = 1,
    }
}
