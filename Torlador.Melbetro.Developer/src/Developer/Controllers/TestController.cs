/*
 * Tries to save a new record of every model type that the type cache service lists, to see which
 * models fail on blank input. For each type, it reads the "formFields" list from the schema of the
 * type's owner. It builds a JsonObject that gives each listed field name one value, then hands it
 * to TestModel. TestAllNullValue and TestAllEmptyValue pass null and "" through TestAll, and
 * TestAllRandom runs the same loop with null in every field. TestModel logs each failed save, so
 * one broken model does not stop the run.
 */
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Developer.Core;
using Torlador.Melbetro.Developer.Models;
using Torlador.Melbetro.Web;
using Torlador.Melbetro.Web.Controllers;
using Torlador.Melbetro.Web.Service;
using System;
using System.Collections.Generic;
using System.Data;

namespace Torlador.Melbetro.Developer.Controllers
{
    /// <summary>
    /// 数据测试
    /// </summary>
    public sealed class TestController : BaseController
    {
        /// <summary>
        /// 数据库会话
        /// </summary>
        public override IDBSession DbSession { get { return Config.GetConfig().DbSession; } }

        [ApiService("所有模型null值测试")]
        public void TestAllNullValue()
        {
            TestAll(null);
        }

        [ApiService("所有模型空值测试")]
        public void TestAllEmptyValue()
        {
            TestAll("");
        }

        /// <summary>
        /// 测试所有
        /// </summary>
        public void TestAllRandom()
        {
            var monitorInfo = GetService<IMyTypeCacheService>(MyTypeCacheService.Default).GetMonitorInfo();
            foreach (DataRow item in monitorInfo.Rows)
            {
                string typeName = item["TypeName"].ToString();
                JsonObject data = new JsonObject();
                var type = MyType.GetType(typeName, true);
                // The schema is looked up through the type's Owner, so the field list comes from
                // the owning schema and not from the type object itself.
                var info = SchemasContainer.GetSchemaInfo(type.Owner);
                var list = info.Get<List<JsonObject>>("formFields");
                foreach (JsonObject field in list)
                {
                    // fieldValue is never reassigned, so every field is set to null, just as in
                    // TestAllNullValue.
                    object fieldValue = null;
                    data.Set(field.Get("name").ToString(), fieldValue);
                }
                TestModel(type, data);
            }
        }

        /// <summary>
        /// A new JsonObject is built for each type, so field values never carry over from one model
        /// to the next.
        /// </summary>
        private void TestAll(object value)
        {
            var monitorInfo = GetService<IMyTypeCacheService>(MyTypeCacheService.Default).GetMonitorInfo();
            foreach (DataRow item in monitorInfo.Rows)
            {
                string typeName = item["TypeName"].ToString();
                JsonObject data = new JsonObject();
                var type = MyType.GetType(typeName, true);
                var info = SchemasContainer.GetSchemaInfo(type.Owner);
                var list = info.Get<List<JsonObject>>("formFields");
                foreach (JsonObject field in list)
                {
                    data.Set(field.Get("name").ToString(), value);
                }
                // Every type in the monitor table is tried once, in the row order of that table.
                TestModel(type, data);
            }
        }

        /// <summary>
        /// 测试Dudu.Models
        /// </summary>
        /// <param name="target"></param>
        /// <param name="data"></param>
        private void TestModel(IMyType target, JsonObject data)
        {
            // The try/catch wraps one save, so an exception from one model is logged and the loop
            // in the caller moves on to the next type.
            try
            {
                // ObjectStateType.Add makes the save insert a new object, so no existing record is
                // needed.
                SaveObject(target, data, ObjectStateType.Add);
            }
            catch (System.Exception ex)
            {
                // The full exception text, including the stack trace, goes into the log under code
                // W9101.
                LogError(ResultCode.W9101, ex.ToString());
            }
        }
    }
}
