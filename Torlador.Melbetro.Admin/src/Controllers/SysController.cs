/*
 * Provides manager-level admin endpoints for four tasks: listing cached sessions, test-logging-in
 * through a configured SDK reference, editing a reference's login settings, and starting a sync of
 * references. Data access goes through the database session from the global config. The request
 * terminal is built lazily, with no token, and reused. The SDK login test resolves the client type
 * by name at run time, calls its two-parameter ConnectAsync through reflection, and reads the
 * awaited task's Result.
 */
using Microsoft.AspNetCore.Mvc;
using Torlador.Melbetro.Admin.Core;
using Torlador.Melbetro.Admin.Entities;
using Torlador.Melbetro.Admin.Models;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.SDK;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Session;
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Admin.Controllers
{
    [ControllerRouteAttribute(ApiAccessLevel.Manager, "系统信息", ApiAccessScope.Global, ApiUsingType.PC, "[Controller]/[Action]")]
    public class SysController : BaseController
    {
        /// <summary>
        /// Read from the global config on each access, so every action of this controller uses the
        /// shared configured session.
        /// </summary>
        protected override IDBSession DbSession
        {
            get
            {
                return Config.GetConfig().DbSession;
            }
        }

        protected RequestTerminal Terminal { get; private set; }

        /// <summary>
        /// The three parameters are not consulted. The first call builds a terminal from client
        /// info and IP with a null first argument, and later calls return that same instance.
        /// </summary>
        protected override IRequestTerminal InitialTerminal(IApiService apiService, bool checkToken, bool checkAuthorization)
        {
            if (Terminal == null)
            {
                Terminal = new RequestTerminal(null, this.GetClientInfo(), this.GetClientIp());
            }

            return Terminal;
        }

        [ArgumentRuleAttribute("pageIndex", "分页页码", 0, 99999)]
        [ArgumentRuleAttribute("pageSize", "分页大小", 1, 99999)]
        [HttpGetService("会话列表")]
        public object GetSessionList(int pageIndex = 0, int pageSize = 100)
        {
            var sessions = ServicesContainer.GetService<ISessionCacheService>().GetAllSession();
            var table = new DataTable();
            table.Columns.Add("key", typeof(string));
            table.Columns.Add("userId", typeof(string));
            table.Columns.Add("clientIp", typeof(string));
            table.Columns.Add("createTime", typeof(string));
            table.Columns.Add("expireAt", typeof(string));
            table.Columns.Add("timeSpan", typeof(string));
            table.Columns.Add("dataType", typeof(string));
            table.Columns.Add("host", typeof(string));
            table.Columns.Add("group", typeof(string));
            // Sorts newest sessions first. ToArray takes a snapshot of the ordered sessions before
            // any rows are added.
            foreach (var session in sessions.OrderByDescending(p => p.CreateTime).ToArray())
            {
                table.Rows.Add(new object[]
                {
                    session.ObjectKey,
                    session.UserKey,
                    session.ClientIp,
                    session.CreateTime.ToString(),
                    session.ExpireAt.ToString(),
                    session.TimeSpan.TotalSeconds,
                    session.DataType,
                    session.Host,
                    session.Group
                });
            }
            var response = new JsonObject();
            response.Add("rows", table.ToJsonList(StringFormatType.Standard, 0));
            response.Set("total", table.Rows.Count);
            // The paging fields describe one page holding every row. For example, 37 sessions give
            // total 37, pagecount 1, pageindex 0 and pagesize 37.
            response.Set("pagecount", 1);
            response.Set("pageindex", 0);
            response.Set("pagesize", table.Rows.Count);
            return response;
        }

        [HttpGetService("测试SDK客户端登录")]
        public async Task<object> TestSDKClient([Service]ISDKReferenceService sdkReferenceService, string key)
        {
            // An unknown key ends the test at once with SDKReferenceNotExists, before any type
            // lookup.
            var sdkReference = GetObject<SDKReference>(key);
            if (sdkReference == null)
            {
                return ErrorResult(ResultCode.SDKReferenceNotExists);
            }

            if(string.IsNullOrEmpty(sdkReference.LoginUrl))
            {
                return ErrorResult(ResultCode.SDKReferenceLoginUrlIsNull);
            }

            // The entry assembly's name is handed to FormatUrl under "appname" to build the URL
            // that is actually called.
            var loginUrl = sdkReference.LoginUrl.FormatUrl("appname", Assembly.GetEntryAssembly().GetName().Name);
            // Builds an assembly-qualified name such as "TypeName, AssemblyName" so that
            // Type.GetType can load the type from that assembly. If it cannot be resolved, the
            // error carries this exact string.
            var clientType = sdkReference.SDKClientType + ", " + sdkReference.AssemblyName;
            var type = Type.GetType(clientType);
            if(type == null)
            {
                return ErrorResult(ResultCode.SDKReferenceClientTypeNotFound, clientType);
            }

            // Passing true lets a non-public parameterless constructor be used.
            var instance = Activator.CreateInstance(type, true);
            // Only the name and the parameter count are checked. The first match must accept
            // (loginUrl, authorization) in that order.
            var mi = type.GetMethods().Where(p => p.Name == "ConnectAsync" && p.GetParameters().Length == 2).FirstOrDefault();
            if(mi == null)
            {
                return ErrorResult(ResultCode.SDKClientTypeMethodNotFound, "ConnectAsync(string loginUrl, string authorization)");
            }

            var args = new object[] { loginUrl, sdkReference.Authorization };
            // The result is awaited as a plain Task, and Result is then read by reflection because
            // the task's generic type is not known here.
            var task = (Task)mi.Invoke(instance, args);
            await task;
            var result = task.GetType().GetProperty("Result").GetValue(task);
            if(result != null)
            {
                return result;
            }

            // A null Result counts as a failed login. The message carries the login URL serialized
            // as JSON.
            return ErrorResult(ResultCode.SDKReferenceTestLoginFail, JsonObject<object>.GetJsonString(args[0], true));
        }

        [HttpPostService("设置SDK引用")]
        public object SetSDKReference(string key, [FromForm]string loginUrl, [FromForm]string clientId, [FromForm]string authorization)
        {
            var item = GetObject<SDKReference>(key);
            if (item == null)
            {
                return ObjectNotExists<SDKReference>();
            }

            // All three fields are overwritten as posted, so an omitted form field replaces the
            // stored value.
            item.LoginUrl = loginUrl;
            item.ClientId = clientId;
            item.Authorization = authorization;
            // Marking the item Modified makes SaveObject persist it as an update of the existing
            // record.
            item.SetState(ORM.BizModel.ObjectStateType.Modified);
            SaveObject(item);
            return item;
        }

        [HttpPostService("同步SDK引用")]
        public object SyncSDKReferences([Service]ISDKReferenceService referenceService)
        {
            // The current time, as a long timestamp, is passed to the sync.
            return referenceService.SyncSDKReferences(DateTime.Now.ToLongTimeStamp());
        }
    }
}
