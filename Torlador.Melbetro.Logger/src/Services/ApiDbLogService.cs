/*
 * Records each API call as an ApiLog row, either saved at once or buffered for the current user
 * request and inserted in one transaction. LogRequest builds the record and passes it to
 * CaptureLog. BeginCapture creates a request-scoped dictionary, CaptureLog adds to it when it
 * exists, CommitCapture writes its entries, and CancelCapture drops it. All four find the buffer
 * through the same key, which by default is the service type's GUID, so callers must pass the same
 * key to each.
 */
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Factory;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Logger.Core;
using Torlador.Melbetro.Logger.Models;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using System.Web;

namespace Torlador.Melbetro.Logger.Services
{
    public class ApiDbLogService : BizBaseService, IApiLogService
    {
        #region 基本
        public bool IsEnable { get; set; } = true;

        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        /// <summary>
        /// The session is looked up from the plug-in on every access, so it is whatever session was
        /// passed to Config.Initial.
        /// </summary>
        protected override IDBSession DbSession => Config.GetConfig().DbSession;

        public ApiDbLogService() : base(false)
        {
        }

        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);
        #endregion 基本

        public void LogRequest(string apiDesc, long requestTime, long responeTime, string reqData, string respData, IRequestClientInfo info)
        {
            // When disabled, the call is dropped before any record is built.
            if (!IsEnable)
            {
                return;
            }
            ApiLog log = new ApiLog();
            log.LogTime = DateTime.Now.ToShortTimeStamp();
            log.StartTime = requestTime;
            log.EndTime = responeTime;
            log.ApiDescription = apiDesc;
            string outdata = respData;
            try
            {
                // For a JSON body only the "msg" field is URL-decoded before the object is
                // re-serialized. Any other body is URL-decoded whole, with null treated as "".
                if (JsonHelper.IsJsonString(respData))
                {
                    JsonObject json = JsonHelper.FormatJsonString(respData, JsonSerializerDefaults.Web);
                    json["msg"] = HttpUtility.UrlDecode(json.Get<string>("msg"));
                    outdata = json.ToString(true);
                }
                else
                {
                    outdata = HttpUtility.UrlDecode(respData ?? "");
                }
            }
            catch
            {

            } //兼容转换错误
            // Caps the stored response at 50000 characters. For example, a 60000-character body
            // keeps its first 50000 characters followed by the Chinese truncation note.
            log.ResponseData = outdata.Length > 50000 ? outdata.Substring(0, 50000) + "[内容超长,仅保留前50000个字符]" : outdata;
            // A null request body is stored as an empty string.
            log.RequestData = reqData ?? "";
            log.RequestId = info.RequestId;
            log.SetState(ObjectStateType.Submitted);

            CaptureLog(log, info);
        }

        #region 捕获
        public void BeginCapture(string key = null)
        {
            if (DbSession == null)
            {
                return;
            }
            var strKey = GetType().GUID.ToString();
            if (!string.IsNullOrEmpty(key))
            {
                strKey = key;
            }
            // An existing buffer is kept, so calling BeginCapture again within a request does not
            // discard captured entries.
            var data = GetData(strKey, ServiceLifeScope.UserRequest) as Dictionary<string, ApiLog>;
            if (data == null)
            {
                data = new Dictionary<string, ApiLog>(1000);
                SetData(strKey, data, ServiceLifeScope.UserRequest);
            }
        }

        public void CancelCapture(string key = null)
        {
            var strKey = GetType().GUID.ToString();
            if (!string.IsNullOrEmpty(key))
            {
                strKey = key;
            }
            // After this, CaptureLog finds no buffer and saves each record immediately.
            ClearData(strKey, ServiceLifeScope.UserRequest);
        }

        public void CommitCapture(int sleep = 0, string key = null)
        {
            if (DbSession == null)
            {
                return;
            }
            var strKey = GetType().GUID.ToString();
            if (!string.IsNullOrEmpty(key))
            {
                strKey = key;
            }
            var dbContext = DbSession;
            // The transaction is opened before the buffer is checked, so an absent or empty buffer
            // cancels it and returns.
            dbContext.BeginTransaction("ApiDbLogService CommitCapture");
            var data = GetData(strKey, ServiceLifeScope.UserRequest) as Dictionary<string, ApiLog>;
            if (data == null || data.Count == 0)
            {
                dbContext.CancelTransaction();
                return;
            }
            foreach (var log in data.Values)
            {
                // Each entry is inserted into the table schema of its runtime type, with a
                // condition on the entry's Key.
                dbContext.Insert(null, MyType.GetType(log.GetType()).GetTableSchema(), log.ToPVCollection(), new ConditionExpression("key", OperatorType.Equal, log.Key));
            }
            dbContext.DbService.ErrorDefaultOperation = OperationType.None;
            dbContext.CommitTransaction();

            // Sleeps for the given milliseconds after committing. The default of 0 only yields the
            // thread's time slice.
            Thread.Sleep(sleep);
        }

        public void CaptureLog(ApiLog log, IRequestClientInfo info, string key = null)
        {
            if (DbSession == null)
            {
                return;
            }
            // Host IP and client request details are filled in here, so both the immediate and the
            // buffered path store them.
            log.HostIp = GetInternalIp(false);
            log.MergeLogInfo(info);
            var strKey = GetType().GUID.ToString();
            if (!string.IsNullOrEmpty(key))
            {
                strKey = key;
            }
            var data = GetData(strKey, ServiceLifeScope.UserRequest) as Dictionary<string, ApiLog>;
            // Without an active capture the record is saved straight away on the caller's thread.
            if (data == null)
            {
                log.Save(DbSession);
                return;
            }
            // A second record with the same Key throws rather than replacing the first one.
            if (data.ContainsKey(log.Key))
            {
                throw new System.Exception("日志对象已存在");
            }
            data.Add(log.Key, log);
        }

        #endregion
    }
}
