namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// 任务服务器
    /// </summary>
    public interface ITimerHost
    {
        /// <summary>
        /// 主机对象唯一标识
        /// </summary>
        string HostKey { get; set; }
        /// <summary>
        /// 主机上线心跳间隔
        /// </summary>
        int HeartingInterval { get; set; }
        /// <summary>
        /// 载入任务时间表的间隔时间，此配置为自动间隔周期，0为由服务端自动计算
        /// </summary>
        int LoadJobInterval { get; set; }
        /// <summary>
        /// 最后心跳时间
        /// </summary>
        long LastHeartTime { get; set; }
        /// <summary>
        /// 在宿主机上的过期时间，一旦到期则宿主机必须重新载入静态文件中的任务
        /// </summary>
        long ExpireAt { get; set; }
        /// <summary>
        /// 负载权重
        /// </summary>
        long LoadedWeight { get; set; }
        /// <summary>
        /// 主机状态
        /// </summary>
        HostStatus Status { get; }
        /// <summary>
        /// 远程主机IP地址
        /// </summary>
        string FromIp { get; set; }
    }
}
