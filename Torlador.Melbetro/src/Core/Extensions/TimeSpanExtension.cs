/*
 * Turns a TimeSpan into Chinese text: either every non-zero unit or only the largest unit that
 * fits.
 */
using System;

namespace Torlador.Melbetro.Core.Extensions
{
    /// <summary>
    /// 时间扩展
    /// </summary>
    public static class TimeSpanExtension
    {
        public static string GetSpanDisplay(this TimeSpan timeSpan, bool full = false)
        {
            var span = timeSpan;
            // In full mode, days, hours and minutes are added only when positive. For 1 day, 0
            // hours, 5 minutes and 3 seconds this gives 1天5分钟3秒.
            if (full)
            {
                var str = "";
                if (span.Days > 0)
                {
                    str += $"{span.Days}天";
                }
                if (span.Hours > 0)
                {
                    str += $"{span.Hours}小时";
                }
                if (span.Minutes > 0)
                {
                    str += $"{span.Minutes}分钟";
                }

                // Seconds are always appended, so a zero span gives 0秒 rather than an empty
                // string.
                str += $"{span.Seconds}秒";
                return str;
            }
            // The thresholds are strict. Exactly one day fails the first test and returns 24小时,
            // and 100 seconds (1.67 minutes) falls through to 100秒.
            if (span.TotalDays > 1)
            {
                return $"{(int)span.TotalDays}天";
            }
            if (span.TotalHours > 1)
            {
                return $"{(int)span.TotalHours}小时";
            }
            if (span.TotalMinutes > 2)
            {
                return $"{(int)span.TotalMinutes}分钟";
            }
            return $"{(int)span.TotalSeconds}秒";
        }
    }
}
