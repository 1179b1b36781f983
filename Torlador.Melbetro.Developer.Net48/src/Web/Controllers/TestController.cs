/*
 * Runs save tests over every type listed in the type cache's monitor info. For each row it
 * resolves the type by name and builds a JsonObject with one entry per form field from the type's
 * schema. It then hands that object to SaveObject. The public entry points differ only in the
 * value put into every field: null or an empty string. A failed save is reported through Error
 * with code W9101.
 */
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Developer;
using Torlador.Melbetro.Developer.Core;
using Torlador.Melbetro.Entity;
using Torlador.Melbetro.Web;
using Torlador.Melbetro.Web.Attachment;
using Torlador.Melbetro.Web.Core;
using Torlador.Melbetro.Web.Filter;
using Torlador.Melbetro.Web.Reflection;
using Torlador.Melbetro.Web.Resource;
using Torlador.Melbetro.Web.Service;
using Torlador.Melbetro.Web.Utility;
using System;
using System.Data;
using System.Collections.Generic;

namespace Torlador.Melbetro.Web.Controllers
{
    /// <summary>
    /// 测试控制器
    /// </summary>
    public class TestController : BaseController
    {
        #region 服务相关
        /// <summary>
        /// 所有模型null值测试
        /// </summary>
        [ApiService("所有模型null值测试", false, ServiceAccessLevel.System, true)]
        public void TestAllNullValue()
        {
            // Every form field of every type is set to null before the save.
            TestAll(null);
        }

        /// <summary>
        /// 所有模型空值测试
        /// </summary>
        [ApiService("所有模型空值测试", false, ServiceAccessLevel.System, true)]
        public void TestAllEmptyValue()
        {
            TestAll("");
        }

        /// <summary>
        /// 所有模型随机值测试
        /// </summary>       
        public void TestAllRandom()
        {
            // monitorInfo is dynamic, so Rows and the TypeName column are resolved at run time. A
            // missing column fails only when the loop runs, not at compile time.
            dynamic monitorInfo = GetService<IMyTypeCacheService>("", MyTypeCacheService.Default).GetMonitorInfo();
            foreach (DataRow item in monitorInfo.Rows)
            {
                string typeName = item["TypeName"].ToString();
                JsonObject jsonObject = new JsonObject();
                IMyType myType = MyType.GetType(typeName, true);
                foreach (JsonObject fields in SchemasContainer.GetSchemaInfo(myType.Owner, SchemasType.FormFields).Get<List<JsonObject>>("formfields"))
                {
                    object value = null;
                    jsonObject.Set(fields.Get("name").ToString(), value);
                }

                TestModel(myType, jsonObject);
            }
        }

        private void TestAll(object value)
        {
            dynamic monitorInfo = GetService<IMyTypeCacheService>("", MyTypeCacheService.Default).GetMonitorInfo();
            foreach (DataRow item in monitorInfo.Rows)
            {
                string typeName = item["TypeName"].ToString();
                JsonObject jsonObject = new JsonObject();
                IMyType myType = MyType.GetType(typeName, true);
                // Field names come from the formfields list of the type Owner's schema, so the
                // test object carries one key per form field.
                foreach (JsonObject fields in SchemasContainer.GetSchemaInfo(myType.Owner, SchemasType.FormFields).Get<List<JsonObject>>("formfields"))
                {
                    jsonObject.Set(fields.Get("name").ToString(), value);
                }

                TestModel(myType, jsonObject);
            }
        }

        //服务：添加模型测试
        private void TestModel(IMyType target,JsonObject data)
        {
            // Exceptions from SaveObject are caught here and passed to Error with W9101. Its
            // message template puts the full exception text, stack trace included, in place of
            // {0}.
            try
            {
                SaveObject(target, data);
            }
            catch (Exception ex)
            {
                Error(ResultCode.W9101, ex.ToString());
            }
        }
        #endregion
    }
}
