/*
 * Generic data endpoints that each resolve a model type from the modelType request parameter
 * through GetType(true) and return a W1002 error result carrying the type name when it cannot be
 * resolved. After that check, each action hands off to an inherited helper: SaveObject and
 * DeleteObject take type.Owner, GetObject takes type.Owner and the key, and GetPaggingJson takes
 * the resolved type itself. The attributes declare each action's parameter rules and how the
 * action is exposed as an API service. Save and Delete pass any exception to MyException.Submit
 * with their own error code.
 */
using System;
using System.Runtime.Serialization.Json;
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Web.Service;

namespace Torlador.Melbetro.Web.Controllers
{
    /// <summary>
    /// 业务基础控制器
    /// </summary>
    public abstract class BizBaseController : BaseController
    {
        /// <summary>
        /// 保存数据
        /// </summary>
        /// <returns></returns>
        [PramaRule("modelType", "类型名(modelType)", 0, 1000, true)]
        [PramaRule("record", "保存对象(record)", typeof(JsonObject), true)]
        [ApiService("保存数据")]
        public virtual object Save()
        {
            IOperation result = null;
            string typeName = this["modelType"].ToString();
            IMyType type = typeName.GetType(true);
            JsonObject data = Context.Request.GetPramaValue<JsonObject>("record");

            if (type == null)
            {
                return new ErrorResult<ErrorCodes>(ErrorCodes.W1002, typeName);
            }

            try
            {
                // A positive id marks an update and anything else an insert, so a record with id
                // 42 is saved as Modify and one with id 0 as Add.
                result = (IOperation)SaveObject(type.Owner, data, data.Get<int>("id") > 0 ? ObjectStateType.Modify : ObjectStateType.Add);
            }
            catch (System.Exception exp)
            {
                // The failure is submitted under W0005 with the type name and the full exception
                // text, including its stack trace.
                new MyException<ErrorCodes>(ErrorCodes.W0005).Submit(typeName, exp.ToString());
            }

            return result.ConvertToJsonObject();
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <returns></returns>
        [PramaRule("modelType", "类型名(modelType)", 0, 1000, true)]
        [PramaRule("key", "对象主键(key)", typeof(JsonObject), true)]
        [ApiService("删除数据")]
        public virtual object Delete()
        {
            string typeName = this["modelType"].ToString();
            IMyType type = typeName.GetType(true);
            string key = this["key"].ToString();

            if (type == null)
            {
                return new ErrorResult<ErrorCodes>(ErrorCodes.W1002, typeName);
            }

            try
            {
                DeleteObject(type.Owner, key);
            }
            catch(System.Exception exp)
            {
                // Delete failures use W0006, with the same arguments that Save passes.
                new MyException<ErrorCodes>(ErrorCodes.W0006).Submit(typeName, exp.ToString());
            }

            // An empty anonymous object is the response for this path, so the caller gets no data
            // back.
            return new {};
        }

        /// <summary>
        /// 获取对象
        /// </summary>
        /// <returns></returns>
        [PramaRule("modeltype", "对象类型(modeltype)", 0, 1000, true)]
        [PramaRule("id", "键值(id)", 0, 1000, true)]
        [ApiService("获取对象", true, ServiceAccessLevel.AdminAndPermssion, false)]
        public virtual object GetObject()
        {
            string typeName = this["modelType"].ToString();
            IMyType type = typeName.GetType(true);

            if (type == null)
            {
                return new ErrorResult<ErrorCodes>(ErrorCodes.W1002, typeName);
            }

            // The key is read only after the type has been resolved, and it is passed on as a
            // string.
            string key = this["id"].ToString();

            return GetObject(type.Owner, key);
        }

        /// <summary>
        /// 获取列表数据
        /// </summary>
        /// <returns></returns>
        [PramaRule("modeltype", "modeltype", 0, 1000, true)]
        [PramaRule("pagesize", "pagesize", 0, 10000)]
        [PramaRule("pageindex", "pageindex", 0, 10000)]
        [PramaRule("where", "where", typeof(JsonObject[]))]
        [PramaRule("sort", "sort", typeof(JsonObject[]))]
        [ApiService("获取列表数据", true, ServiceAccessLevel.AdminAndPermssion, false)]
        public virtual object GetList()
        {
            // These defaults apply only when a parameter is absent, which gives a first page of up
            // to 1000 rows.
            int pagesize = 1000;
            int pageindex = 0;
            string typeName = this["modelType"].ToString();

            PramaValue value = this["pagesize"];

            if (value.Exist)
            {
                // int.TryParse writes 0 when parsing fails, so a pagesize of "abc" becomes 0 and
                // not the default of 1000.
                int.TryParse(value.ToString(), out pagesize);
            }

            value = this["pageindex"];
            if (value.Exist)
            {
                int.TryParse(value.ToString(), out pageindex);
            }

            IMyType type = null;
            type = typeName.GetType(true);

            if (type == null)
            {
                return new ErrorResult<ErrorCodes>(ErrorCodes.W1002, typeName);
            }

            JsonObject[] wheres = Context.Request.GetPramaValue<JsonObject[]>("where");
            JsonObject[] sorts = Context.Request.GetPramaValue<JsonObject[]>("sort");
            WhereCondition[] whereConditions= type.GetWhereConditions(wheres);

            // GetPaggingJson takes the page index before the page size.
            return GetPaggingJson(type, pageindex, pagesize, whereConditions, type.GetOrderConditions(sorts));
        }
    }
}
