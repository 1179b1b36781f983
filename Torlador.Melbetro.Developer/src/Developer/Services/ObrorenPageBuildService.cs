/*
 * Generates the client-side script that defines a page class for a model. Each public Define
 * method fixes a base class and page kind. The overloads that take a controller type name first
 * pick the model's CURD attribute whose controller full name matches that name. DefineClass then
 * writes one Torlador.define call from the schema. GetMyType and GetSchema supply the inputs: they
 * resolve a type name and load its schema from the model schema cache, logging failures and
 * returning null instead of throwing. The service is created per request and reads through the ORM
 * meta plugin's DB session.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.WebApi.Controllers;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.Developer.Core;
using Torlador.Melbetro.Developer.Models;
using MODEL = Torlador.Melbetro.Developer.Models;
using DTO = Torlador.Melbetro.Developer.Models;
using DAO = Torlador.Melbetro.Developer.Services;
using Api = Torlador.Melbetro.Developer.Controllers;
using Torlador.Melbetro.Developer;
using System;
using System.Linq;
using Torlador.Melbetro.ORM.Core;
using System.Text;
using Torlador.Melbetro.WebApi.Attributes;
using Torlador.Melbetro.WebApi;

namespace Torlador.Melbetro.Developer.Services
{
    using Exception = System.Exception;
    internal class ObrorenPageBuildService : BizBaseService,IObrorenPageBuildService
    {
        protected override IDBSession DbSession => ((OrmMetaPlugin)Config.GetConfig()).DbSession;

        public override ServiceLifeScope LifeScope => ServiceLifeScope.Request;

        public ObrorenPageBuildService() : base(false)
        {

        }

        public override IMonitorInfo GetMonitorInfo()
        {
            return new MonitorInfo(this);
        }

        public string DefineListPage(string pageNo, string title, string fullName, string shortName, IMyType modelType, string controllerType, JsonObject schema)
        {
            // FirstOrDefault gives null when no CURD attribute names this controller. DefineClass
            // then leaves the services block out of the script.
            var curd = modelType.GetOwnerCustomerAttributes<CURDAttribute>().Where(p => p.ControllerType.FullName == controllerType).FirstOrDefault();

            var baseClass = "Torlador.zen.page.ListPage";

            return this.DefineClass(pageNo, PageType.ListPage, baseClass, title, fullName, shortName, modelType, curd, schema);
        }

        /// <summary>
        /// This overload takes the CURD attribute directly and skips the controller-name lookup.
        /// Passing null also leaves out the services block.
        /// </summary>
        public string DefineListPage(string pageNo, string title, string fullName, string shortName, IMyType modelType, CURDAttribute curd, JsonObject schema)
        {
            var baseClass = "Torlador.zen.page.ListPage";

            return this.DefineClass(pageNo, PageType.ListPage, baseClass, title, fullName, shortName, modelType, curd, schema);
        }

        /// <summary>
        /// Same lookup as the list page, but the script extends the list dialog class and uses the
        /// ListDialog kind, which takes the same grid-style schema parts.
        /// </summary>
        public string DefineListDialog(string pageNo, string title, string fullName, string shortName, IMyType modelType, string controllerType, JsonObject schema)
        {
            var curd = modelType.GetOwnerCustomerAttributes<CURDAttribute>().Where(p => p.ControllerType.FullName == controllerType).FirstOrDefault();

            var baseClass = "Torlador.zen.dialog.ListDialog";

            return this.DefineClass(pageNo, PageType.ListDialog, baseClass, title, fullName, shortName, modelType, curd, schema);
        }

        public string DefineListDialog(string pageNo, string title, string fullName, string shortName, IMyType modelType, CURDAttribute curd, JsonObject schema)
        {
            var baseClass = "Torlador.zen.dialog.ListDialog";

            return this.DefineClass(pageNo, PageType.ListDialog, baseClass, title, fullName, shortName, modelType, curd, schema);
        }

        /// <summary>
        /// Form kinds take formFields from the schema instead of the grid, search and sort parts.
        /// </summary>
        public string DefineFormPage(string pageNo, string title, string fullName, string shortName, IMyType modelType, string controllerType, JsonObject schema)
        {
            var curd = modelType.GetOwnerCustomerAttributes<CURDAttribute>().Where(p => p.ControllerType.FullName == controllerType).FirstOrDefault();

            var baseClass = "Torlador.zen.page.FormPage";

            return this.DefineClass(pageNo, PageType.FormPage, baseClass, title, fullName, shortName, modelType, curd, schema);

        }

        public string DefineFormPage(string pageNo, string title, string fullName, string shortName, IMyType modelType, CURDAttribute curd, JsonObject schema)
        {
            var baseClass = "Torlador.zen.page.FormPage";

            return this.DefineClass(pageNo, PageType.FormPage, baseClass, title, fullName, shortName, modelType, curd, schema);
        }

        public string DefineFormDialog(string pageNo, string title, string fullName, string shortName, IMyType modelType, string controllerType, JsonObject schema)
        {
            var curd = modelType.GetOwnerCustomerAttributes<CURDAttribute>().Where(p => p.ControllerType.FullName == controllerType).FirstOrDefault();

            var baseClass = "Torlador.zen.dialog.FormDialog";

            return this.DefineClass(pageNo, PageType.FormDialog, baseClass, title, fullName, shortName, modelType, curd, schema);
        }

        public string DefineFormDialog(string pageNo, string title, string fullName, string shortName, IMyType modelType, CURDAttribute curd, JsonObject schema)
        {
            var baseClass = "Torlador.zen.dialog.FormDialog";

            return this.DefineClass(pageNo, PageType.FormDialog, baseClass, title, fullName, shortName, modelType, curd, schema);
        }

        /// <summary>
        /// Folder view kinds share the list branch in DefineClass, so they need the same
        /// gridColumns, newButtons, searchColumns and sortColumns schema entries.
        /// </summary>
        public string DefineFolderViewPage(string pageNo, string title, string fullName, string shortName, IMyType modelType, string controllerType, JsonObject schema)
        {
            var curd = modelType.GetOwnerCustomerAttributes<CURDAttribute>().Where(p => p.ControllerType.FullName == controllerType).FirstOrDefault();

            var baseClass = "Torlador.zen.page.FolderViewPage";

            return this.DefineClass(pageNo, PageType.FolderViewPage, baseClass, title, fullName, shortName, modelType, curd, schema);
        }

        public string DefineFolderViewPage(string pageNo, string title, string fullName, string shortName, IMyType modelType, CURDAttribute curd, JsonObject schema)
        {
            var baseClass = "Torlador.zen.page.FolderViewPage";

            return this.DefineClass(pageNo, PageType.FolderViewPage, baseClass, title, fullName, shortName, modelType, curd, schema);
        }

        public string DefineFolderViewDialog(string pageNo, string title, string fullName, string shortName, IMyType modelType, string controllerType, JsonObject schema)
        {
            var curd = modelType.GetOwnerCustomerAttributes<CURDAttribute>().Where(p => p.ControllerType.FullName == controllerType).FirstOrDefault();

            var baseClass = "Torlador.zen.dialog.FolderViewDialog";

            return this.DefineClass(pageNo, PageType.FolderViewDialog, baseClass, title, fullName, shortName, modelType, curd, schema);
        }

        public string DefineFolderViewDialog(string pageNo, string title, string fullName, string shortName, IMyType modelType, CURDAttribute curd, JsonObject schema)
        {
            var baseClass = "Torlador.zen.dialog.FolderViewDialog";

            return this.DefineClass(pageNo, PageType.FolderViewDialog, baseClass, title, fullName, shortName, modelType, curd, schema);
        }

        /// <summary>
        /// Emits an Torlador.define call whose config object holds base class, title, page number,
        /// schema service, per-kind schema parts, CURD services, constructor and extra functions.
        /// </summary>
        private string DefineClass(string pageNo, PageType pageType, string baseClass, string title, string fullName, string shortName, IMyType modelType, CURDAttribute curd, JsonObject schema)
        {
            // Lowercasing makes serviceName predictable. For example, a SysCode of "ABC" yields
            // 'abc.dev.getschema'.
            var sysCode = WebApplication.Instance.SysCode.ToLower();

            // In an interpolated string {{ writes a single literal brace, so the script begins
            // Torlador.define('X',{ for a fullName of X.
            StringBuilder script = new StringBuilder($"Torlador.define('{fullName}',{{");

            script.Append($"extend:'{baseClass}',");
            script.Append($"title:'{title}',");
            script.Append($"pageNO:'{pageNo}',");
            script.Append($"serviceName:'{sysCode}.dev.getschema',");

            // schema is dereferenced for every page kind, including by the functions lookup below,
            // so callers must pass a non-null schema. GetSchema returns null when loading fails.
            switch (pageType)
            {
                case PageType.ListPage:
                case PageType.ListDialog:
                case PageType.FolderViewPage:
                case PageType.FolderViewDialog:

                    script.Append($"gridColumns:{JsonHelper.GetJsonString(schema.Get("gridColumns"))},");
                    script.Append($"newButtons:{JsonHelper.GetJsonString(schema.Get("newButtons"))},");
                    script.Append($"searchColumns:{JsonHelper.GetJsonString(schema.Get("searchColumns"))},");
                    // The script key is sort, while the schema key it reads is sortColumns.
                    script.Append($"sort:{JsonHelper.GetJsonString(schema.Get("sortColumns"))},");

                    break;
                case PageType.FormPage:
                case PageType.FormDialog:

                    script.Append($"formFields:{JsonHelper.GetJsonString(schema.Get("formFields"))},");
                    // Form pages always get an empty buttons array here, whatever the schema
                    // holds.
                    script.Append($"buttons:{JsonHelper.GetJsonString(new object[0])},");

                    break;
                case PageType.TemplatePage:
                    break;
                default:
                    break;
            }

            // The eight service names are copied from the CURD attribute as they are, each inside
            // single quotes.
            if (curd is not null)
            {
                script.Append("services:{");

                script.Append($"list:'{curd.ListService}',");
                script.Append($"find:'{curd.FindService}',");
                script.Append($"field:'{curd.FieldService}',");
                script.Append($"update:'{curd.UpdateService}',");
                script.Append($"insert:'{curd.InsertService}',");
                script.Append($"delete:'{curd.DeleteService}',");
                script.Append($"upload:'{curd.UploadService}',");
                script.Append($"download:'{curd.DownloadService}',");

                // Every entry ends with a comma, including the last one before a closing brace.
                // JavaScript object literals accept such trailing commas.
                script.Append("},");
            }

            // The constructor takes shortName as its name. For example, "UserList" yields function
            // UserList(config). It copies config onto the instance, and config||{} covers a call
            // made without an argument.
            script.Append($"constructor:function {shortName}(config){{Torlador.apply(this, config||{{}});}},");

            // The functions entry is optional. Each item supplies a name and a body, and the body
            // is written verbatim as a JavaScript expression, so a name of onLoad and a body of
            // function(){} produce onLoad:function(){},
            var functions = schema.Get<JsonObject[]>("functions");
            if (functions is not null)
            {
                foreach (var function in functions)
                {
                    script.Append($"{function.Get<string>("name")}:{function.Get<string>("body")},");
                }
            }

            // Closes the config object and the define call that was opened at the start.
            script.Append("});");

            return script.ToString();
        }

        public IMyType GetMyType(string modelType)
        {
            IMyType mytype = null;

            try
            {
                // A failed resolution is logged under D206 with the requested name, and the method
                // returns null instead of throwing.
                mytype = MyType.GetType(modelType, true);
            }
            catch (Exception ex)
            {
                this.LogError(ResultCode.D206, modelType, ex.ToString());
            }

            return mytype;
        }

        public JsonObject GetSchema(IMyType mytype, NameObfuscateType obfuscateType)
        {
            JsonObject schema = null;

            // A null type, such as the result of a failed GetMyType, yields a null schema without
            // querying the cache.
            if (mytype is not null)
            {
                var modelSchemaCache = this.GetService<IModelSchemaCacheServcie>();

                try
                {
                    schema = modelSchemaCache.GetSchemaInfo(mytype.Owner, obfuscateType);
                }
                catch (Exception ex)
                {
                    // Failures are logged under D207 with the owner's full name, and schema stays
                    // null for the caller to check.
                    this.LogError(ResultCode.D207, mytype.Owner.FullName, ex.ToString());
                }
            }

            return schema;
        }
    }
}
