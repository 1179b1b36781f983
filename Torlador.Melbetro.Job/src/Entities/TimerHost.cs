namespace Torlador.Melbetro.Job.Entities
{
    /// <summary>
    /// Job主机实现类
    /// </summary>
    public class TimerHost : ITimerHost
    {
        public string HostKey { get; set; }
        public long ExpireAt { get; set; }
        public long LastHeartTime { get; set; }
        public long LoadedWeight { get; set; }
        public int EnableStatus { get; set; }
        public string FromIp { get; set; }
        public int HeartingInterval { get; set; }
        public int LoadJobInterval { get; set; }
        public HostStatus Status { get; set; }

    }
}
