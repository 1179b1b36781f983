// Stands in for the SDK's job (023 JobSDKClientService makes it by name and copies jobs into and out of it by property
// name): the members of 013's local TimerJob and of 015's TimerJob that a job run needs.
using Torlador.Melbetro.Job;

namespace Torlador.SDK.Job
{
    public class TimerJob
    {
        public string Key { get; set; }
        // the local jobs' (013) names of the key and the schedule type
        public string JobKey { get => Key; set => Key = value; }
        public ScheduleType ScheduleType { get => Type; set => Type = value; }
        public string Title { get; set; }
        public string RunHostId { get; set; }
        public string RunHostIp { get; set; }
        public RunHostType RunHostType { get; set; }
        public bool IsHostFixed { get; set; }
        public JobFromType JobFrom { get; set; }
        public string OwnerWorker { get; set; }
        public string ProviderType { get; set; }
        public string ContentType { get; set; }
        public string Content { get; set; }
        public bool Disabled { get; set; }
        public bool ManualEnabled { get; set; }
        public JobLifeStatus Status { get; set; }
        public ScheduleType Type { get; set; }
        public bool IsInterval { get; set; }
        public long Interval { get; set; }
        public long StartTime { get; set; }
        public long EndTime { get; set; }
    }
}
