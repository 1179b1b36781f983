using System;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Job;
using Xunit;

namespace Tests.P013;

public class ScheduleTests
{
    private static long Ts(int y, int mo, int d, int h, int mi, int s) => new DateTime(y, mo, d, h, mi, s).ToLongTimeStamp();

    [Fact]
    public void CronScheduleOfAJobWorkerGivesTheNextDailyTimes()
    {
        var schedule = new JobWorkerAttribute("daily", "0 30 8 * * ?").GetTimerSchedule();

        var next = schedule.GetNextTimeList(Ts(2025, 1, 1, 9, 0, 0), 2);

        Assert.Equal(new[] { Ts(2025, 1, 2, 8, 30, 0), Ts(2025, 1, 3, 8, 30, 0) }, next);
        Assert.False(schedule.IsOnce);
    }

    [Fact]
    public void CronWeekdayAndStepFieldsAreReadEachFromItsOwnPlace()
    {
        // 2025-01-01 is a Wednesday; week field 1 = Monday, minutes 0/15 = 0,15,30,45
        var schedule = new TimerSchedule("0 0/15 9 ? * 1");

        Assert.Equal(ScheduleType.Week, schedule.Type);
        Assert.Equal(new[] { Ts(2025, 1, 6, 9, 0, 0), Ts(2025, 1, 6, 9, 15, 0) },
            schedule.GetNextTimeList(Ts(2025, 1, 1, 9, 0, 0), 2));
    }

    [Fact]
    public void OnceIntervalAndEndTimeRules()
    {
        var once = new TimerSchedule(new DateTime(2025, 3, 1, 10, 0, 0));
        Assert.True(once.IsOnce);
        Assert.Equal(Ts(2025, 3, 1, 10, 0, 0), once.GetNextTime(Ts(2025, 2, 1, 0, 0, 0)));
        Assert.Equal(0, once.GetNextTime(Ts(2025, 3, 1, 10, 0, 0)));

        var start = Ts(2025, 1, 1, 0, 0, 0);
        var interval = new TimerSchedule(60) { StartTime = start, EndTime = start + 150_000 };
        Assert.Equal(start, interval.GetNextTime(start - 5_000));
        Assert.Equal(start + 120_000, interval.GetNextTime(start + 90_000));
        Assert.Equal(0, interval.GetNextTime(start + 130_000));
    }
}
