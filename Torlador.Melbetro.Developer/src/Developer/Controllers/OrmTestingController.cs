/*
 * Exposes admin-only actions under "testing"/"orm" that try to save one object for every type the
 * type cache returns. For each type, the code looks the type up again by its owner's full name and
 * reads the schema's "formFields" array. It then fills a BizJsonObject with one value per field
 * name and passes it through TestModel to SaveObject. The three actions differ only in the value
 * written into each field. Failures are logged per type, so the loop goes on to the next type.
 */
using System.Data;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Developer.Core;
using Torlador.Melbetro.Developer.Entities;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.Developer.Controllers
{
    using Exception = System.Exception;
    /// <summary>
    /// ORM数据库操作测试接口
    /// </summary>
    [ControllerRoute("testing", "orm", ApiAccessLevel.Admin)]
    public sealed class OrmTestingController : BaseController
    {
        /// <summary>
        /// Db session
        /// </summary>
        protected override IDBSession DbSession
        {
            get { return Config.GetConfig().DbSession; }
        }

        /// <summary>
        /// Gets the terminal.
        /// </summary>
        /// <value>The terminal.</value>
        protected RequestTerminal Terminal { get; private set; }

        /// <summary>
        /// Initials the terminal asynchronous.
        /// </summary>
        /// <param name="apiService">API service.</param>
        /// <returns>Task&lt;IRequestTerminal&gt;.</returns>
        protected override async Task<IRequestTerminal> InitialTerminalAsync(IApiService apiService)
        {
            if (Terminal == null)
                await Task.Run(() =>
                {
                    Terminal = new RequestTerminal(null, GetClientInfo(), GetClientIp());
                });

            return Terminal;
        }

        /// <summary>
        /// 测试全部类型保存的性能，传入参数携带null值
        /// </summary>
        [HttpPostService("所有模型null值测试")]
        public void TestAllNullValue([Service] IModelSchemaCacheServcie schemaCacheServcie)
        {
            TestAll(schemaCacheServcie, null);
        }

        /// <summary>
        /// 测试全部类型保存的性能。
        /// </summary>
        [HttpPostService("所有模型空值测试")]
        public void TestAllEmptyValue([Service] IModelSchemaCacheServcie schemaCacheServcie)
        {
            // Passing string.Empty writes every field as an empty string instead of null.
            TestAll(schemaCacheServcie, string.Empty);
        }

        /// <summary>
        /// 随机消息的性能测试
        /// </summary>
        [HttpPostService("随机测试")]
        public void TestAllRandom([Service] IModelSchemaCacheServcie schemaCacheServcie)
        {
            // Runs one save per cached model type.
            foreach (IMyType item in GetService<IMyTypeCacheService>().GetAll())
            {
                string typename = item.Owner.FullName;
                var biz = new BizJsonObject(item);

                IMyType target = MyType.GetType(typename, true);

                var schema = schemaCacheServcie.GetSchemaInfo(target.Owner, NameObfuscateType.None);

                var fields = schema.Get<JsonObject[]>("formFields");
                foreach (var field in fields)
                {
                    // Every field gets a null object here, so each save carries the same all-null
                    // payload as TestAllNullValue.
                    object? dd = null;
                    // Each field's "name" entry becomes a key; fields named A and B produce an
                    // object holding A and B, both set to null.
                    biz.Set(field.Get("name").ToString(), dd);
                }

                TestModel(target, biz);
            }
        }

        /// <summary>
        /// Tests all.
        /// </summary>
        private void TestAll(IModelSchemaCacheServcie schemaCacheServcie, object? value)
        {
            // One save is attempted per cached model type.
            foreach (IMyType item in GetService<IMyTypeCacheService>().GetAll())
            {
                string typename = item.Owner.FullName;
                var biz = new BizJsonObject(item);

                // The type found by name supplies the schema and the save target, rather than the
                // cached item.
                IMyType target = MyType.GetType(typename, true);

                var schema = schemaCacheServcie.GetSchemaInfo(target.Owner, NameObfuscateType.None);

                var fields = schema.Get<JsonObject[]>("formFields");
                foreach (var field in fields)
                {
                    // The same value goes into every field; with string.Empty and fields A and B,
                    // the object holds A = "" and B = "".
                    biz.Set(field.Get("name").ToString(), value);
                }


                TestModel(target, biz);
            }
        }

        /// <summary>
        /// Tests the model.
        /// </summary>
        /// <param name="target">Target.</param>
        /// <param name="data">The data.</param>
        private void TestModel(IMyType target, BizJsonObject data)
        {
            try
            {
                SaveObject(target.Owner, data);
            }
            catch (Exception ex)
            {
                // Any exception is caught and logged with code D901 and the full exception text,
                // so one failing type does not stop the caller's loop.
                LogError(ResultCode.D901, ex.ToString());
            }
        }
    }
}
