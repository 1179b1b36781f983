/*
 * Defines the abstract base record for UI request logs, mapped by attributes onto the read-only
 * view view_log_ui and ordered by the ID field. Each property's StringType or IntegerType
 * attribute gives its column name, title and size. PropertyFlag marks which columns take part in
 * insert, update and filter lists. A log starts with end-user defaults from the constructor, is
 * filled from a RequestClientInfo through MergeLogInfo, and is written at once with Save. Derived
 * classes supply LogLevel and GetIndex.
 */
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.ModelProvider;
using Torlador.Melbetro.Web.Core;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Torlador.Melbetro.Web.Log
{
    [Table(title: "UI日志", name: "view_log_ui", dboType: DbObjectType.View, defReadOnly: true, defOrderField: IDAttribute.NAME, remark: null)]
    public abstract class UILogBase : BizObjectBase
    {
        /// <summary>
        /// Backing field for LogTime; it keeps 0 until LogTime is assigned.
        /// </summary>
        private long _logTime = 0;

        /// <summary>
        /// Abstract, so each concrete log type decides how its level is held; the column is
        /// non-null, 30 characters wide, and listed for filtering.
        /// </summary>
        [StringType(name: LOG_LEVEL, title: "日志级别", index: 31, size: 30, isNullable: false, dataConverter: null, formatType: StringFormatType.None)]
        [PropertyFlag(PropertyFlag.IN_UPDATE | PropertyFlag.IN_INSERT | PropertyFlag.IN_FILTER_LIST)]
        [DisplayName("日志级别")]
        public abstract UILogLevelTypes LogLevel { get; set; }

        /// <summary>
        /// Left to each derived log type; nothing in this class calls it.
        /// </summary>
        public abstract string GetIndex();

        /// <summary>
        /// The time is a long rather than a DateTime, under the 26-character LOG_TIME column. It is
        /// read-only in the UI and filterable, and unlike its neighbours it carries no DisplayName.
        /// </summary>
        [StringType(name: LOG_TIME, title: "记录时间", index: 30, size: 26, isNullable: false, dataConverter: null, formatType: StringFormatType.None)]
        [PropertyFlag(PropertyFlag.IN_UPDATE | PropertyFlag.IN_INSERT | PropertyFlag.IS_UI_READONLY | PropertyFlag.IN_FILTER_LIST)]
        public long LogTime
        { get { return _logTime; } set { _logTime = value; } }

        [StringType(name: OP_USER, title: "操作人", index: 40, size: 40, isNullable: false, dataConverter: null, formatType: StringFormatType.None)]
        [PropertyFlag(PropertyFlag.IN_UPDATE | PropertyFlag.IN_INSERT | PropertyFlag.IS_UI_READONLY | PropertyFlag.IN_FILTER_LIST)]
        [DisplayName("操作人")]
        public string User { get; set; }

        [StringType(name: FROM, title: "from", index: 50, size: 100, isNullable: false, dataConverter: null, formatType: StringFormatType.None)]
        [PropertyFlag(PropertyFlag.IN_UPDATE | PropertyFlag.IN_INSERT | PropertyFlag.IS_UI_READONLY)]
        [DisplayName("from")]
        public string From { get; set; }

        [StringType(name: "url", title: "URL", index: 60, size: 500, isNullable: false, dataConverter: null, formatType: StringFormatType.None)]
        [PropertyFlag(PropertyFlag.IN_UPDATE | PropertyFlag.IN_INSERT | PropertyFlag.IS_UI_READONLY)]
        [DisplayName("URL")]
        public string URL { get; set; }

        [StringType(name: METHOD, title: "Method", index: 62, size: 10, isNullable: false, dataConverter: null, formatType: StringFormatType.None)]
        [PropertyFlag(PropertyFlag.IN_UPDATE | PropertyFlag.IN_INSERT | PropertyFlag.IS_UI_READONLY)]
        [DisplayName("Method")]
        public string Method { get; set; }

        [StringType(name: ACCEPT, title: "Accept", index: 63, size: 200, isNullable: false, dataConverter: null, formatType: StringFormatType.None)]
        [PropertyFlag(PropertyFlag.IN_UPDATE | PropertyFlag.IN_INSERT | PropertyFlag.IS_UI_READONLY)]
        [DisplayName("Accept")]
        public string Accept { get; set; }

        [StringType(name: ACCEPT_ENCODING, title: "Accept-Encoding", index: 64, size: 200, isNullable: false, dataConverter: null, formatType: StringFormatType.None)]
        [PropertyFlag(PropertyFlag.IN_UPDATE | PropertyFlag.IN_INSERT | PropertyFlag.IS_UI_READONLY)]
        [DisplayName("Accept-Encoding")]
        public string AcceptEncoding { get; set; }

        [IntegerType(name: CONTENT_LENGTH, title: "Content-Length", index: 65, size: 10, numericScale: 0, isNullable: false, dataConverter: null)]
        [PropertyFlag(PropertyFlag.IN_UPDATE | PropertyFlag.IN_INSERT | PropertyFlag.IS_UI_READONLY)]
        [DisplayName("Content-Length")]
        public int ContentLength { get; set; }

        [StringType(name: CONTENT_TYPE, title: "Content-Type", index: 66, size: 200, isNullable: false, dataConverter: null, formatType: StringFormatType.None)]
        [PropertyFlag(PropertyFlag.IN_UPDATE | PropertyFlag.IN_INSERT | PropertyFlag.IS_UI_READONLY)]
        [DisplayName("Content-Type")]
        public string ContentType { get; set; }

        [StringType(name: HOST, title: "Host", index: 67, size: 200, isNullable: false, dataConverter: null, formatType: StringFormatType.None)]
        [PropertyFlag(PropertyFlag.IN_UPDATE | PropertyFlag.IN_INSERT | PropertyFlag.IS_UI_READONLY)]
        [DisplayName("Host")]
        public string Host { get; set; }

        [StringType(name: ORIGIN, title: "Origin", index: 68, size: 500, isNullable: false, dataConverter: null, formatType: StringFormatType.None)]
        [PropertyFlag(PropertyFlag.IN_UPDATE | PropertyFlag.IN_INSERT | PropertyFlag.IS_UI_READONLY)]
        [DisplayName("Origin")]
        public string Origin { get; set; }

        [StringType(name: REFERER, title: "Refer", index: 69, size: 200, isNullable: false, dataConverter: null, formatType: StringFormatType.None)]
        [PropertyFlag(PropertyFlag.IN_UPDATE | PropertyFlag.IN_INSERT | PropertyFlag.IS_UI_READONLY)]
        [DisplayName("Refer")]
        public string Refer { get; set; }

        [StringType(name: USER_AGENT, title: "UserAgent", index: 70, size: 1000, isNullable: false, dataConverter: null, formatType: StringFormatType.None)]
        [PropertyFlag(PropertyFlag.IN_UPDATE | PropertyFlag.IN_INSERT | PropertyFlag.IS_UI_READONLY)]
        [DisplayName("UserAgent")]
        public string UserAgent { get; set; }

        [StringType(name: "dnt", title: "DNT", index: 71, size: 2000, isNullable: false, dataConverter: null, formatType: StringFormatType.None)]
        [PropertyFlag(PropertyFlag.IN_UPDATE | PropertyFlag.IN_INSERT | PropertyFlag.IS_UI_READONLY)]
        [DisplayName("DNT")]
        public int DNT { get; set; }

        [StringType(name: COOKIES, title: "cookies", index: 72, size: 1000, isNullable: false, dataConverter: null, formatType: StringFormatType.None)]
        [PropertyFlag(PropertyFlag.IN_UPDATE | PropertyFlag.IN_INSERT | PropertyFlag.IS_UI_READONLY)]
        [DisplayName("cookies")]
        public string Cookies { get; set; }

        [StringType(name: SESSION_ID, title: "会话ID", index: 73, size: 100, isNullable: false, dataConverter: null, formatType: StringFormatType.None)]
        [PropertyFlag(PropertyFlag.IN_UPDATE | PropertyFlag.IN_INSERT | PropertyFlag.IS_UI_READONLY)]
        [DisplayName("会话ID")]
        public string SessionId { get; set; }

        /// <summary>
        /// Set to ENDUSER by the constructor; filterable like level, time, user and client IP.
        /// </summary>
        [StringType(name: LOG_TYPE, title: "日志类型", index: 74, size: 20, isNullable: false, dataConverter: null, formatType: StringFormatType.None)]
        [PropertyFlag(PropertyFlag.IN_UPDATE | PropertyFlag.IN_INSERT | PropertyFlag.IS_UI_READONLY | PropertyFlag.IN_FILTER_LIST)]
        [DisplayName("日志类型")]
        public LogSourceType LogType { get; set; }

        [StringType(name: CLIENT_IP, title: "客户端IP", index: 75, size: 150, isNullable: false, dataConverter: null, formatType: StringFormatType.None)]
        [PropertyFlag(PropertyFlag.IN_UPDATE | PropertyFlag.IN_INSERT | PropertyFlag.IS_UI_READONLY | PropertyFlag.IN_FILTER_LIST)]
        [DisplayName("客户端IP")]
        public string ClientIp { get; set; }

        /// <summary>
        /// Unlike the other columns it is nullable and has no PropertyFlag attribute, so it carries
        /// none of the insert, update or filter flags the others set.
        /// </summary>
        [StringType(name: "browser_id", title: "浏览器ID", index: 202, size: 256, isNullable: true, dataConverter: null, formatType: StringFormatType.None)]
        [DisplayName("浏览器ID")]
        public string BrowserId { get; set; }

        /// <summary>
        /// The widest string column here at 2500 characters; MergeLogInfo leaves it untouched.
        /// </summary>
        [StringType(name: ORIGIN_DATA, title: "原始数据", index: 76, size: 2500, isNullable: false, dataConverter: null, formatType: StringFormatType.None)]
        [PropertyFlag(PropertyFlag.IN_UPDATE | PropertyFlag.IN_INSERT | PropertyFlag.IS_UI_READONLY)]
        [DisplayName("原始数据")]
        public string OriginData { get; set; }

        public UILogBase()
        {
            // Every new log starts as an end-user log; LogType can be overwritten afterwards.
            this.LogType = LogSourceType.ENDUSER;
            // Creator names the machine rather than a person: the literal prefix SYSTEM_ followed
            // by what GetInternalIP on the base class returns.
            this.Creator = "SYSTEM_" + base.GetInternalIP();
        }

        [Description("立刻保存")]
        public void Save(IDBSession dbSession)
        {
            // Looks up the metadata for the runtime type, not UILogBase, so the derived class's
            // mapping is used. The write goes through the session passed in, which the caller
            // owns.
            MyType.GetType(this.GetType()).SaveObjects(dbSession, this);
        }

        /// <summary>
        /// Copies request details from info onto this log; a null info leaves the log unchanged.
        /// </summary>
        public void MergeLogInfo(RequestClientInfo info)
        {
            if (info != null)
            {
                // Accept and AcceptEncoding pass through StringHelper.MergeString before being
                // stored, while the other fields are copied as they are.
                this.Accept = StringHelper.MergeString(info.Accept);
                this.AcceptEncoding = StringHelper.MergeString(info.AcceptEncoding);
                this.ClientIp = info.ClientIp;
                this.ContentLength = info.ContentLength;
                this.ContentType = info.ContentType;
                // Cookies already set on this log win: the request's cookies are used only when
                // the field is null or empty.
                if (String.IsNullOrEmpty(this.Cookies))
                {
                    this.Cookies = info.Cookies;
                }
                this.DNT = info.DNT;
                // Host receives the host IP, while the host name is kept in Remark below.
                this.Host = info.HostIP;
                this.Origin = info.Origin;
                this.Refer = info.Refer;
                this.SessionId = info.SessionId;
                this.URL = info.URL;
                this.UserAgent = info.UserAgent;
                this.Remark = info.HostName;
                // Method is the last field copied. User, From, LogLevel, LogTime, BrowserId and
                // OriginData are not touched here and must be set separately.
                this.Method = info.Method;
            }
        }
    }
}
