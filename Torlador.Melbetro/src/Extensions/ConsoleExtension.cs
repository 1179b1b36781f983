/*
 * Queues log lines in a static queue and prints each one to the console as a timestamp, a
 * bracketed level and a coloured message. WriteLog enqueues a line and starts draining unless a
 * drain is already running. The drain loops until the queue is empty, so lines added meanwhile are
 * printed by the loop already running.
 */
using Torlador.Melbetro.Log;
using System.Collections.Concurrent;

namespace Torlador.Melbetro.Extensions
{
    public static class ConsoleExtension
    {
        private static ConcurrentQueue<LogMessage> _msg_queue = new ConcurrentQueue<LogMessage>();
        /// <summary>
        /// Set while Output runs, so a WriteLog call made during the drain only enqueues and leaves
        /// the printing to the running loop.
        /// </summary>
        private static bool __is_output = false;

        /// <summary>
        /// 写入日志到控制台
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="level"></param>
        /// <param name="msg"></param>
        public static void WriteLog(this TextWriter writer, LogLevel level,string msg)
        {
            // DarkGray is the message colour when none is given.
            writer.WriteLog(level,msg, ConsoleColor.DarkGray);
        }

        /// <summary>
        /// 写入日志到控制台
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="level"></param>
        /// <param name="msg"></param>
        public static void WriteLog(this TextWriter writer, LogLevel level, string msg,ConsoleColor textColor)
        {
            // The writer this method extends is not written to; every line goes to Console. The
            // timestamp is local time to the millisecond.
            _msg_queue.Enqueue(new LogMessage { Level = level, Title = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff")??"", Message=msg, Color=textColor });
            if (!__is_output)
            {
                Output();
            }
        }

        #region Private Methods

        /// <summary>
        /// 输出缓存中的LOG到控制台
        /// </summary>
        private static void Output()
        {
            __is_output = true;
            while (_msg_queue.Count > 0)
            {
                if (_msg_queue.TryDequeue(out LogMessage msg))
                {
                    switch (msg.Level)
                    {
                        default:
                            // The level name is padded to five characters, so Info prints as 【Info
                            // 】 and names of up to five letters line up.
                            Console.Write(msg.Title + "【" + msg.Level.ToString().PadRight(5, ' ') + "】");
                            break;
                    }
                    // Only the message text takes the colour; ResetColor restores it before the
                    // line break.
                    Console.ForegroundColor = msg.Color;
                    Console.Write(msg.Message);
                    Console.ResetColor();
                    Console.WriteLine();
                }
            }
            __is_output = false;
        }
        #endregion
        class LogMessage
        {
            public string Title { get; set; }
            public LogLevel Level { get; set; }
            public string Message { get; set; }
            public ConsoleColor Color { get; set; }
        }
    }
}
