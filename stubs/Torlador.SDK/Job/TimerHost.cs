// Stands in for the SDK's job host answer (HostRegister): the intervals the platform gives the host.
namespace Torlador.SDK.Job
{
    public class TimerHost
    {
        public string HostKey { get; set; }
        public int HeartingInterval { get; set; }
        public int LoadJobInterval { get; set; }
        public long LastHeartTime { get; set; }
        public long ExpireAt { get; set; }
    }
}
