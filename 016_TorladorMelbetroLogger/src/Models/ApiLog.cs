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
    private static long index;

    #region property of ApiLog

    [PropertyView(ViewFlag.RecordView)]
    [StringType("log_time", "记录时间", 30, 26)]
    public long LogTime
    {
        get { return _logTime; }
        set { _logTime = value; }
    }
    #region table type 28 op_user:---

    [PropertyView(ViewFlag.RecordView)]
    [StringType("op_user","操作人",40,40)]
    [Text("操作人",LangCode.Zh)] public string? User {get;set;}
    #endregion ---

    #region table type 28 url:---

    [PropertyView(ViewFlag.RecordView)]
    [StringType("url", "URL",60,500)]
    [Text("URL",LangCode.Zh)]
    public string? URL {get;set;}
    #endregion ---

    #region table type 28 method:---
    [PropertyView(ViewFlag.RecordView)]
    [StringType("method", "Method",62,10)]
    [Text("Method",LangCode.Zh)]
    public string? Method {get;set;}
    #endregion ---

    #region table type 28 accept:---
    [PropertyView(ViewFlag.RecordView)]
    [StringType("accept", "Accept",63,200)]
    [Text("Accept",LangCode.Zh)]
    public string? Accept {get;set;}
    #endregion ---

    #region table type 28 accept_encoding:---
    [PropertyView(ViewFlag.RecordView)]
    [StringType("accept_encoding", "Accept-Encoding",64,200)]
    [Text("Accept-Encoding",LangCode.Zh)]
    public string? AcceptEncoding {get;set;}
    #endregion ---

    #region table type 28 content_length:---
    [PropertyView(ViewFlag.RecordView)]
    [IntegerType("content_length", "Content-Length",65,13)]
    [Text("Content-Length",LangCode.Zh)]
    public long ContentLength {get;set;}
    #endregion ---

    #region table type 28 content_type:---
    [PropertyView(ViewFlag.RecordView)]
    [StringType("content_type", "Content-Type",66,200)]
    [Text("Content-Type",LangCode.Zh)]
    public string? ContentType {get;set;}
    #endregion ---

    #region table type 28 host:---
    [PropertyView(ViewFlag.RecordView)]
    [StringType("host", "Host",67,200)]
    [Text("Host",LangCode.Zh)]
    public string? Host {get;set;}
    #endregion ---

    #region table type 28 origin:---
    [PropertyView(ViewFlag.RecordView)]
    [StringType("origin", "Origin",68,500)]
    [Text("Origin",LangCode.Zh)]
    public string? Origin {get;set;}
    #endregion ---

    #region table type 28 referer:---
    [PropertyView(ViewFlag.RecordView)]
    [StringType("referer", "Referer",69,200)]
    [Text("Refer",LangCode.Zh)]
    public string? Referer {get;set;}
    #endregion ---

    #region table type 28 user_agent:---
    [PropertyView(ViewFlag.RecordView)]
    [StringType("user_agent", "UserAgent",70,1000)]
    [Text("UserAgent",LangCode.Zh)]
    public string? UserAgent {get;set;}
    #endregion ---

    #region table type 28 dnt:---
    [PropertyView(ViewFlag.RecordView)]
    [StringType("dnt", "DNT",71,2000)]
    [Text("DNT",LangCode.Zh)]
    public int DNT { get; set; }
    #endregion ---

    #region table type 28 cookies:---
    [PropertyView(ViewFlag.RecordView)]
    [StringType("cookies", "cookies",72,1000)]
    [Text("cookies",LangCode.Zh)]
    public string? Cookies { get; set; }
    #endregion ---

    #region table type 28 session_id:---
    [PropertyView(ViewFlag.RecordView)]
    [StringType("session_id", "会话ID", 73, 100)]
    [Text("会话ID", LangCode.Zh)]
    public string? SessionId { get; set; }
    #endregion ---

    #region table type 28 auth:---
    [PropertyView(ViewFlag.RecordView)]
    [StringType("auth", "Authorization", 74, 250)]
    [Text("Authorization", LangCode.Zh)]
    public string? Authorization { get; set; }
    #endregion ---

    #region table type 28 client_ip:---
    [PropertyView(ViewFlag.RecordView)]
    [StringType("client_ip", "客户端IP", 75, 150)]
    [Text("客户端IP", LangCode.Zh)]
    public string? ClientIp { get; set; }
    #endregion ---

    #region table type 28 browser_id:---
    [StringType("browser_id", "浏览器ID", 76, 202)]
    [Text("浏览器ID", LangCode.Zh)]
    public string? BrowserId { get; set; }
    #endregion ---

    #region table type 28 host_ip:---
    [PropertyView(ViewFlag.RecordView)]
    [StringType("host_ip", "主机IP", 80, 30)]
    [Text("主机IP", LangCode.Zh)]
    public string? HostIp { get; set; }
    #endregion ---

    #region table type 28 from_unapp_id:---
    [PropertyView(ViewFlag.RecordView)]
    [StringType("from_unapp_id", "终端应用", 82, 100)]
    [Text("终端应用", LangCode.Zh)]
    public string? FromAppId { get; set; }
    #endregion ---

    #region table type 28 message:---
    [PropertyView(ViewFlag.RecordView)]
    [StringType("message", "Message", 44, 200)]
    [Text("Message", LangCode.Zh)]
    public string? ApiDescription { get; set; }
    #endregion ---

    #region property of StartTime
    [IntegerType("start_time", "请求开始时间", 46, 20)]
    [PropertyView(ViewFlag.RecordView)]
    public long StartTime
    {
        get { return _startTime; }
        set { _startTime = value;; }
    }
    #endregion property

    #region property of EndTime
    [IntegerType("end_time", "请求结束时间", 48, 20)]
    [PropertyView(ViewFlag.RecordView)]
    public long EndTime
    {
        get { return _endTime; }
        set { _endTime = value;; }
    }
    #endregion property

    #region table type 12 req_id:---
    [PropertyView(ViewFlag.List)]
    [TextType("req_id", "请求ID", 50,50)]
    [Text("请求ID",LangCode.Zh)]
    public string? RequestId {get;set;}
    #endregion ---

    #region table type 12 req_data:---
    [PropertyView(ViewFlag.List)]
    [TextType("req_data", "请求数据", 52, 5000)]
    [Text("请求数据",LangCode.Zh)]
    public string? RequestData {get;set;}
    #endregion ---

    #region table type 12 rep_data:---
    [PropertyView(ViewFlag.List)]
    [TextType("rep_data", "返回数据", 54, 5000)]
    [Text("返回数据",LangCode.Zh)]
    public string? ResponseData {get;set;}

    private long _startTime = DateTime.Now.ToLongTimeStamp();
    private long _endTime = DateTime.Now.ToLongTimeStamp();

    #endregion ---

    #endregion property of ApiLog
    
    public ApiLog():base()
    {
        
    }

    public static void ResetIndex()
    {
        index = 0;
    }

    public string GetIndex()
    {
        index++;
        return index.ToString();
    }

    public void Save(IDBSession dbSession)
    {
        if (dbSession == null)
            return;
        var b = MyType.GetType(GetType(), false);
        b.SaveObject(dbSession, this,true);
    }

    public void MergeLogInfo(IRequestClientInfo? info)
    {
        if(info==null) 
            return;
        Accept = StringHelper.MergeString(info.Accept);
        AcceptEncoding = StringHelper.MergeString(info.AcceptEncoding);
        ClientIp = info.ClientIp;
        ContentLength = info.ContentLength;
        ContentType = info.ContentType;
        if (string.IsNullOrEmpty(Cookies))
        {
            Cookies = info.Cookies;
        }
        DNT = info.DNT;
        Host = info.RemoteHostIp;
        Origin = info.Origin;
        Referer = info.Referer;
        SessionId = info.SessionId;
        Authorization = info.Authorization;
        URL = info.URL;
        UserAgent = info.UserAgent;
        Remark = info.RemoteHostName;
        Method = info.Method;
    }
}
