using Torlador.Melbetro.Containers;

namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// 任务计划
    /// </summary>
    public static class TimerJobExtension
    {
        /// <summary>
        /// 获取任务的执行计划：本地任务取其工作器（OwnerWorker）的计划，远程任务由任务的计划字段组成
        /// </summary>
        public static ITimerSchedule GetSchedule(this ITimerJob job)
        {
            var worker = ServicesContainer.GetService<ITimerHostService>()?.GetJobWorkerList()
                .FirstOrDefault(p => p.GetType().FullName == job.OwnerWorker);
            if (worker != null)
            {
                return worker.GetSchedule();
            }

            TimerSchedule schedule;
            switch (job.ScheduleType)
            {
                case ScheduleType.Interval:
                    schedule = new TimerSchedule(job.Interval);
                    break;
                case ScheduleType.Week:
                    schedule = new TimerSchedule(GetValues(job.Second), GetValues(job.Minute), GetValues(job.Hour),
                        GetValues(job.Day).Select(p => (DayOfWeek)p).ToArray(), GetValues(job.Month), GetValues(job.Year));
                    break;
                case ScheduleType.Day:
                    schedule = new TimerSchedule(GetValues(job.Second), GetValues(job.Minute), GetValues(job.Hour),
                        GetValues(job.Day), GetValues(job.Month), GetValues(job.Year));
                    break;
                default:
                    // 未设置计划：空计划，无执行时间
                    schedule = new TimerSchedule(0L);
                    break;
            }
            schedule.StartTime = job.StartTime;
            schedule.EndTime = job.EndTime;
            return schedule;
        }

        /// <summary>
        /// 逗号分隔的计划值，空为不限（*）
        /// </summary>
        private static int[] GetValues(string values)
        {
            return (values ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Where(p => p != "*").Select(int.Parse).ToArray();
        }
    }
}
