/*
 * A timer job that calls one workflow callback each time TimerProvider runs it. Each constructor
 * passes its schedule arguments to the base class along with a newly generated GUID string as the
 * id, so every instance gets a distinct id. SetHandler supplies the callback and may be called
 * before or after the timer starts.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Job;
using System;

namespace Torlador.Melbetro.Workflow
{
    /// <summary>
    /// 工作流定时器
    /// 定时执行设置的工作流处理委托，以此实现工作流调度
    /// </summary>
    public class WfSchedule : TimerProvider
    {
        /// <summary>
        /// 设置执行的工作流
        /// </summary>
        WfHandler _handler;

        public WfSchedule(long time)
            : base(Guid.NewGuid().ToString(), time)
        {

        }

        public WfSchedule(int interval)
            : base(Guid.NewGuid().ToString(), interval)
        {

        }



        public WfSchedule(string title, ITimerSchedule schedule, bool autoReset = true)
            : base(Guid.NewGuid().ToString(), title, schedule, autoReset)
        {
        }


        public WfSchedule(string title, int second, int minute, int hour = -1, bool autoReset = true)
            : base(Guid.NewGuid().ToString(), title, second, minute, hour, autoReset)
        {
        }

        public WfSchedule(string title, int second, int minute, int hour, int day = 0, int month = 0, int year = 0, bool autoReset = true)
            : base(Guid.NewGuid().ToString(), title, second, minute, hour, day, month, year, autoReset)
        {
        }

        public WfSchedule(string title, int second, int minute, int hour, DayOfWeek day, int month = 0, int year = 0, bool autoReset = true)
            : base(Guid.NewGuid().ToString(), title, second, minute, hour, day, month, year, autoReset)
        {
        }

        /// <summary>
        /// Replaces any earlier handler; passing null makes later runs do nothing.
        /// </summary>
        public void SetHandler(WfHandler handler)
        {
            _handler = handler;
        }

        /// <summary>
        /// With no handler set, a run does nothing. An exception thrown by the handler passes on to
        /// the base class, and the result is always null.
        /// </summary>
        protected override TimerResult Run(params string[] referList)
        {
            if (_handler != null)
            {
                _handler();
            }
            return null;
        }
    }
}
