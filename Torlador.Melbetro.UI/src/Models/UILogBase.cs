/*
 * Provides the shared shape of the UI log records: request and client details, the user, a time, a
 * source and raw data, each exposed as an attribute-mapped property. Each subclass supplies its
 * own log level and index sequence. Construction marks every entry as UI-sourced and sets a system
 * creator string. A record can be filled from a RequestClientInfo through MergeLogInfo and written
 * through Save, which resolves type metadata from the concrete runtime type.
 */
using System;
using System.Linq;
using System.Text;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ModelProvider;
using Torlador.Melbetro.Web.Core;
using Torlador.Melbetro.Helpers;
using System.ComponentModel;
using Torlador.Melbetro.Net;
using Torlador.Melbetro.UI.Core;

namespace Torlador.Melbetro.UI.Models
{ 
    /// <summary>
    /// UI日志
    /// </summary>
    [Table("UI日志", "view_log_ui", "", "id")]
    public abstract class UILogBase : BizObjectBase
    {
        /// <summary>
        /// Backing field for LogTime. It starts at 0, so an entry whose time is never assigned
        /// keeps 0.
        /// </summary>
        long _logTime;
        /// <summary>
        /// 日志等级
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnList | PropertyFlag.CanWrite)]
        [StringType("log_level", "日志级别", 31, 30)]
        [DisplayName("日志级别")]
        public abstract UILogLevelTypes LogLevel { get; set; }

        /// <summary>
        /// Each subclass keeps its own static counter, so PerformanceEntryLog and WebApiLog produce
        /// independent sequences that can both return "1".
        /// </summary>
        public abstract string GetIndex();

        /// <summary>
        /// 记录时间
        /// </summary>
        [StringType("log_time", "记录时间", 30, 26)]
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        public long LogTime
        {
            get { return _logTime; }
            // Stores the value as given, with no conversion or range check.
            set { _logTime = value; }
        }

        /// <summary>
        /// 操作人
        /// </summary>
        [PropertyFlag(PropertyFlag.CanWrite | PropertyFlag.VisbileOnDetail)]
        [StringType("op_user", "操作人", 40, 40)]
        [DisplayName("操作人")]
        public string User { set; get; }

        

            /// <summary>
        /// 来源
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("from", "from", 50, 100)]
        [DisplayName("from")]
        public string From { set; get; }

        /// <summary>
        /// 地址
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("url", "URL", 60, 500)]
        [DisplayName("URL")]
        public string URL { set; get; }

        /// <summary>
        /// 请求方式
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("method", "Method", 62, 10)]
        [DisplayName("Method")]
        public string Method { set; get; }


        /// <summary>
        /// Accept
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("accept", "Accept", 63, 200)]
        [DisplayName("Accept")]
        public string Accept { get; set; }

        /// <summary>
        /// 接受编码
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("accept_encoding", "Accept-Encoding", 64, 200)]
        [DisplayName("Accept-Encoding")]
        public string AcceptEncoding { get; set; }

        /// <summary>
        /// 内容长度
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [IntegerType("content_length", "Content-Length", 65, 10)]
        [DisplayName("Content-Length")]
        public int ContentLength { get; set; }

        /// <summary>
        /// 内容类型
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("content_type", "Content-Type", 66, 200)]
        [DisplayName("Content-Type")]
        public string ContentType { get; set; }

        /// <summary>
        /// 远程地址
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("host", "Host", 67, 200)]
        [DisplayName("Host")]
        public string Host { get; set; }

        /// <summary>
        /// Origin
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("origin", "Origin", 68, 500)]
        [DisplayName("Origin")]
        public string Origin { get; set; }

        /// <summary>
        /// Refer
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("referer", "Refer", 69, 200)]
        [DisplayName("Refer")]
        public string Refer { get; set; }

        /// <summary>
        /// UA
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("user_agent", "UserAgent", 70, 1000)]
        [DisplayName("UserAgent")]
        public string UserAgent { get; set; }

        /// <summary>
        /// DNT
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("dnt", "DNT", 71, 2000)]
        [DisplayName("DNT")]
        public int DNT { get; set; }


        /// <summary>
        ///cookies
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("cookies", "cookies", 72, 1000)]
        [DisplayName("cookies")]
        public string Cookies { get; set; }

        /// <summary>
        /// 会话ID
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("session_id", "会话ID", 73, 100)]
        [DisplayName("会话ID")]
        public string SessionId { get; set; }

        /// <summary>
        /// 日志类型
        /// </summary>

        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("log_type", "日志类型", 74, 20)]
        [DisplayName("日志类型")]
        public LogSourceType LogType { get; set; }

        /// <summary>
        /// IP
        /// </summary>
        [PropertyFlag(PropertyFlag.CanWrite | PropertyFlag.VisbileOnDetail)]
        [StringType("client_ip", "客户端IP", 75, 150)]
        [DisplayName("客户端IP")]
        public string ClientIp { get; set; }

        /// <summary>
        /// 浏览器ID
        /// </summary>
        [StringType("browser_id", "浏览器ID", 202, 256)]
        [DisplayName("浏览器ID")]
        public string BrowserId { set; get; }

        /// <summary>
        /// 原始数据
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnDetail | PropertyFlag.CanWrite)]
        [StringType("origin_data","原始数据",76,2500)]
        [DisplayName("原始数据")]
        public string OriginData { get; set; }
        /// <summary>
        /// 构造
        /// </summary>
        public UILogBase()
        {
            // Set here so every subclass starts with a UI source type. A caller can still
            // overwrite it afterwards because the property has a public setter.
            this.LogType = LogSourceType.UI;
            // Concatenates the fixed prefix SYSTEM_ with whatever GetInternalIP returns, so at
            // construction Creator always begins with SYSTEM_. The separate User property is left
            // null here.
            this.Creator = "SYSTEM_" + GetInternalIP();
        }


        /// <summary>
        /// 存储
        /// </summary>
        [Description("立刻保存")]
        public void Save(IDBSession dbSession)
        {
            // Passes the object's runtime type rather than UILogBase, so a PerformanceEntryLog or
            // WebApiLog is resolved with its own Table attribute and properties. The given session
            // is used for the write, and this object is the only item passed to it.
            MyType.GetType(this.GetType(), false).SaveObjects(dbSession, this);
        }


        /// <summary>
        /// 合并
        /// </summary>
        public void MergeLogInfo(RequestClientInfo info)
        {
            // A null info leaves the entry untouched. Otherwise every field below is overwritten
            // from info, except Cookies, which is filled only when empty.
            if (info != null)
            {
                // Both Accept fields pass through StringHelper.MergeString before being stored,
                // while the remaining values are copied as they are.
                Accept = StringHelper.MergeString(info.Accept);

                AcceptEncoding = StringHelper.MergeString(info.AcceptEncoding);

                ClientIp = info.ClientIp;

                ContentLength = info.ContentLength;

                ContentType = info.ContentType;

                // Cookies already set on the entry win: info.Cookies is used only when the current
                // value is null or empty, so calling this twice keeps the first non-empty cookies.
                if (string.IsNullOrEmpty(this.Cookies))
                {
                    this.Cookies = info.Cookies;
                }

                DNT = info.DNT;

                // Host takes the IP form from info, while the host name goes into the inherited
                // Remark field further down.
                Host = info.HostIP;

                Origin = info.Origin;

                Refer = info.Refer;

                SessionId = info.SessionId;

                URL = info.URL;

                UserAgent = info.UserAgent;

                // Overwrites any Remark already set on this entry, even when info.HostName is
                // null.
                Remark = info.HostName;

                // User, From, BrowserId, OriginData, LogTime and LogType are not touched by this
                // merge and keep their earlier values.
                Method = info.Method;
            }
        }
    }
}
