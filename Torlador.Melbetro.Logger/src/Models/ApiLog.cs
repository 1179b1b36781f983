/*
 * Holds one API call as a database record in table log_api, split into sub-tables by a year_month
 * key. Attributes on each property name its column and label; PropertyView flags choose where the
 * value is shown. A caller copies request details from an IRequestClientInfo with MergeLogInfo,
 * sets timing and payloads, then calls Save with a session to write the row using the type's
 * metadata. A static counter shared by all instances gives out sequence strings through GetIndex
 * until ResetIndex sets it back to zero.
 */
using System;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.Logger.Models;

[Table("API调用日志", "log_api")]
[TablePartitioner("year_month","分表标识")]
[Serializable]
public class ApiLog:BizObjectBase
{
    private long _logTime;
    /// <summary>
    /// Static, so the sequence that GetIndex hands out runs across every ApiLog object rather than
    /// restarting for each log.
    /// </summary>
    private static long index;

    #region property of ApiLog

    /// <summary>
    /// The value is held as a long, while its column attribute is StringType.
    /// </summary>
    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    [StringType("log_time", "记录时间", 30, 26)]
    public long LogTime
    {
        get { return _logTime; }
        set { _logTime = value; }
    }
    #region table type 28 op_user:---

    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    [StringType("op_user","操作人",40,40)]
    [Text("操作人",LangCode.zh)] public string? User {get;set;}
    #endregion ---

    #region table type 28 url:---

    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    [StringType("url", "URL",60,500)]
    [Text("URL",LangCode.zh)]
    public string? URL {get;set;}
    #endregion ---

    #region table type 28 method:---
    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    [StringType("method", "Method",62,10)]
    [Text("Method",LangCode.zh)]
    public string? Method {get;set;}
    #endregion ---

    #region table type 28 accept:---
    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    [StringType("accept", "Accept",63,200)]
    [Text("Accept",LangCode.zh)]
    public string? Accept {get;set;}
    #endregion ---

    #region table type 28 accept_encoding:---
    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    [StringType("accept_encoding", "Accept-Encoding",64,200)]
    [Text("Accept-Encoding",LangCode.zh)]
    public string? AcceptEncoding {get;set;}
    #endregion ---

    #region table type 28 content_length:---
    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    [IntegerType("content_length", "Content-Length",65,13)]
    [Text("Content-Length",LangCode.zh)]
    public long ContentLength {get;set;}
    #endregion ---

    #region table type 28 content_type:---
    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    [StringType("content_type", "Content-Type",66,200)]
    [Text("Content-Type",LangCode.zh)]
    public string? ContentType {get;set;}
    #endregion ---

    #region table type 28 host:---
    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    [StringType("host", "Host",67,200)]
    [Text("Host",LangCode.zh)]
    public string? Host {get;set;}
    #endregion ---

    #region table type 28 origin:---
    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    [StringType("origin", "Origin",68,500)]
    [Text("Origin",LangCode.zh)]
    public string? Origin {get;set;}
    #endregion ---

    #region table type 28 referer:---
    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    [StringType("referer", "Referer",69,200)]
    [Text("Refer",LangCode.zh)]
    public string? Referer {get;set;}
    #endregion ---

    #region table type 28 user_agent:---
    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    [StringType("user_agent", "UserAgent",70,1000)]
    [Text("UserAgent",LangCode.zh)]
    public string? UserAgent {get;set;}
    #endregion ---

    #region table type 28 dnt:---
    /// <summary>
    /// DNT is an int in code, but its column is declared with StringType.
    /// </summary>
    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    [StringType("dnt", "DNT",71,2000)]
    [Text("DNT",LangCode.zh)]
    public int DNT { get; set; }
    #endregion ---

    #region table type 28 cookies:---
    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    [StringType("cookies", "cookies",72,1000)]
    [Text("cookies",LangCode.zh)]
    public string? Cookies { get; set; }
    #endregion ---

    #region table type 28 session_id:---
    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    [StringType("session_id", "会话ID", 73, 100)]
    [Text("会话ID", LangCode.zh)]
    public string? SessionId { get; set; }
    #endregion ---

    #region table type 28 auth:---
    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    [StringType("auth", "Authorization", 74, 250)]
    [Text("Authorization", LangCode.zh)]
    public string? Authorization { get; set; }
    #endregion ---

    #region table type 28 client_ip:---
    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    [StringType("client_ip", "客户端IP", 75, 150)]
    [Text("客户端IP", LangCode.zh)]
    public string? ClientIp { get; set; }
    #endregion ---

    #region table type 28 browser_id:---
    /// <summary>
    /// Unlike its neighbours, BrowserId has no PropertyView attribute, so it gets none of the read
    /// or detail flags. MergeLogInfo never sets it.
    /// </summary>
    [StringType("browser_id", "浏览器ID", 76, 202)]
    [Text("浏览器ID", LangCode.zh)]
    public string? BrowserId { get; set; }
    #endregion ---

    #region table type 28 host_ip:---
    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    [StringType("host_ip", "主机IP", 80, 30)]
    [Text("主机IP", LangCode.zh)]
    public string? HostIp { get; set; }
    #endregion ---

    #region table type 28 from_unapp_id:---
    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    [StringType("from_unapp_id", "终端应用", 82, 100)]
    [Text("终端应用", LangCode.zh)]
    public string? FromAppId { get; set; }
    #endregion ---

    #region table type 28 message:---
    /// <summary>
    /// ApiDescription is stored in the column named message, not in one matching its property name.
    /// </summary>
    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    [StringType("message", "Message", 44, 200)]
    [Text("Message", LangCode.zh)]
    public string? ApiDescription { get; set; }
    #endregion ---

    #region property of StartTime
    /// <summary>
    /// Backed by _startTime, which is set when the object is created, so it has a value even if the
    /// caller never sets it.
    /// </summary>
    [IntegerType("start_time", "请求开始时间", 46, 20)]
    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    public long StartTime
    {
        get { return _startTime; }
        set { _startTime = value;; }
    }
    #endregion property

    #region property of EndTime
    [IntegerType("end_time", "请求结束时间", 48, 20)]
    [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail)]
    public long EndTime
    {
        get { return _endTime; }
        set { _endTime = value;; }
    }
    #endregion property

    #region table type 12 req_id:---
    /// <summary>
    /// The request ID and the two payloads below use TextType and are flagged only for list view,
    /// not for detail view.
    /// </summary>
    [PropertyView(ViewFlag.VisbileOnList)]
    [TextType("req_id", "请求ID", 50,50)]
    [Text("请求ID",LangCode.zh)]
    public string? RequestId {get;set;}
    #endregion ---

    #region table type 12 req_data:---
    [PropertyView(ViewFlag.VisbileOnList)]
    [TextType("req_data", "请求数据", 52, 5000)]
    [Text("请求数据",LangCode.zh)]
    public string? RequestData {get;set;}
    #endregion ---

    #region table type 12 rep_data:---
    [PropertyView(ViewFlag.VisbileOnList)]
    [TextType("rep_data", "返回数据", 54, 5000)]
    [Text("返回数据",LangCode.zh)]
    public string? ResponseData {get;set;}

    /// <summary>
    /// Both default to the time the object is built, each read on its own. A log whose times are
    /// never set shows start and end at construction time, possibly a tick apart.
    /// </summary>
    private long _startTime = DateTime.Now.ToLongTimeStamp();
    private long _endTime = DateTime.Now.ToLongTimeStamp();

    #endregion ---

    #endregion property of ApiLog
    
    public ApiLog():base()
    {
        
    }

    /// <summary>
    /// After this call the next GetIndex returns "1".
    /// </summary>
    public static void ResetIndex()
    {
        index = 0;
    }

    /// <summary>
    /// Increments first and then formats. After a reset, three calls return "1", "2" and "3".
    /// </summary>
    public string GetIndex()
    {
        index++;
        return index.ToString();
    }

    /// <summary>
    /// A null session returns at once, so nothing is written and no error is raised. The metadata
    /// lookup uses the runtime type, so a derived class is saved through its own type description.
    /// </summary>
    public void Save(IDBSession dbSession)
    {
        if (dbSession == null)
            return;
        var type = MyType.GetType(GetType(), false);
        type.SaveObject(dbSession, null, this,true);
    }

    /// <summary>
    /// A null info leaves every field as it was. Otherwise each field below overwrites what the log
    /// held before, except Cookies.
    /// </summary>
    public void MergeLogInfo(IRequestClientInfo? info)
    {
        if(info==null) 
            return;
        // Accept and AcceptEncoding go through StringHelper.MergeString before they are stored.
        // The other header values are copied as they are.
        Accept = StringHelper.MergeString(info.Accept);
        AcceptEncoding = StringHelper.MergeString(info.AcceptEncoding);
        ClientIp = info.ClientIp;
        ContentLength = info.ContentLength;
        ContentType = info.ContentType;
        // Cookies set on the log beforehand take priority. The request's cookies fill the field
        // only when it is null or empty.
        if (string.IsNullOrEmpty(Cookies))
        {
            Cookies = info.Cookies;
        }
        DNT = info.DNT;
        // Host is filled from the remote host IP, not from a Host header value. HostIp is left
        // untouched here.
        Host = info.RemoteHostIp;
        Origin = info.Origin;
        Referer = info.Referer;
        SessionId = info.SessionId;
        // Only a hash of the authorization is kept: the log tells callers apart without holding a reusable
        // credential.
        Authorization = string.IsNullOrEmpty(info.Authorization) ? info.Authorization : StringHelper.GetXxHash3(info.Authorization).ToString("x");
        URL = info.URL;
        UserAgent = info.UserAgent;
        // The remote host name is kept in the inherited Remark field, because this class has no
        // column of its own for it.
        Remark = info.RemoteHostName;
        Method = info.Method;
    }
}
