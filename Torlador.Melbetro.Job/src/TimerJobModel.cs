/*
 * Holds one scheduled job as a persisted record: its timing fields, the code to run, and its
 * lifecycle state on a host. Timing fields come from a constructor or SetSchedule. Next run times
 * and the text description are computed by TimerSchedule, which reads this object's fields.
 * BindHost, SetLoaded, SetRunning, SetSleep, SetCompleted and SetClosed all follow the same
 * sequence: change fields, mark the object for update, save it through the IJobService DbSession,
 * and then queue a log entry on a background task. GetWeight turns the timing fields into a
 * numeric priority that is kept in the private Weight column.
 */
using System;
using Torlador.Melbetro;
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ModelProvider;
using System.Threading.Tasks;


namespace Torlador.Melbetro.Job
{
    using Exception = System.Exception;
    /// <summary>
    /// 定时任务{ 定时任务, timer_job, id }
    /// </summary>
    [Serializable]
    [Table("定时任务", "timer_job", "id")]
    public class TimerJobModel : BizObjectBase, ITimerJob
    {
        /// <summary>
        /// 无参构造函数
        /// </summary>
        public TimerJobModel()
        {
            // Only ManualEnabled is set here, so all timing fields stay at zero. With Day 0 and
            // IsWeek false, IsOnce is false for a job built this way.
            ManualEnabled = false;
        }

        /// <summary>
        /// 构造函数：时间规划
        /// </summary>
        /// <param name="key">键</param>
        /// <param name="title">标题</param>
        /// <param name="schedule">时间规划</param>
        /// <param name="type">语言类型</param>
        /// <param name="code">代码</param>
        /// <param name="manualEnabled">手工执行</param>
        public TimerJobModel(string key, string title, DateTime schedule, JobCodeType type, string code, bool manualEnabled = false)
        {
            Key = key;
            Title = title;
            Disabled = false;
            Interval = 0;
            // Every component is copied from a real DateTime. Year, Month and Day are therefore at
            // least 1, and Hour, Minute and Second are at least 0. With IsInterval false, this
            // makes IsOnce true, so the job describes a single run.
            Year = schedule.Year;
            Month = schedule.Month;
            Day = schedule.Day;
            IsInterval = false;
            IsWeek = false;
            Hour = schedule.Hour;
            Minute = schedule.Minute;
            Second = schedule.Second;
            StartTime = 0;
            EndTime = 0;
            CodeType = type;
            Code = code;
            ManualEnabled = manualEnabled;
        }

        /// <summary>
        /// 构造函数：时间规划
        /// </summary>
        /// <param name="key">键</param>
        /// <param name="title">标题</param>
        /// <param name="schedule">时间规划</param>
        /// <param name="type">语言类型</param>
        /// <param name="code">代码</param>
        /// <param name="manualEnabled">手工执行</param>
        public TimerJobModel(string key, string title, ITimerSchedule schedule, JobCodeType type, string code, bool manualEnabled = false)
        {
            // Copies the same eleven timing fields that SetSchedule copies. A field added to
            // ITimerSchedule has to be copied in both places. A null schedule fails on the next
            // line, after Key and Title have already been set.
            Key = key;
            Title = title;
            Disabled = false;
            Interval = schedule.Interval;
            Year = schedule.Year;
            Month = schedule.Month;
            Day = schedule.Day;
            IsInterval = schedule.IsInterval;
            IsWeek = schedule.IsWeek;
            Hour = schedule.Hour;
            Minute = schedule.Minute;
            Second = schedule.Second;
            StartTime = schedule.StartTime;
            EndTime = schedule.EndTime;
            CodeType = type;
            Code = code;
            ManualEnabled = manualEnabled;
        }

        /// <summary>
        /// 设置事件安排
        /// </summary>
        public void SetSchedule(ITimerSchedule schedule)
        {
            // Replaces only the timing fields. Key, title, code, status and Weight are left as
            // they are. Nothing is saved here, so the caller must persist the change.
            Interval = schedule.Interval;
            Year = schedule.Year;
            Month = schedule.Month;
            Day = schedule.Day;
            IsInterval = schedule.IsInterval;
            IsWeek = schedule.IsWeek;
            Hour = schedule.Hour;
            Minute = schedule.Minute;
            Second = schedule.Second;
            StartTime = schedule.StartTime;
            EndTime = schedule.EndTime;
        }


        /// <summary>
        /// 绑定主机，变成已分配状态
        /// </summary>
        public void BindHost(string hostId, bool isFixed = true)
        {
            // Records the host and whether the binding is fixed. isFixed defaults to true. Status
            // is not changed at this step.
            RunHostId = hostId;
            IsFixed = isFixed;

            // The state is set to Update before SaveObject, and each transition below repeats this
            // step, so the save writes to the existing row.
            SetState(ObjectStateType.Update);
            //更新Job状态
            MyType.SaveObject(ServicesContainer.GetService<IJobService>().DbSession, this);

            // The log call returns before the entry is written. The lambda in AddJobLog reads
            // Status when the task runs, so a transition right after this call can show up in this
            // entry.
            AddJobLog("Job任务已绑定主机{" + hostId + "}。");
        }

        /// <summary>
        /// 绑定主机，变成已加载状态
        /// </summary>
        public void SetLoaded(long hostExpireAt)
        {
            //修改Job状态
            Status = LifeStatus.Loaded;
            //状态变化时间
            StatusChangeTime = ExtendMethods.ToLongTimeStamp(System.DateTime.Now);
            // Stores the caller's expiry timestamp as given. StatusChangeTime above comes from
            // local DateTime.Now through ToLongTimeStamp.
            HostExpireTime = hostExpireAt;
            SetState(ObjectStateType.Update);
            //更新Job状态
            MyType.SaveObject(ServicesContainer.GetService<IJobService>().DbSession, this);

            AddJobLog("Job任务已加载。");
        }


        /// <summary>
        /// 触发任务运行
        /// </summary>
        public void SetRunning(string hostIp)
        {
            // StatusChangeTime and LastExeTime each read DateTime.Now separately, so the two
            // stamps can differ slightly.
            Status = LifeStatus.Runing;
            StatusChangeTime = ExtendMethods.ToLongTimeStamp(System.DateTime.Now);
            RunHostIP = hostIp;

            LastExeTime = ExtendMethods.ToLongTimeStamp(System.DateTime.Now);
            SetState(ObjectStateType.Update);
            //更新Job状态
            MyType.SaveObject(ServicesContainer.GetService<IJobService>().DbSession, this);

            AddJobLog("Job任务正在运行，主机IP{" + hostIp + "}。");
        }

        /// <summary>
        /// 设置Sleep状态
        /// </summary>
        public void SetSleep(String reason)
        {
            // The reason text goes only into the log entry. No field on the model keeps it.
            Status = LifeStatus.Sleep;
            StatusChangeTime = ExtendMethods.ToLongTimeStamp(System.DateTime.Now);
            SetState(ObjectStateType.Update);
            //更新Job状态
            MyType.SaveObject(ServicesContainer.GetService<IJobService>().DbSession, this);

            AddJobLog("Job任务进入休眠状态：" + reason + "。");
        }

        /// <summary>
        /// 设置完成状态
        /// </summary>
        /// <param name="result">结果</param>
        /// <param name="status">成功标志</param>
        public void SetCompleted(String result, ProcessStatus status)
        {
            // Each call to SetCompleted raises Count by one. It also overwrites LastResult and
            // ResultStatus, so only the latest outcome is kept on the record.
            Status = LifeStatus.Completed;
            StatusChangeTime = ExtendMethods.ToLongTimeStamp(System.DateTime.Now);
            LastResult = result;
            ResultStatus = status;
            Count++;
            SetState(ObjectStateType.Update);
            //更新Job状态
            MyType.SaveObject(ServicesContainer.GetService<IJobService>().DbSession, this);
            AddJobLog("Job任务本次执行已完成：" + result + "。");
        }

        /// <summary>
        /// 终止任务状态
        /// </summary>
        /// <param name="reason">终止原因</param>
        public void SetClosed(String reason)
        {
            // StatusChangeTime is not updated here, so it keeps the time of the previous
            // transition.
            Status = LifeStatus.Closed;
            SetState(ObjectStateType.Update);
            //更新Job状态
            MyType.SaveObject(ServicesContainer.GetService<IJobService>().DbSession, this);
            AddJobLog("Job任务已关闭：" + reason + "。");
        }

        /// <summary>
        /// Resolves the service through GetService on this object rather than through
        /// ServicesContainer. When no service is found it throws, but callers have already saved
        /// the row by then, so the state change stays stored without a log entry.
        /// </summary>
        private void AddJobLog(String log)
        {
            IJobService _s = GetService(typeof(IJobService)) as IJobService;
            if (_s == null)
            {
                throw new Exception("服务 Torlador.Melbetro.Job.IJobService不存在。");
            }
            // Any exception from writing the log is swallowed inside the task, so a failed log
            // write never reaches the transition method that asked for it.
            Task _t = new Task(() =>
            {
                try
                {
                    _s.AddJobLog(Key, Title, log, Status, 0);
                }
                catch (Exception)
                {
                }
            });
            // The task runs on the default scheduler and is never awaited, so entries from quick
            // successive transitions may be written in any order.
            _t.Start();
        }

        /// <summary>
        /// 获取权重
        /// </summary>
        /// <returns></returns>
        public int GetWeight()
        {
            // Interval jobs use 1000 * (1000 / Interval) with integer division. Interval 10 gives
            // 100 * 1000 = 100000. Interval 3 gives 333 * 1000 = 333000. Any Interval above 1000
            // gives 0. Interval must be nonzero on this path, or the division throws.
            if (IsInterval)
            {
                Weight = (int)(1000 * (1000 / Interval));
                return Weight;
            }
            //天为负，权重最低
            if (Day < 0)
            {
                // The checks run in order and each one overwrites Weight, so the last negative
                // field wins. Day -1, Hour -1, Minute 5 and Second 0 give 10, and a negative
                // Second gives 1000 whatever the other fields hold. With no negative field, Weight
                // keeps whatever value it already had.
                Weight = 1;
            }
            //小时为负，权重低
            if (Hour < 0)
            {
                Weight = 10;
            }
            if (Minute < 0)
            {
                Weight = 16;
            }
            if (Second < 0)
            {
                Weight = 1000;
            }
            return Weight;
        }

        /// <summary>
        /// 获取后续执行时间列表
        /// </summary>
        /// <param name="current">要获取的时间戳开始时间，如果为0获取最新的根据schedule计算的时间</param>
        /// <param name="count">个数</param>
        /// <returns>时间戳列表</returns>
        public long[] GetNextTimeList(long current, int count)
        {
            // A start of 0 begins from the current time; a negative start is never advanced, so
            // every slot repeats that value; a positive start returns the following count times,
            // each computed from the one before.
            long _t = current == 0 ? ExtendMethods.ToLongTimeStamp(System.DateTime.Now) : current;
            // A count of 0 returns an empty array, and a negative count makes the allocation
            // throw.
            long[] _arr = new long[count];
            for (int _i = 0; _i < count; _i++)
            {
                if (_t > 0)
                {
                    // Each result is the starting point for the next call. If GetNextTime returns
                    // zero or less partway through, every later slot repeats that value.
                    _t = GetNextTime(_t);
                }
                _arr[_i] = _t;
            }
            return _arr;
        }

        /// <summary>
        /// 获取后续执行时间
        /// </summary>
        /// <param name="current">要获取的时间戳开始时间，如果为0获取最新的根据schedule计算的时间</param>
        /// <returns>时间戳</returns>
        public long GetNextTime(long current)
        {
            // The job passes itself as the schedule, so the result depends on the current timing
            // fields at the moment of the call.
            return TimerSchedule.GetNextTime(current, this);
        }

        /// <summary>
        /// 获取后续执行时间
        /// </summary>
        /// <returns>时间戳</returns>
        public long GetNextTime()
        {
            // Uses the current local time as the starting point, the same way the NextTime
            // property does.
            return TimerSchedule.GetNextTime(ExtendMethods.ToLongTimeStamp(System.DateTime.Now), this);
        }
        /// <summary>
        /// 转换为字符串
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The text comes entirely from the timing fields. The Description property also reads
            // it through this method.
            return TimerSchedule.GetDescription(this);
        }

        #region GeneratedCode
        /// <summary>
        /// 标题{ title, title}
        /// </summary>
        [StringType("title", "title", "标题", 22, 256)]
        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// 分组{ group, group}
        /// </summary>
        [StringType("group", "group", "分组", 23, 100)]
        public string Group
        {
            get;
            set;
        }

        /// <summary>
        /// 已禁用{ disabled, disabled}
        /// </summary>
        [IntegerType("disabled", "disabled", "已禁用", 24, 10)]
        public bool Disabled
        {
            get;
            set;
        }

        /// <summary>
        /// 有效期起{ starttime, starttime}
        /// </summary>
        [NumericType("starttime", "starttime", "有效期起", 26, 13)]
        public long StartTime
        {
            get;
            set;
        }

        /// <summary>
        /// 有效期止{ endtime, endtime}
        /// </summary>
        [NumericType("endtime", "endtime", "有效期止", 28, 13)]
        public long EndTime
        {
            get;
            set;
        }

        /// <summary>
        /// 状态{ status, status}
        /// </summary>
        [StringType("status", "status", "状态", 30, 256)]
        public LifeStatus Status
        {
            get;
            set;
        }


        /// <summary>
        /// 最后更新时间{ status_change_time, status_change_time}
        /// </summary>
        [IntegerType("status_change_time", "status_change_time", "最后更新时间", 31, 13)]
        public long StatusChangeTime
        {
            get;
            set;
        }

        /// <summary>
        /// 固定间隔{ isinterval, isinterval}
        /// </summary>
        [IntegerType("isinterval", "isinterval", "固定间隔", 32, 10)]
        public bool IsInterval
        {
            get;
            set;
        }

        /// <summary>
        /// 仅执行一次
        /// </summary>
        [PropertyFlag(PropertyFlag.Calculated | PropertyFlag.Display)]
        public bool IsOnce
        {
            get
            {
                // Checked case by case, this is true only when the job is not interval-based, no
                // time part is negative, a month and a year are set, and either Day is nonzero or
                // week mode is on. For example, Year 0 gives false, and IsWeek true lets Day be 0.
                if (
                    (!IsInterval)
                    && Second >= 0
                    && Minute >= 0
                    && Hour >= 0
                    && (IsWeek || Day != 0)
                    && Month != 0
                    && Year != 0
                    )
                    return true;
                return false;
            }

        }

        /// <summary>
        /// 固定间隔时长{ interval, 定间隔时长 }
        /// </summary>
        [NumericType("interval", "interval", "间隔时长", 34, 10, 2)]
        public long Interval
        {
            get;
            set;
        }

        /// <summary>
        /// 定时秒{ second, second}
        /// </summary>
        [IntegerType("second", "second", "定时秒", 36, 10)]
        public int Second
        {
            get;
            set;
        }

        /// <summary>
        /// 定时分{ minute, minute}
        /// </summary>
        [IntegerType("minute", "minute", "定时分", 38, 10)]
        public int Minute
        {
            get;
            set;
        }

        /// <summary>
        /// 定时时{ hour, hour}
        /// </summary>
        [IntegerType("hour", "hour", "定时时", 40, 10)]
        public int Hour
        {
            get;
            set;
        }

        /// <summary>
        /// 定时天{ day, day}
        /// </summary>
        [IntegerType("day", "day", "定时天", 42, 10)]
        public int Day
        {
            get;
            set;
        }

        /// <summary>
        /// 周{ isweek, isweek}
        /// </summary>
        [IntegerType("isweek", "isweek", "周", 44, 10)]
        public bool IsWeek
        {
            get;
            set;
        }

        /// <summary>
        /// 月{ month, month }
        /// </summary>
        [IntegerType("month", "month", "月", 46, 10)]
        public int Month
        {
            get;
            set;
        }

        /// <summary>
        /// 年{ year, year}
        /// </summary>
        [IntegerType("year", "year", "年", 48, 10)]
        public int Year
        {
            get;
            set;
        }


        /// <summary>
        /// 代码语言{ codetype, codetype }
        /// </summary>
        [StringType("codetype", "codetype", "代码语言", 50, 256)]
        public JobCodeType CodeType
        {
            get;
            set;
        }

        /// <summary>
        /// 代码{ code, 代码}
        /// </summary>
        [TextType("code", "代码", 52, 5000)]
        public string Code
        {
            get;
            set;
        }

        [PropertyFlag(PropertyFlag.Calculated | PropertyFlag.Display)]
        public string[] Refers
        {
            get
            {
                // Splits on commas with no trimming and keeps empty entries. For example, "a,,b"
                // yields three items and "a, b" yields "a" and " b". A null or empty ReferString
                // returns an empty array.
                if (!String.IsNullOrEmpty(ReferString))
                {
                    return ReferString.Split(new char[] { ',' });
                }
                return new string[] { };
            }
        }

        /// <summary>
        /// 代码{ refer, 代码}
        /// </summary>
        [TextType("refer", "代码", 52, 5000)]
        public string ReferString
        {
            get;
            set;
        }

        /// <summary>
        /// 已执行次数{ count, count}
        /// </summary>
        [IntegerType("count", "count", "已执行次数", 54, 10)]
        public int Count
        {
            get;
            set;
        }

        /// <summary>
        /// 运行结果{ result, result}
        /// </summary>
        [TextType("result", "result", "运行结果", 56, 256)]
        public string LastResult
        {
            get;
            set;
        }

        /// <summary>
        /// 最后一次执行时间{ lastexetime, lastexetime}
        /// </summary>
        [NumericType("lastexetime", "lastexetime", "最后一次执行时间", 57, 13)]
        public long LastExeTime
        {
            get;
            set;
        }

        /// <summary>
        /// 成功标志{ resultstatus, resultstatus}
        /// </summary>
        [StringType("resultstatus", "resultstatus", "成功标志", 58, 256)]
        public ProcessStatus ResultStatus
        {
            get;
            set;
        }

        /// <summary>
        /// 允许手动{ manualenabled, manualenabled}
        /// </summary>
        [IntegerType("manualenabled", "manualenabled", "允许手动", 60, 10)]
        public bool ManualEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// 分配失效时间{ expiretime, expiretime}
        /// </summary>
        [NumericType("expiretime", "expiretime", "分配失效时间", 62, 13)]
        public long HostExpireTime
        {
            get;
            set;
        }

        /// <summary>
        /// 权重{ weight, weight}
        /// </summary>
        [IntegerType("weight", "weight", "权重", 64, 10)]
        private int Weight
        {
            get;
            set;
        }

        /// <summary>
        /// 主机标识{ runhostid, runhostid}
        /// </summary>
        [StringType("runhostid", "runhostid", "主机标识", 66, 256)]
        public string RunHostId
        {
            get;
            set;
        }

        /// <summary>
        /// 绑定执行主机{ isfixed, isfixed}
        /// </summary>
        [IntegerType("isfixed", "isfixed", "绑定执行主机", 67, 10)]
        public bool IsFixed
        {
            get;
            set;
        }

        /// <summary>
        /// 主机类型{ runhosttype, runhosttype}
        /// </summary>
        [StringType("runhosttype", "runhosttype", "主机类型", 68, 256)]
        public RunHostType RunHostType
        {
            get;
            set;
        }

        /// <summary>
        /// 主机IP{ RunHostIP, hostip}
        /// </summary>
        [StringType("runhostip", "RunHostIP", "主机IP", 70, 256)]
        public string RunHostIP
        {
            get;
            set;
        }

        [PropertyFlag(PropertyFlag.Calculated | PropertyFlag.Display)]
        public string Description
        {
            get
            {
                // Rebuilt on every read by calling ToString, so it always matches the current
                // timing fields.
                return ToString();
            }
        }

        [PropertyFlag(PropertyFlag.Calculated | PropertyFlag.Display)]
        public long NextTime
        {
            get
            {
                // Computed afresh on every read from the current time and never stored, so two
                // reads can return different values.
                return GetNextTime(ExtendMethods.ToLongTimeStamp(DateTime.Now));
            }
        }
        #endregion
    }
}
