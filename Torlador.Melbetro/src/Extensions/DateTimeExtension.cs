/*
 * Converts DateTime values to relative text, formatted strings and Unix-style timestamps, and
 * turns such timestamps back into local DateTime values. Every timestamp method measures from the
 * Unix epoch converted to local time, so DateTime inputs are treated as local time and outputs are
 * local. Short values are padded with trailing zeros to a fixed digit count rather than rejected.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Helpers;

namespace Torlador.Melbetro.Extensions
{
    public static class DateTimeExtension
    {
        /// <summary>
        /// 得到文本描述
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static string GetSpanDisplay(this DateTime dateTime)
        {
            // Only times on today's date get relative text. Any other day, earlier or later,
            // prints the full date and time.
            if (DateTime.Today == dateTime.Date)
            {
                //当天
                TimeSpan ts = DateTime.Now - dateTime;
                // Hours and minutes are truncated. 90 minutes ago gives 1小时前. Exactly 60 minutes
                // is not more than one hour, so it gives 60分钟前. A time later today has a negative
                // span and gives 刚刚.
                if (ts.TotalHours > 1)
                {
                    return ((int)ts.TotalHours).ToString() + "小时前";
                }
                else if (ts.TotalMinutes > 2)
                {
                    return ((int)ts.TotalMinutes).ToString() + "分钟前";
                }
                else
                {
                    return "刚刚";
                }
            }
            else
            {
                return dateTime.ToString("yyyy-MM-dd HH:mm:ss") ?? "";
            }
        }

        /// <summary>
        /// 转换时间戳（13位）
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static long ToLongTimeStamp(this DateTime time)
        {
            // The Unix epoch is read as UTC and moved to local time, so subtracting its ticks from
            // a local time yields ticks since the epoch.
            DateTime bt = TimeZoneInfo.ConvertTimeFromUtc(new DateTime(1970, 1, 1, 0, 0, 0, 0), TimeZoneInfo.Local);
            // Dividing the ticks by 10,000 gives milliseconds.
            long r = (time.Ticks - bt.Ticks) / 10000;
            // A count with fewer than 13 digits is scaled up to 13, so a 12-digit count is
            // multiplied by 10. With more than 13 digits the power is below 1, the int cast
            // truncates it to 0, and the result becomes 0.
            return r * (int)Math.Pow(10, 13 - r.ToString().Length);
        }

        /// <summary>
        /// 转换时间戳（10位）
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static int ToShortTimeStamp(this DateTime time)
        {
            DateTime bt = TimeZoneInfo.ConvertTimeFromUtc(new DateTime(1970, 1, 1, 0, 0, 0, 0), TimeZoneInfo.Local);
            long r = (time.Ticks - bt.Ticks) / 10000;
            // Dividing milliseconds by 1,000 gives seconds, which are then scaled up to 10 digits
            // the same way.
            r = r / 1000;//10位
            return (int)(r * (int)Math.Pow(10, 10 - r.ToString().Length));
        }

        /// <summary>
        /// 将日期时间按格式转换为字符串
        /// </summary>
        /// <param name="time">日期时间</param>
        /// <param name="formatType">格式类型</param>
        /// <returns></returns>
        public static string ToString(this DateTime time, DateTimeFormatType formatType)
        {
            // A DateTimeFormatType argument makes the compiler pick this extension, since no
            // DateTime.ToString instance overload accepts that type.
            return StringHelper.GetFormatTimeString(time, formatType);
        }

        /// <summary>
        /// 转换时间戳为DateTime类型
        /// </summary>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        public static DateTime ToDateTime(this long timeStamp)
        {
            DateTime bt = TimeZoneInfo.ConvertTimeFromUtc(new DateTime(1970, 1, 1, 0, 0, 0, 0), TimeZoneInfo.Local);
            // Padding to 17 digits turns both common stamp lengths into ticks. A 10-digit seconds
            // value gains seven zeros, which is ten million ticks per second. A 13-digit
            // milliseconds value gains four zeros, which is ten thousand ticks per millisecond.
            string t = timeStamp.ToString().PadRight(17, '0');
            TimeSpan sp = new TimeSpan(long.Parse(t));
            return bt + sp;
        }

        /// <summary>
        /// 转换时间戳为DateTime类型
        /// </summary>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        public static DateTime ToDateTime(this int timeStamp)
        {
            // The int is first scaled to 13 digits through a double, so a 10-digit seconds value
            // becomes milliseconds before the long overload pads it further.
            return ((long)(timeStamp * Math.Pow(10, 13 - timeStamp.ToString().Length))).ToDateTime();
        }

        /// <summary>
        /// 转换时间戳为DateTime类型,返回日期字符串
        /// </summary>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        public static string ToDateTimeString(this long timeStamp, DateTimeFormatType formatType)
        {
            return (timeStamp).ToDateTime().ToString(formatType);
        }
        /// <summary>
        /// 转换时间戳为DateTime类型,返回日期字符串
        /// </summary>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        public static string ToDateTimeString(this int timeStamp, DateTimeFormatType formatType)
        {
            return (timeStamp).ToDateTime().ToString(formatType);
        }
    }
}
