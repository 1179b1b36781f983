/*
 * Records one API call as a UI log entry, adding a message, request and response bodies, and start
 * and end timestamps to the fields of UILogBase. Unlike PerformanceEntryLog, its log level is
 * stored and can be changed, defaulting to API.
 */
using System;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Db.MySql;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ModelProvider;
using System.ComponentModel;
using Torlador.Melbetro.UI.Core;

namespace Torlador.Melbetro.UI.Models
{
    /// <summary>
    /// API调用日志
    /// </summary>
    [Serializable]
    [Table("API调用日志", "log_api", "id")]

    public class WebApiLog : UILogBase
    {
        /// <summary>
        /// Default returned by LogLevel until a value is assigned.
        /// </summary>
        UILogLevelTypes _logLevel = UILogLevelTypes.API;
        static long index = 0;

        /// <summary>
        /// Field initializers run before the UILogBase constructor, so both timestamps hold the
        /// creation time from the start. Each reads DateTime.Now separately, so EndTime can equal
        /// StartTime or be slightly later until either is assigned.
        /// </summary>
        long _startTime = DateTime.Now.ToLongTimeStamp();
        long _endTime = DateTime.Now.ToLongTimeStamp();
        /// <summary>
        /// 日志等级
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("log_level", "日志等级", 31, 20)]
        [DisplayName("日志等级")]
        public override UILogLevelTypes LogLevel
        {
            get
            {
                return _logLevel;
            }
            set
            {
                _logLevel = value;
            }
        }

        public override string GetIndex()
        {
            // Increments the static counter shared by all WebApiLog instances and returns the new
            // value as text, so the first call yields "1".
            index++;
            return index.ToString();
        }

        /// <summary>
        /// Message
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("message", "Message", 41, 200)]
        [DisplayName("Message")]
        public string Message { get; set; }


        /// <summary>
        /// 请求开始时间
        /// </summary>
        [PropertyFlag(PropertyFlag.TableField)]
        [IntegerType("start_time", "请求开始时间", 42, 20)]
        public long StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                _startTime = value;
            }
        }

        /// <summary>
        /// 请求结束时间
        /// </summary>
        [PropertyFlag(PropertyFlag.TableField)]

        [IntegerType("end_time", "请求结束时间", 43, 20)]
        public long EndTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                _endTime = value;
            }
        }


        /// <summary>
        /// 请求数据
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [TextType("req_data", "请求数据", 50, 5000)]
        [DisplayName("请求数据")]
        public string RequestData { get; set; }

        /// <summary>
        /// 返回数据
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [TextType("rep_data", "返回数据", 51, 5000)]
        [DisplayName("返回数据")]
        public string ResponseData { get; set; }
    }
}
