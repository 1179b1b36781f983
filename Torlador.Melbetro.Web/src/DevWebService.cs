/*
 * Exposes development web methods that report server status, redirect to URLs on the same server,
 * return model type schemas and type lists, and build an HTML monitor report. The web methods
 * share one pattern. BeginBiz starts the call and InvokeBiz runs a lambda whose return value
 * becomes the payload. Client info is then read from the request using the access token, and
 * EndBiz receives both the payload and the client. The database helpers map a virtual dll path to
 * disk, pass it to MyType.InitialDb, and write any exception or missing-file message back through
 * ResponseMsg.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Web.Script.Serialization;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.BaseModel;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Web.Core;
using Torlador.Melbetro.Web.Service;
using Torlador.Melbetro.BizModel;
namespace Torlador.Melbetro.Web
{
    /// <summary>
    /// 开发服务器接口，与具体都市有关
    /// </summary>
    public class DevWebService : BizWebService
    {
        #region Net
        /// <summary>
        /// 服务器自启动
        /// </summary>
        [WebMethod(EnableSession = false)]
        public void Startup()
        {
            var url = Context.Request.QueryString["url"];
            // The redirect happens only when url is non-empty and resolves to the same scheme and
            // server as this request; otherwise the status message is written instead.
            if (!string.IsNullOrEmpty(url) && IsLocalUrl(url))
            {
                Context.Response.Redirect(url);
                return;
            }
            // The name query value is HTML-encoded because it is echoed straight into HTML markup.
            ResponseMsg(HttpUtility.HtmlEncode(Context.Request.QueryString["name"]) + "系统已启动，<span style=\"color:red;\">正在运行...</span>");
        }

        private bool IsLocalUrl(string url)
        {
            var current = Context.Request.Url;
            Uri target;
            // A relative url such as "/home" is resolved against the current request URL, and
            // input that cannot form a valid URI refuses the redirect.
            if (!Uri.TryCreate(current, url, out target))
                return false;
            return Uri.Compare(target, current, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;
        }

        protected void InitialDatabase(string dllpath, string assemblyName,bool drop=false)
        {
            //1.获取dll存放路径
            var path = HttpContext.Current.Server.MapPath(dllpath);
            // A missing file is reported back in the response rather than thrown.
            if (File.Exists(path))
            {
                try
                {
                    MyType.InitialDb(assemblyName, path);
                }
                catch (System.Exception ex)
                {
                    // Failures inside InitialDb are written back as the full exception text
                    // instead of propagating to the caller.
                    ResponseMsg( ex.ToString());
                }
            }
            else
            {
                ResponseMsg(HttpUtility.HtmlEncode(Context.Request.QueryString["name"]) + "dll文件不存在，<span style=\"color:red;\">" + HttpUtility.HtmlEncode(path) + "</span>");
            }
        }
        protected void UpdateDatabase(string dllpath, string assemblyName,TableExistOperationType drop= TableExistOperationType.Alter)
        {
            //1.获取dll存放路径
            var path = HttpContext.Current.Server.MapPath(dllpath);
            if (File.Exists(path))
            {
                try
                {
                    // Unlike InitialDatabase, this passes the table-exists operation (Alter by
                    // default) and an empty string through to InitialDb.
                    MyType.InitialDb(assemblyName, path, drop, "");
                }
                catch (System.Exception ex)
                {
                    ResponseMsg(ex.ToString());
                }
            }
            else
            {
                ResponseMsg(HttpUtility.HtmlEncode(Context.Request.QueryString["name"]) + "dll文件不存在，<span style=\"color:red;\">" + HttpUtility.HtmlEncode(path) + "</span>");
            }
        }

        [WebMethod(EnableSession = false)]
        [PramaRule("modelType", "类型名【modelType】", 5, 100, true)]
        [ApiService("获取类模型结构", false, ServiceAccessLevel.Public)]
        public void GetSchema()
        {
            BeginBiz();

            JsonObject _schema = null;

            object schemaObj = InvokeBiz(() =>
            {
                var typeName = this["modelType"].ToString();

                IMyType mt = null;

                try
                {
                    mt = GetType(typeName);
                }
                catch (System.Exception ex)
                {
                    // SubmitError with its default Exception type logs but does not throw, so
                    // execution continues with mt still null.
                    ErrorCodes.W2006.SubmitError(typeName, ex.ToString());
                }

                // A null type, whether from a failed lookup or an unknown name, also logs W1002,
                // so a failed lookup records both W2006 and W1002.
                if (mt == null)
                {
                    ErrorCodes.W1002.SubmitError(typeName);
                }

                if (mt != null)
                {
                    try
                    {
                        // The schema is built from the type's Owner with the argument 80. A
                        // failure logs W2007 and leaves _schema null, and that null becomes the
                        // payload.
                        var schema = SchemasContainer.GetSchemaInfo(mt.Owner, 80);
                        _schema = schema;
                    }
                    catch (System.Exception ex)
                    {
                        ErrorCodes.W2007.SubmitError(typeName, ex.ToString());
                    }
                }
                return _schema;
            });

            var client = Context.Request.GetClientInfo(GetAccessToken(false));

            EndBiz(schemaObj, client);
        }


        /// <summary>
        /// 获取可用类型的列表 {total:50,rows:[{}]}
        /// </summary>
        [WebMethod(EnableSession = false)]
        [ApiService("获取类模型列表", false, ServiceAccessLevel.Public)]
        public void GetSchemaList()
        {
            BeginBiz();
            dynamic biz = InvokeBiz(() =>
            {
                // The result is dynamic, so Rows and ToJsonList are bound only at runtime and fail
                // there if the returned object lacks them.
                dynamic typelist = this.GetService<IMyTypeCacheService>(MyTypeCacheService.Default).GetMonitorInfo();

                var result = new JsonObject();
                result.Add("rows", typelist.ToJsonList());
                result.Set("total", typelist.Rows.Count);


                //format
                result.Set("pagecount", 1);
                result.Set("pageindex", 0);
                result.Set("pagesize", typelist.Rows.Count);
                result.Set("modeltype", "");//每个对象在list里会注明
                return result;
            });
            var client = Context.Request.GetClientInfo(GetAccessToken(false));

            EndBiz(biz, client);
        }
        #endregion

        #region Monitor
        /// <summary>
        /// 获取所有TYPE信息
        /// </summary>
        [WebMethod(EnableSession = false)]
        [Torlador.Melbetro.Web.Service.ApiService("获取所有Type", false, Torlador.Melbetro.Web.Service.ServiceAccessLevel.Public, true, false)]
        public void GetAllTypes()
        {
            BeginBiz();

            dynamic result = InvokeBiz(() =>
            {
                var all = MyType.GetAll();

                var list = new List<string>();
                foreach(var item in all)
                {
                    // Each type contributes its Owner's full name, so the payload is a plain
                    // string array of type names.
                    list.Add(item.Owner.FullName);
                }
                return list.ToArray();
            });

            var client = Context.Request.GetClientInfo(GetAccessToken(false));
            EndBiz(result, client);
        }

        /// <summary>
        /// 数据可视化
        /// </summary>
        public string GetMonitorInfo(SysMonitorDataType type = SysMonitorDataType.All)
        {
            // The error-code table is fetched up front even when the ErrorCode flag is clear, and
            // the later sections reuse dt for their own tables.
            var dt = SysMonitor.GetErrorCodesInfo();
            var sb = new System.Text.StringBuilder();
            // type is tested as bit flags, so All or any combination selects several sections,
            // appended in a fixed order: error codes, services, then sessions.
            if((type & SysMonitorDataType.ErrorCode) == SysMonitorDataType.ErrorCode)
            {
                sb.Append("==========Error Codes======<br>");
                foreach (DataRow dr in dt.Rows)
                {
                    sb.AppendFormat("key:{0}-test:{1}<br>", dr[0], dr[1]);
                }
            }
            if ((type & SysMonitorDataType.Services) == SysMonitorDataType.Services)
            {
                sb.Append("==========Services======<br>");
                dt = SysMonitor.GetServicesInfo();
                foreach (DataRow dr in dt.Rows)
                {
                    sb.AppendFormat("type:{0}-key:{1}<br>", dr[0], dr[1]);
                }
            }
            if ((type & SysMonitorDataType.Session) == SysMonitorDataType.Session)
            {
                sb.Append("==========Session======<br>");
                dt = SessionContainer.GetSessionInfo();
                foreach (DataRow dr in dt.Rows)
                {
                    // Session rows need at least five columns: key, user, ip, and two further
                    // values shown in parentheses.
                    sb.AppendFormat("key:{0}-user:{1}-ip：{2}-({3}-{4})<br>", dr[0], dr[1], dr[2], dr[3], dr[4]);
                }
            }

            return sb.ToString();
        }
        #endregion
    }
}
