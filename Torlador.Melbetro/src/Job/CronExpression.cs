/*
 * Parses a space-separated cron string into one flag array per field when the object is built. The
 * constructor clears every flag, then each Init method reads its field through GetField and sets
 * the flag at each allowed value to 1. The properties hand out those arrays themselves, and
 * Expression keeps the raw text for IsOnce and ToString, which work on the string alone.
 * GetDayInWeek and GetDayInLastWeek turn a weekday rule into a day of the month and do not touch
 * the parsed flags.
 */
using System;
using System.Text;

namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// Cron格式解析
    /// </summary>
    internal class CronExpression
    {
        /// <summary>
        /// 秒列表
        /// </summary>
        public int[] Seconds
        {
            get
            {
                // Returns the backing array itself, not a copy, so a caller that writes into it
                // changes the parsed schedule; the same holds for every array property below.
                return seconds;
            }
            set
            {
                seconds = value;
            }
        }
        /// <summary>
        /// 分钟列表
        /// </summary>
        public int[] Minutes
        {
            get
            {
                return minutes;
            }
            set
            {
                minutes = value;
            }
        }
        /// <summary>
        /// 小时列表
        /// </summary>
        public int[] Hours
        {
            get
            {
                return hours;
            }
            set
            {
                hours = value;
            }

        }
        /// <summary>
        /// 天数
        /// </summary>
        public int[] Days
        {
            get
            {
                return days;
            }
            set
            {
                days = value;
            }
        }
        /// <summary>
        /// 月份
        /// </summary>
        public int[] Month
        {
            get
            {
                return month;
            }
            set
            {
                month = value;
            }
        }
        /// <summary>
        /// 周
        /// </summary>
        public int[] Weeks
        {
            get
            {
                return weeks;
            }
            set
            {
                weeks = value;
            }
        }
        /// <summary>
        /// 年
        /// </summary>
        public int[] Year
        {
            get
            {
                return year;
            }
            set
            {
                year = value;
            }
        }
        /// <summary>
        /// 表达式
        /// </summary>
        public string Expression
        {
            get
            {
                // Set only by the constructor, so it always matches the flags parsed from it.
                return _expression;
            }
        }
        /// <summary>
        /// These arrays are flags indexed by value: 1 means the value is allowed. Months are stored
        /// at month-1 and years at year-2019.
        /// </summary>
        private int[] seconds = new int[60];
        private int[] minutes = new int[60];
        private int[] hours = new int[24];
        private int[] days = new int[31];
        private int[] month = new int[12];
        private int[] weeks = new int[7];
        /// <summary>
        /// Years span 2019 to 2098; a year outside that range throws on indexing.
        /// </summary>
        private int[] year = new int[80];

        private string _expression = "";
        /// <summary>
        /// 传入Cron格式字符串
        /// </summary>
        public CronExpression(string expression)
        {
            // The raw text is stored before parsing because GetField re-reads it for every field.
            _expression = expression;
            // Every flag is reset to 0 first; the Init methods below only ever set flags to 1, so
            // anything not named in the expression stays 0.
            for (int i = 0; i < 60; i++)
            {
                seconds[i] = 0;
                minutes[i] = 0;
            }
            for (int i = 0; i < 24; i++)
            {
                hours[i] = 0;
            }
            for (int i = 0; i < 31; i++)
            {
                days[i] = 0;
            }
            for (int i = 0; i < 12; i++)
            {
                month[i] = 0;
            }
            for (int i = 0; i < 7; i++)
            {
                weeks[i] = 0;
            }
            for (int i = 0; i < 80; i++)
            {
                year[i] = 0;
            }
            // Fields in order: seconds, minutes, hours, day, month, week and an optional year.
            InitSeconds();

            InitMinutes();

            InitHours();

            InitDays();

            InitWeeks();

            InitMonth();

            InitYear();
        }

        //判断是否是一次性任务
        public bool IsOnce()
        {
            // Works on the raw text, not on the parsed flags. "?" does not count as repeating, so
            // "0 30 8 ? 3 2" is treated as once, while "0 30 8 * 3 2" is not.
            var _expre = _expression;
            // Any range, list, step or wildcard character means the expression repeats.
            if (_expre.Contains('-')
                || _expre.Contains(',')
                || _expre.Contains('/')
                || _expre.Contains('*')
                )
            {
                return false;
            }
            return true;
        }
        private void InitSeconds()
        {
            // The seconds field must be present: unlike day, week and year, a null field is not
            // checked here and fails on Contains.
            var _expre = GetField(0);
            // The forms are tested in this order and only the first match is parsed, so a field
            // holds one form. For "1-5,10" the range branch wins and "5,10" fails to parse.
            if (_expre == "*")
            {
                for (int i = 0; i < 60; i++)
                {
                    Seconds[i] = 1;
                }
            }
            else if (_expre.Contains('-'))
            {
                // An inclusive range, so "10-12" marks 10, 11 and 12. A bound above 59 throws
                // IndexOutOfRangeException.
                int start = int.Parse(_expre.Split('-')[0]);
                int end = int.Parse(_expre.Split('-')[1]);
                for (int i = start; i <= end; i++)
                {
                    Seconds[i] = 1;
                }
            }
            else if (_expre.Contains('/'))
            {
                int start = int.Parse(_expre.Split('/')[0]);
                int gap = int.Parse(_expre.Split('/')[1]);
                while (true)
                {
                    Seconds[start] = 1;
                    // A step fills start, start+gap and so on while the next value is below 60.
                    // For "5/20" that is 5, 25 and 45.
                    if (start + gap >= 60)
                    {
                        break;
                    }
                    else
                    {
                        start = start + gap;
                    }
                }
            }
            else if (_expre.Contains(','))
            {
                // The text is split again on each pass; for "0,15,30" the flags at 0, 15 and 30
                // are set.
                int len = _expre.Split(',').Length;

                for (int i = 0; i < len; i++)
                {
                    Seconds[int.Parse(_expre.Split(',')[i])] = 1;
                }
            }
            else
            {
                // A single number marks just that second, so "7" fires once a minute at second 7.
                Seconds[int.Parse(_expre)] = 1;
            }
        }

        private void InitMinutes()
        {
            // Parsed exactly like the seconds field, with the same 0 to 59 range and the same form
            // order.
            var _expre = GetField(1);
            if (_expre == "*")
            {
                for (int i = 0; i < 60; i++)
                {
                    Minutes[i] = 1;
                }
            }
            else if (_expre.Contains('-'))
            {
                int start = int.Parse(_expre.Split('-')[0]);
                int end = int.Parse(_expre.Split('-')[1]);
                for (int i = start; i <= end; i++)
                {
                    Minutes[i] = 1;
                }
            }
            else if (_expre.Contains('/'))
            {
                int start = int.Parse(_expre.Split('/')[0]);
                int gap = int.Parse(_expre.Split('/')[1]);
                while (true)
                {
                    Minutes[start] = 1;
                    if (start + gap >= 60)
                    {
                        break;
                    }
                    else
                    {
                        start = start + gap;
                    }
                }
            }
            else if (_expre.Contains(','))
            {
                int len = _expre.Split(',').Length;

                for (int i = 0; i < len; i++)
                {
                    Minutes[int.Parse(_expre.Split(',')[i])] = 1;
                }
            }
            else
            {
                Minutes[int.Parse(_expre)] = 1;
            }
        }
        private void InitHours()
        {
            // Same forms as seconds and minutes, but the range is 0 to 23.
            var _expre = GetField(2);
            if (_expre == "*")
            {
                for (int i = 0; i < 24; i++)
                {
                    Hours[i] = 1;
                }
            }
            else if (_expre.Contains('-'))
            {
                int start = int.Parse(_expre.Split('-')[0]);
                int end = int.Parse(_expre.Split('-')[1]);
                for (int i = start; i <= end; i++)
                {
                    Hours[i] = 1;
                }
            }
            else if (_expre.Contains('/'))
            {
                int start = int.Parse(_expre.Split('/')[0]);
                int gap = int.Parse(_expre.Split('/')[1]);
                while (true)
                {
                    Hours[start] = 1;
                    // The step stops before 24, so "0/6" marks 0, 6, 12 and 18.
                    if (start + gap >= 24)
                    {
                        break;
                    }
                    else
                    {
                        start = start + gap;
                    }
                }
            }
            else if (_expre.Contains(','))
            {
                int len = _expre.Split(',').Length;

                for (int i = 0; i < len; i++)
                {
                    Hours[int.Parse(_expre.Split(',')[i])] = 1;
                }
            }
            else
            {
                Hours[int.Parse(_expre)] = 1;
            }
        }
        private void InitMonth()
        {
            // Values are written 1 to 12 and stored one lower, so month 1 lands at index 0 and a 0
            // throws.
            var _expre = GetField(4);
            if (_expre == "*")
            {
                for (int i = 0; i < 12; i++)
                {
                    Month[i] = 1;
                }
            }
            else if (_expre.Contains('-'))
            {
                // For "3-5" the flags at indexes 2, 3 and 4 are set.
                int start = int.Parse(_expre.Split('-')[0]);
                int end = int.Parse(_expre.Split('-')[1]);
                for (int i = start; i <= end; i++)
                {
                    Month[i - 1] = 1;
                }
            }
            else if (_expre.Contains('/'))
            {
                int start = int.Parse(_expre.Split('/')[0]);
                int gap = int.Parse(_expre.Split('/')[1]);
                while (true)
                {
                    Month[start - 1] = 1;
                    // Months are 1-based, so a step stops before reaching 12. For "1/5" that is 1,
                    // 6 and 11.
                    if (start + gap >= 12)
                    {
                        break;
                    }
                    else
                    {
                        start = start + gap;
                    }
                }
            }
            else if (_expre.Contains(','))
            {
                int len = _expre.Split(',').Length;

                for (int i = 0; i < len; i++)
                {
                    // For "1,7" the flags at indexes 0 and 6 are set.
                    Month[int.Parse(_expre.Split(',')[i]) - 1] = 1;
                }
            }
            else
            {
                Month[int.Parse(_expre) - 1] = 1;
            }
        }
        private void InitYear()
        {
            // Only "*", a range or a single year are read. A missing seventh field counts as "*"
            // and enables all 80 years.
            var _expre = GetField(6);
            if (_expre is null || _expre == "*")
            {
                for (int i = 0; i < 80; i++)
                {
                    Year[i] = 1;
                }
                return;
            }
            if (_expre.Contains('-'))
            {
                int start = int.Parse(_expre.Split('-')[0]);
                int end = int.Parse(_expre.Split('-')[1]);
                // Both bounds are shifted by 2019, so "2020-2022" sets indexes 1 to 3.
                for (int i = start - 2019; i <= end - 2019; i++)
                {
                    Year[i] = 1;
                }
            }
            else
            {
                Year[int.Parse(_expre) - 2019] = 1;
            }
        }
        // The fields of the expression, split on spaces; a missing field reads as null.
        private string GetField(int index)
        {
            // Empty entries are dropped, so runs of spaces between fields do not shift the
            // indexes.
            var fields = _expression.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            return index < fields.Length ? fields[index] : null;
        }
        private void InitDays()
        {
            // "?" leaves the day open, so no day is marked.
            var _expre = GetField(3);
            if (_expre is null || _expre == "?")
            {
                return;
            }
            // Days are 1 to 31 and stored one lower; the month's real length is not consulted, so
            // day 31 is kept even for shorter months.
            if (_expre == "*")
            {
                for (int i = 0; i < 31; i++)
                {
                    Days[i] = 1;
                }
            }
            else if (_expre.Contains('-'))
            {
                int start = int.Parse(_expre.Split('-')[0]);
                int end = int.Parse(_expre.Split('-')[1]);
                for (int i = start; i <= end; i++)
                {
                    Days[i - 1] = 1;
                }
            }
            else if (_expre.Contains('/'))
            {
                int start = int.Parse(_expre.Split('/')[0]);
                int gap = int.Parse(_expre.Split('/')[1]);
                // Unlike the other steps, this loop runs up to 31 inclusive: "1/10" marks days 1,
                // 11, 21 and 31.
                for (int i = start; i <= 31; i += gap)
                {
                    Days[i - 1] = 1;
                }
            }
            else
            {
                // A single day such as "15" also goes through this branch, as a list of one.
                foreach (var d in _expre.Split(','))
                {
                    Days[int.Parse(d) - 1] = 1;
                }
            }
        }
        private void InitWeeks()
        {
            // Weekdays count from 0 (Sunday); "?" or "*" leaves the weekday open.
            var _expre = GetField(5);
            if (_expre is null || _expre == "?" || _expre == "*")
            {
                return;
            }
            // An inclusive range, so "1-5" marks Monday to Friday at indexes 1 to 5.
            if (_expre.Contains('-'))
            {
                int start = int.Parse(_expre.Split('-')[0]);
                int end = int.Parse(_expre.Split('-')[1]);
                for (int i = start; i <= end; i++)
                {
                    Weeks[i] = 1;
                }
            }
            else
            {
                // A single weekday such as "3" is handled as a list of one item.
                foreach (var w in _expre.Split(','))
                {
                    Weeks[int.Parse(w)] = 1;
                }
            }
        }

        private int GetDayInLastWeek(int year, int month, DayOfWeek day)
        {
            // Stepping back one second from the first of the next month gives the month's last
            // moment, so its DayOfWeek is that of the last day.
            DateTime _end = new DateTime(year, month, 1).AddMonths(1).AddSeconds(-1); //该月最后一天
            DayOfWeek _dayOfWeek = _end.DayOfWeek;
            // The number of days to step back from the month's last day to the requested weekday.
            // If the month ends on a Wednesday (3) and Monday (1) is wanted, dv = 2.
            int dv = (int)_dayOfWeek < (int)day ? 7 + (int)_dayOfWeek - (int)day : (int)_dayOfWeek - (int)day;

            // Counts back dv days from the month's length. A 30-day month ending on a Wednesday
            // gives 30 - 2 = 28 for its last Monday; one ending on a Monday gives 7 + 1 - 5 = 3
            // days back for Friday.
            return DateTime.DaysInMonth(year, month) - dv;
        }
        /// <summary>
        /// 获取一个月中 第i(1-6)个星期几（i表示第几个星期几）
        /// </summary>
        /// <param name="year">年份</param>
        /// <param name="month">月份</param>
        /// <param name="i">第几个星期几 （1-6）</param>
        /// <param name="day">周几  用DayOfWeek取值  Sunday..Saturday </param>
        public int GetDayInWeek(int year, int month, int i, DayOfWeek day)
        {
            int nWeekNow = 0;
            int nDay = 0;
            // Only the weekday of the 1st is needed; both branches start from it.
            DateTime dt = new DateTime(year, month, 1);
            DayOfWeek d = dt.DayOfWeek;
            // Gives the day of month for the i-th given weekday. When the weekday is on or after
            // the weekday of the 1st, the first occurrence falls in week one. For a month starting
            // on a Wednesday (3), the first Friday (5) is 7*(1-2)+5+5 = 3.
            if ((int)day >= (int)d)
            {
                nWeekNow = 7 - (int)d + 1;
                nDay = 7 * (i - 2) + nWeekNow + (int)day;

            }
            else
            {
                nWeekNow = 7 - (int)d + 1;
                // When the wanted weekday comes before that of the 1st, its first occurrence is in
                // the second calendar week. For a month starting on a Wednesday (3), the first
                // Monday (1) is 7*0 + 5 + 1 = 6.
                nDay = 7 * (i - 1) + nWeekNow + (int)day;
            }
            return nDay;
        }
        public override string ToString()
        {
            var expre = _expression;
            if (expre == null || expre.Length < 1)
            {
                return "cron表达式为空";
            }
            // Split on single spaces without dropping empty entries, unlike GetField, so a double
            // space changes the field count and the text comes out empty.
            string[] exps = expre.Split(' ');
            StringBuilder sb = new StringBuilder();


            // Only six-field expressions are described. They are read in the order seconds,
            // minutes, hours, day, month, week. Any other field count yields an empty string.
            if (exps.Length == 6)
            {
                // Fields are written month first, then week, day, hour, minute and second. "0 30 8
                // ? * 1-5" gives "每月星期一至星期五8时30分0秒".
                if (!exps[4].Equals("*"))
                {
                    sb.Append(exps[4]).Append("月");
                }
                else
                {
                    sb.Append("每月");
                }
                if (!exps[5].Equals("*") && !exps[5].Equals("?"))
                {
                    // Each week character is mapped on its own, so "1-5" reads as Monday "至"
                    // Friday; other characters are copied as they are.
                    foreach (char c in exps[5].ToCharArray())
                    {
                        switch (c)
                        {
                            case '0':
                                sb.Append("星期天");
                                break;
                            case '1':
                                sb.Append("星期一");
                                break;
                            case '2':
                                sb.Append("星期二");
                                break;
                            case '3':
                                sb.Append("星期三");
                                break;
                            case '4':
                                sb.Append("星期四");
                                break;
                            case '5':
                                sb.Append("星期五");
                                break;
                            case '6':
                                sb.Append("星期六");
                                break;
                            case '-':
                                sb.Append("至");
                                break;
                            default:
                                sb.Append(c);
                                break;
                        }

                    }
                }
                // A "?" day field is left out of the text entirely.
                if (!exps[3].Equals("?"))
                {
                    if (!exps[3].Equals("*"))
                    {
                        sb.Append(exps[3]).Append("日");
                    }
                    else
                    {
                        sb.Append("每日");
                    }
                }
                if (!exps[2].Equals("*"))
                {
                    sb.Append(exps[2]).Append("时");
                }
                else
                {
                    sb.Append("每时");
                }
                if (!exps[1].Equals("*"))
                {
                    sb.Append(exps[1]).Append("分");
                }
                else
                {
                    sb.Append("每分");
                }
                if (!exps[0].Equals("*"))
                {
                    sb.Append(exps[0]).Append("秒");
                }
                else
                {
                    sb.Append("每秒");
                }
            }
            // An empty string is returned both for expressions without six fields and when nothing
            // is appended.
            return sb.ToString();
        }
    }
}
