/*
 * Describes one API call log record, mapped by attributes to the log_api table with an id column.
 * It holds a message, start and end time stamps, and the request and response bodies, and its log
 * level starts as API. The attributes on each property give the column name, caption, order number
 * and size used by the model layer. GetIndex hands out rising numbers from a counter that all
 * instances share.
 */
using Torlador.Melbetro.Log;
using Torlador.Melbetro.ModelProvider;
using System;
using System.ComponentModel;
using Torlador.Melbetro;

namespace Torlador.Melbetro.Web.Log
{
    /// <summary>
    /// API调用日志
    /// </summary>
    [Serializable]
    [Table("API调用日志", "log_api", "id")]
    public class WebApiLog : UILogBase
    {
        /// <summary>
        /// 日志等级
        /// </summary>
        private UILogLevelTypes _logLevel = UILogLevelTypes.API;

        /// <summary>
        /// LogLevel starts as UILogLevelTypes.API for every new record, and the setter may change
        /// it.
        /// </summary>
        [PropertyFlag(PropertyFlag.PrimaryKeyRequired)]
        [DisplayName("日志等级")]
        [StringType("log_level", "日志等级", 31, 20, "", StringFormatType.None, "", false, false)]
        public override UILogLevelTypes LogLevel
        {
            get { return _logLevel; }
            set { _logLevel = value; }
        }

        /// <summary>
        /// Static, so one counter serves all WebApiLog instances in the process and starts again
        /// from zero with it.
        /// </summary>
        private static long index;

        /// <summary>
        /// 获取索引
        /// </summary>
        /// <returns></returns>
        public override string GetIndex()
        {
            // Increment before returning: the first call yields "1" and the next "2", whichever
            // instance is called.
            index++;
            return index.ToString();
        }

        /// <summary>
        /// Message
        /// </summary>
        [PropertyFlag(PropertyFlag.PrimaryKeyRequired)]
        [DisplayName("Message")]
        [StringType("message", "Message", 41, 200, "", StringFormatType.None, "", false, false)]
        public string Message
        {
            get;
            set;
        }

        /// <summary>
        /// Both time stamps default to the construction time converted by ToLongTimeStamp, so a
        /// record whose times are never set shows a near-zero span; set StartTime and EndTime to
        /// record the real request.
        /// </summary>
        private long _startTime = DateTime.Now.ToLongTimeStamp();
        /// <summary>
        /// 请求开始时间
        /// </summary>
        [PropertyFlag(PropertyFlag.TableField)]
        [IntegerType("start_time", "请求开始时间", 42, 20, 0, false, "", false, false)]
        public long StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        /// <summary>
        /// Initialized by its own DateTime.Now call, separately from StartTime.
        /// </summary>
        private long _endTime = DateTime.Now.ToLongTimeStamp();
        /// <summary>
        /// 请求结束时间
        /// </summary>
        [PropertyFlag(PropertyFlag.TableField)]
        [IntegerType("end_time", "请求结束时间", 43, 20, 0, false, "", false, false)]
        public long EndTime
        {
            get { return _endTime; }
            set { _endTime = value; }
        }

        /// <summary>
        /// 请求数据
        /// </summary>
        [PropertyFlag(PropertyFlag.PrimaryKeyRequired)]
        [DisplayName("请求数据")]
        [TextType("req_data", "请求数据", 50, 5000, "", "", false, false)]
        public string RequestData
        {
            // The request and response bodies are mapped as text columns with a size of 5000 in
            // their attributes, unlike the string-typed Message.
            get;
            set;
        }

        /// <summary>
        /// 返回数据
        /// </summary>
        [PropertyFlag(PropertyFlag.PrimaryKeyRequired)]
        [DisplayName("返回数据")]
        [TextType("rep_data", "返回数据", 51, 5000, "", "", false, false)]
        public string ResponseData
        {
            get;
            set;
        }
    }
}
