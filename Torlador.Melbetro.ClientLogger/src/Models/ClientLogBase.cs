/*
 * Defines the shared shape of client-side log records, which the ORM persists. Its attributes map
 * each property to a column with a type, order and length, and to list or detail visibility. A
 * record is built, filled from the current request with MergeLogInfo, and written with Save.
 * Subclasses pick the table, supply LogType, and give a running index through GetIndex.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.ClientLogger.Core;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.ClientLogger.Models;

/// <summary>
/// The view named log_ui_view uses the same id and key columns that subclass tables such as
/// log_p_action declare.
/// </summary>
[UnionView("UI日志", "log_ui_view", "id", "key", "url", "")]
public abstract class ClientLogBase : BizObjectBase, IClientLogData
{
    /// <summary>
    /// Abstract so each subclass fixes its own kind. PageActionLog overrides it with its own column
    /// attributes and defaults it to PageAction.
    /// </summary>
    [PropertyView(ViewFlag.Column, "default")]
    [StringType("log_level", "日志分类", 31, 30, "", StringFormatType.Text, "", false, false)]
    [Text("日志分类", LangCode.zh_CN)]
    public abstract ClientLogType LogType { get; set; }

    /// <summary>
    /// Subclasses decide how indexes are counted. PageActionLog uses a process-wide counter.
    /// </summary>
    public abstract string GetIndex();

    /// <summary>
    /// MergeLogInfo fills this from the request's Referer, so it holds the page that sent the log,
    /// not the logging endpoint. The endpoint goes to LogApi.
    /// </summary>
    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column | ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
    [StringType("url", "URL", 24, 500, "", StringFormatType.Text, "", false, false)]
    [Text("URL", LangCode.zh_CN)]
    public string URL { get; set; }

    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column | ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
    [StringType("title", "标题", 26, 300, "", StringFormatType.Text, "", false, false)]
    [Text("标题", LangCode.zh_CN)]
    public string Title { get; set; }

    /// <summary>
    /// The value is declared as an integer column of width 13 and shown as a date down to
    /// milliseconds.
    /// </summary>
    [ColumnViewXtype("date", "yyyy-MM-dd HH:mm:ss fff", TextAlign.Center, null)]
    [PropertyView(ViewFlag.CanRead | ViewFlag.Column | ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
    [IntegerType("c_log_time", "客户端记录时间", 28, 13, 0, false, "", false, false)]
    public DateTime LogTime { get; set; }

    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column | ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
    [StringType("origin", "Origin", 32, 200, "", StringFormatType.Text, "", false, false)]
    [Text("Origin", LangCode.zh_CN)]
    public string Origin { get; set; }

    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column | ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
    [StringType("referer", "Referrer", 34, 200, "", StringFormatType.Text, "", false, false)]
    [Text("Referrer", LangCode.zh_CN)]
    public string Referrer { get; set; }

    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column | ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
    [StringType("referr", "渠道", 35, 30, "", StringFormatType.Text, "", false, false)]
    [Text("渠道", LangCode.zh_CN)]
    public string ReferrChannel { get; set; }

    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column | ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
    [StringType("user_agent", "UserAgent", 36, 1000, "", StringFormatType.Text, "", false, false)]
    [Text("UserAgent", LangCode.zh_CN)]
    public string UserAgent { get; set; }

    [StringType("browser_id", "浏览器ID", 39, 100, "", StringFormatType.Text, "", false, false)]
    [Text("浏览器ID", LangCode.zh_CN)]
    public string BrowserId { get; set; }

    [StringType("vendor", "设备品牌商", 40, 30, "", StringFormatType.Text, "", false, false)]
    [Text("设备品牌商", LangCode.zh_CN)]
    public string Vendor { get; set; }

    [StringType("platform", "平台", 41, 30, "", StringFormatType.Text, "", false, false)]
    [Text("平台", LangCode.zh_CN)]
    public string Platform { get; set; }

    [IntegerType("avail_w", "分辨率:宽", 42, 10, 0, false, "", false, false)]
    [Text("分辨率:宽", LangCode.zh_CN)]
    public int AvailWidth { get; set; }

    [IntegerType("avail_h", "分辨率:高", 43, 10, 0, false, "", false, false)]
    [Text("分辨率:高", LangCode.zh_CN)]
    public int AvailHeight { get; set; }

    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column | ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
    [StringType("client_ip", "客户端IP", 44, 50, "", StringFormatType.Text, "", false, false)]
    [Text("客户端IP", LangCode.zh_CN)]
    public string ClientIp { get; set; }

    /// <summary>
    /// Receives the URL of the request that delivered the log, set from info.URL in MergeLogInfo.
    /// </summary>
    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column, "default")]
    [StringType("log_api", "LogApi", 70, 2000, "", StringFormatType.Text, "", false, false)]
    [Text("LogApi", LangCode.zh_CN)]
    public string LogApi { get; set; }

    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column, "default")]
    [StringType("dnt", "DNT", 71, 2000, "", StringFormatType.Text, "", false, false)]
    [Text("DNT", LangCode.zh_CN)]
    public int DNT { get; set; }

    /// <summary>
    /// MergeLogInfo fills this only when it is still null or empty, so cookies set on the record
    /// earlier are kept over the request's cookies.
    /// </summary>
    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column | ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
    [StringType("cookies", "cookies", 72, 1000, "", StringFormatType.Text, "", false, false)]
    [Text("cookies", LangCode.zh_CN)]
    public string Cookies { get; set; }

    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column, "default")]
    [StringType("session_id", "会话ID", 73, 100, "", StringFormatType.Text, "", false, false)]
    [Text("会话ID", LangCode.zh_CN)]
    public string SessionId { get; set; }

    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column | ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
    [StringType("op_user", "操作人", 74, 40, "", StringFormatType.Text, "", false, false)]
    [Text("操作人", LangCode.zh_CN)]
    public string User { get; set; }

    /// <summary>
    /// After MergeLogInfo this holds an XxHash3 of the header value as lowercase hex. A null or
    /// empty header is stored as it came.
    /// </summary>
    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column, "default")]
    [StringType("auth", "Authorization", 76, 250, "", StringFormatType.Text, "", false, false)]
    [Text("Authorization", LangCode.zh_CN)]
    public string Authorization { get; set; }

    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column, "default")]
    [StringType("method", "Method", 160, 10, "", StringFormatType.Text, "", false, false)]
    [Text("Method", LangCode.zh_CN)]
    public string Method { get; set; }

    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column, "default")]
    [StringType("accept", "Accept", 162, 200, "", StringFormatType.Text, "", false, false)]
    [Text("Accept", LangCode.zh_CN)]
    public string Accept { get; set; }

    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column, "default")]
    [StringType("accept_encoding", "Accept-Encoding", 164, 200, "", StringFormatType.Text, "", false, false)]
    [Text("Accept-Encoding", LangCode.zh_CN)]
    public string AcceptEncoding { get; set; }

    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column, "default")]
    [IntegerType("content_length", "Content-Length", 165, 13, 0, false, "", false, false)]
    [Text("Content-Length", LangCode.zh_CN)]
    public long ContentLength { get; set; }

    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column | ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
    [StringType("content_type", "Content-Type", 166, 200, "", StringFormatType.Text, "", false, false)]
    [Text("Content-Type", LangCode.zh_CN)]
    public string ContentType { get; set; }

    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column | ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
    [StringType("remote_host", "Remote Host", 167, 200, "", StringFormatType.Text, "", false, false)]
    [Text("Host", LangCode.zh_CN)]
    public string RemoteHost { get; set; }

    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column | ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
    [StringType("from_unapp_id", "终端应用", 168, 100, "", StringFormatType.Text, "", false, false)]
    [Text("终端应用", LangCode.zh_CN)]
    public string FromUnionAppId { get; set; }

    [PropertyView(ViewFlag.CanWrite | ViewFlag.Column | ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
    [StringType("host_ip", "主机IP", 180, 30, "", StringFormatType.Text, "", false, false)]
    [Text("主机IP", LangCode.zh_CN)]
    public string HostIp { get; set; }

    /// <summary>
    /// Defaults to the local time at which the object is constructed, not the time it is saved.
    /// </summary>
    [ColumnViewXtype("date", "yyyy-MM-dd HH:mm:ss fff", TextAlign.Center, null)]
    [PropertyView(ViewFlag.CanRead | ViewFlag.Column | ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
    [IntegerType("s_log_time", "服务端记录时间", 30, 13, 0, false, "", false, false)]
    public DateTime ServerLogTime { get; set; } = DateTime.Now;


    /// <summary>
    /// Every record is created under the creator name "SYSTEM_" plus the value from GetInternalIp,
    /// whatever the client sends.
    /// </summary>
    public ClientLogBase()
    {
        base.Creator = "SYSTEM_" + GetInternalIp();
    }

    /// <summary>
    /// A null session silently does nothing. The type metadata is looked up from the runtime type,
    /// so the subclass's table and columns are used.
    /// </summary>
    public void Save(IDBSession dbSession)
    {
        if (dbSession != null)
        {
            MyType.GetType(GetType()).SaveObject(dbSession, null, this);
        }
    }

    /// <summary>
    /// Overwrites the request-derived fields from info, except Cookies. A null info leaves the
    /// record unchanged.
    /// </summary>
    public void MergeLogInfo(IRequestClientInfo info)
    {
        if (info != null)
        {
            // Accept and Accept-Encoding pass through MergeString to produce the single string
            // stored in each text column.
            Accept = StringHelper.MergeString(info.Accept);
            AcceptEncoding = StringHelper.MergeString(info.AcceptEncoding);
            ClientIp = info.ClientIp;
            ContentLength = info.ContentLength;
            ContentType = info.ContentType;
            if (string.IsNullOrEmpty(Cookies))
            {
                Cookies = info.Cookies;
            }
            LogApi = info.URL;
            Origin = info.Origin;
            URL = info.Referer;
            SessionId = info.SessionId;
            // Only a hash of the authorization is kept: the log tells callers apart without holding a
            // reusable credential.
            Authorization = string.IsNullOrEmpty(info.Authorization) ? info.Authorization : StringHelper.GetXxHash3(info.Authorization).ToString("x");
            UserAgent = info.UserAgent;
            Method = info.Method;
            DNT = info.DNT;
            RemoteHost = info.RemoteHostName;
            // The remote host IP has no column of its own here. It is stored in the inherited
            // Remark, and HostIp is left untouched.
            Remark = info.RemoteHostIp;
        }
    }
}
