/*
 * Exposes generic create, update, delete, read, list, field, file and view endpoints for any model
 * type that is resolved by name at runtime through MyType.GetType. Every action first checks its
 * route arguments, then resolves the type, then consults the optional CURDAttribute on the owner
 * CLR type, and only then hands off to inherited helpers such as SaveObject, DeleteObject,
 * GetObject, GetObjectFieldValue, GetPagingJson and UpdateObjectFieldFile. Save, Update and Delete
 * walk from a view type down to the nearest base type that maps to a real table. Save and Update
 * also strip audit fields and filter the record's keys against property attributes before saving.
 * The single-field actions look up the column and route encrypted, file and struct-token columns
 * to different paths. Validation failures come back as ErrorResult values carrying MetaCodes,
 * while exceptions from saving or deleting go to an ExceptionHook.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.ORM.DBServices;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.WebApi.Attributes;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.WebApi.Security;
using System.Threading.Tasks;
using System.Web;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// 通用控制器
    /// </summary>
    public abstract class BizBaseController : BaseController
    {
        /// <summary>
        /// 返回对象字段标志
        /// </summary>
        public virtual ViewFlag ReturnPropertyFlag => ViewFlag.CanRead;
        /// <summary>
        /// 保存（新增或修改）对象
        /// </summary>
        /// <param name="modelType">模型类型</param>
        /// <param name="record">保存的记录内容</param>
        /// <param name="suffix">后缀</param>
        /// <returns></returns>
        [ArgumentRule("modelType", "类型名(modelType)")]
        [ArgumentRule(nameof(record), "保存对象(record)", typeof(JsonObject))]
        [HttpPostService("{modelType}", "保存数据（新增或修改）")]
        public virtual object Save(string modelType, [FromForm] RequestJson record, [FromQuery] params string[] suffix)
        {
            // An empty or null type name stops here with W3013, which names the missing parameter
            // rather than echoing its value.
            if (string.IsNullOrEmpty(modelType))
                return ErrorResult(MetaCodes.W3013, nameof(modelType));
            IOperation obj = null;
            // Returns null for an unknown name; that case is handled only after the view walk
            // below.
            var type = MyType.GetType(modelType);
            var table = type?.GetITable();
            // A view cannot be written, so the loop repeatedly replaces the type with its owner's
            // BaseType until the table is not a view; for example, a view model deriving from a
            // table model resolves to that table model. If a base type cannot be resolved, type
            // and table both become null and the loop ends.
            while (table is { IsView: true })
            {
                type = MyType.GetType(type.Owner.BaseType, false);
                table = type?.GetITable();
            }
            // This check comes after the walk, so a view whose base type cannot be resolved also
            // reports W1002 with the requested name.
            if (type == null)
                return ErrorResult(MetaCodes.W1002, modelType);
            if (type.IsAbstract)
                return ErrorResult(MetaCodes.S0206, modelType);
            if (table == null)
                return ErrorResult(MetaCodes.S0209, modelType);
            // The four audit fields are removed from the raw record before the argument is built,
            // so values sent by the client for them never reach SaveObject.
            if (record.ContainsKey("Creator"))
                record.Remove("Creator");
            if (record.ContainsKey("CreateTime"))
                record.Remove("CreateTime");
            if (record.ContainsKey("ModifyTime"))
                record.Remove("ModifyTime");
            if (record.ContainsKey("Modifier"))
                record.Remove("Modifier");
            // The record is wrapped against the resolved table type; if nothing is left the
            // request is rejected with W3014.
            var argument = new BizJsonObject(type, NameObfuscateType.None, record);
            if (argument.Count == 0)
                return ErrorResult(MetaCodes.W3014, "record");
            // With no CURDAttribute every operation is allowed. Otherwise the presence of "Key" in
            // the original record picks the flag that is checked: for example, CURDFlag =
            // Create|Read with a record containing Key fails with W2007 because the Update bit is
            // zero.
            var curdAttr = type.Owner.GetCustomAttribute<CURDAttribute>();
            if (curdAttr != null)
            {
                if (record.ContainsKey("Key"))
                {
                    if ((curdAttr.CURDFlag & ModelCURDFlag.Update) == 0)
                        return ErrorResult(MetaCodes.W2007);
                }
                else if ((curdAttr.CURDFlag & ModelCURDFlag.Create) == 0)
                {
                    return ErrorResult(MetaCodes.W2007);
                }
            }
            {
                // Filters the argument so that only known, writable, non-encrypted and non-secret
                // properties are passed on to SaveObject.
                foreach (var item in argument)
                {
                    var property = type.GetPropertyByPropertyName(item.Key);
                    // The key and id properties skip every attribute check below and are always
                    // kept in the argument.
                    if (type.KeyProperty == property || type.IdProperty == property) continue;
                    if (property == null)
                    {
                        argument.Remove(item.Key);
                        continue;
                    }
                    // Encrypted and secret fields are dropped silently instead of raising an
                    // error, so the rest of the record is still saved.
                    if (property.GetCustomAttribute<EncryptedFieldAttribute>() != null)
                    {
                        argument.Remove(item.Key);
                        continue;
                    }
                    if (property.GetCustomAttribute<SecretFieldAttribute>() != null)
                    {
                        argument.Remove(item.Key);
                        continue;
                    }
                    var viewAttr = property.GetCustomAttribute<PropertyViewAttribute>();
                    // A PropertyView attribute without the CanWrite bit marks the property
                    // read-only for this endpoint; a property with no PropertyView attribute
                    // counts as writable.
                    if (viewAttr != null && (viewAttr.Flag & ViewFlag.CanWrite) == 0)
                    {
                        argument.Remove(item.Key);
                    }
                }
            }
            // If SaveObject throws, the hook receives S0204 with the full exception text; if
            // Submit returns, obj is still null when it reaches GetJsonObject.
            try
            {
                obj = SaveObject(type.Owner, argument);
            }
            catch (System.Exception ex)
            {
                new ExceptionHook<MetaCodes>(MetaCodes.S0204, modelType, ex.ToString()).Submit();
            }
            return JsonHelper.GetJsonObject(obj);
        }

        /// <summary>
        /// 修改抛出隐私/涉密的数据以外的字段
        /// </summary>
        /// <param name="modelType">模型类型</param>
        /// <param name="key">字符键值</param>
        /// <param name="record">保存的记录内容</param>
        /// <param name="suffix">后缀</param>
        /// <returns></returns>
        [HttpPostService("{modelType}/{key}", "通用修改数据(仅修改)，不涉及隐私和涉密数据")]
        [ArgumentRule("modelType", "类型名(modelType)")]
        [ArgumentRule(nameof(record), "要修改内容(record)", typeof(JsonObject))]
        public virtual object Update(string modelType, string key, [FromForm] RequestJson record,
            [FromQuery] params string[] suffix)
        {
            // Update takes the key from the route, and both the type name and the key must be
            // non-empty.
            if (string.IsNullOrEmpty(modelType))
                return ErrorResult(MetaCodes.W3013, nameof(modelType));
            if (string.IsNullOrEmpty(key))
                return ErrorResult(MetaCodes.W3013, nameof(key));
            IOperation obj = null;
            var type = MyType.GetType(modelType);
            var table = type?.GetITable();
            // Same view-to-base walk as Save, so updates through a view name land on the
            // underlying table type.
            while (table is { IsView: true })
            {
                type = MyType.GetType(type.Owner.BaseType, false);
                table = type?.GetITable();
            }
            if (type == null)
                return ErrorResult(MetaCodes.W1002, modelType);
            if (type.IsAbstract)
                return ErrorResult(MetaCodes.S0207, modelType);
            if (table == null)
                return ErrorResult(MetaCodes.S0208, modelType);
            // Audit fields are stripped here as in Save, before the BizJsonObject is built.
            if (record.ContainsKey("Creator"))
                record.Remove("Creator");
            if (record.ContainsKey("CreateTime"))
                record.Remove("CreateTime");
            if (record.ContainsKey("ModifyTime"))
                record.Remove("ModifyTime");
            if (record.ContainsKey("Modifier"))
                record.Remove("Modifier");
            var argument = new BizJsonObject(type, NameObfuscateType.None, record);
            if (argument.Count == 0)
                return ErrorResult(MetaCodes.W3014, "record");
            var curdAttr = type.Owner.GetCustomAttribute<CURDAttribute>();
            // Unlike Save, only the Update bit is checked, because this endpoint never creates.
            if (curdAttr is not null && ((curdAttr.CURDFlag & ModelCURDFlag.Update) == 0))
                return ErrorResult(MetaCodes.W2007);
            {
                // Unlike Save, there is no exemption for key or id properties, so a Key entry in
                // the body survives only if its property passes these checks.
                foreach (var item in argument)
                {
                    var property = type.GetPropertyByPropertyName(item.Key);
                    if (property == null)
                    {
                        argument.Remove(item.Key);
                        continue;
                    }
                    if (property.GetCustomAttribute<EncryptedFieldAttribute>() != null)
                    {
                        argument.Remove(item.Key);
                        continue;
                    }
                    if (property.GetCustomAttribute<SecretFieldAttribute>() != null)
                    {
                        argument.Remove(item.Key);
                        continue;
                    }
                    var viewAttr = property.GetCustomAttribute<PropertyViewAttribute>();
                    if (viewAttr != null && (viewAttr.Flag & ViewFlag.CanWrite) == 0)
                    {
                        argument.Remove(item.Key);
                    }
                }
            }
            // The route key is added after the filter loop, so it is never subject to the
            // attribute checks.
            argument.Add("Key", key);
            try
            {
                obj = SaveObject(type.Owner, argument);
            }
            catch (System.Exception ex)
            {
                // Failures are reported with S0205, which keeps them apart from Save's S0204.
                new ExceptionHook<MetaCodes>(MetaCodes.S0205, modelType, ex.ToString()).Submit();
            }
            return JsonHelper.GetJsonObject(obj);
        }


        /// <summary>
        /// 删除对象
        /// </summary>
        /// <param name="modelType">类型名</param>
        /// <param name="key">对象主键</param>
        /// <param name="suffix">表名后缀</param>
        /// <returns></returns>
        [HttpDeleteService("{modelType}/{key}", "删除数据")]
        [ArgumentRule("modelType", "类型名")]
        [ArgumentRule(nameof(key), "对象主键", typeof(string))]
        public virtual object Delete(string modelType, string key, [FromQuery] params string[] suffix)
        {
            // Both the type name and the key are required before any type lookup.
            if (string.IsNullOrEmpty(modelType))
                return ErrorResult(MetaCodes.W3013, nameof(modelType));
            if (string.IsNullOrEmpty(key))
                return ErrorResult(MetaCodes.W3013, nameof(key));
            var type = MyType.GetType(modelType);
            var table = type?.GetITable();
            // Deletes also resolve a view name to its base table type.
            while (table is { IsView: true })
            {
                type = MyType.GetType(type.Owner.BaseType, false);
                table = type?.GetITable();
            }
            if (type == null)
                return ErrorResult(MetaCodes.W1002, modelType);
            if (type.IsAbstract)
                return ErrorResult(MetaCodes.S0213, modelType);
            if (table == null)
                return ErrorResult(MetaCodes.S0211, modelType);
            var curdAttr = type.Owner.GetCustomAttribute<CURDAttribute>();
            // Needs the Delete bit whenever a CURDAttribute is present.
            if (curdAttr is not null && ((curdAttr.CURDFlag & ModelCURDFlag.Delete) == 0))
                return ErrorResult(MetaCodes.W2007);
            try
            {
                // If deletion throws, the hook receives S0210 with the exception text.
                DeleteObject(type.Owner, key);
            }
            catch (System.Exception ex)
            {
                new ExceptionHook<MetaCodes>(MetaCodes.S0210, modelType, ex.ToString()).Submit();
            }
            // If execution reaches this line, an empty object is returned; no deleted record is
            // sent back.
            return new { };
        }

        /// <summary>
        /// 获取对象数据
        /// </summary>
        /// <param name="modelType">类型名</param>
        /// <param name="key">对象主键</param>
        /// <param name="suffix">表名后缀</param>
        /// <returns></returns>
        [HttpGetService("{modelType}/{key}", "获取对象", ApiLogStatus.Disable)]
        [ArgumentRule("modeltype", "对象类型")]
        [ArgumentRule(nameof(key), "对象字符键值")]
        public virtual object GetObject([FromRoute] string modelType, [FromRoute] string key,
            [FromQuery] params string[] suffix)
        {
            if (string.IsNullOrEmpty(modelType))
                return ErrorResult(MetaCodes.W3013, nameof(modelType));
            if (string.IsNullOrEmpty(key))
                return ErrorResult(MetaCodes.W3013, nameof(key));
            // Reads skip the view walk, so a view type is queried directly.
            var type = MyType.GetType(modelType);
            if (type == null)
                return ErrorResult(MetaCodes.W1002, modelType);
            var curdAttr = type.Owner.GetCustomAttribute<CURDAttribute>();
            // Every read endpoint requires the Read bit whenever a CURDAttribute is present.
            if (curdAttr is not null && ((curdAttr.CURDFlag & ModelCURDFlag.Read) == 0))
                return ErrorResult(MetaCodes.W2007);
            // Delegates to the overload that takes the CLR type, passing the table suffixes
            // through.
            return GetObject(type.Owner, key, suffix);
        }

        /// <summary>
        /// 获取列表数据
        /// </summary>
        /// <param name="modelType">类型名</param>
        /// <param name="queryArgs">查询参数 。参数格式形如参数{"sort":[{"name":"排序字段名","direction":"asc/desc"}],"where":[{{"name":"查询字段名","value":"查询值","op":"操作符"}]..}</param>
        /// <param name="suffix">表名后缀</param>
        /// <returns></returns>
        [HttpGetService("{modelType}", "获取列表数据", ApiLogStatus.Disable)]
        [ArgumentRule("modeltype", "modeltype")]
        [ArgumentRule("pagesize", "pagesize", 0, 500, false)]
        [ArgumentRule("pageindex", "pageindex", 0, 10000, false)]
        [ArgumentRule("where", "where", typeof(JsonObject[]), false)]
        [ArgumentRule("sort", "sort", typeof(JsonObject[]), false)]
        public virtual object GetList(string modelType, [FromQuery] PagingQueryModel queryArgs, [FromQuery] params string[] suffix)
        {
            // The paging bounds and where/sort shapes are declared in the ArgumentRule attributes;
            // only the type name is checked here.
            if (string.IsNullOrEmpty(modelType))
                return ErrorResult(MetaCodes.W3013, nameof(modelType));
            IMyType type = null;
            type = MyType.GetType(modelType);
            if (type == null)
                return ErrorResult(MetaCodes.W1002, modelType);
            var curdAttr = type.Owner.GetCustomAttribute<CURDAttribute>();
            if (curdAttr is not null && ((curdAttr.CURDFlag & ModelCURDFlag.Read) == 0))
                return ErrorResult(MetaCodes.W2007);
            // A descending createtime sort is always added to whatever sort the caller supplied.
            queryArgs.AddSort(new RequestJson
            {
                { "name", "createtime" },
                { "direction", "desc" }
            });
            // Adds an equality filter on ProjectId with the container's current project, so the
            // list is limited to that project's rows.
            queryArgs.AddWhere(new RequestJson
            {
                { "name", "ProjectId" },
                { "op", OperatorType.Equal.ToString() },
                { "value", ServicesContainer.ProjectId }
            });
            // Selects only columns that are not redundant and not marked as missing from the
            // database, which keeps absent columns out of the generated query.
            var selectFields = type.GetTableSchema(false).Columns.Where(p =>
                   !p.IsRedundance && p.ColumnExist != ColumnExistState.NotExists).ToArray();
            var queryDataSource = new QueryDataSource(DbSession, type, selectFields, suffix);
            // Which properties appear in each row is set by ReturnPropertyFlag, which subclasses
            // can override; it defaults to CanRead.
            return GetPagingJson(queryDataSource, queryArgs.ConvertToOption(type), ReturnPropertyFlag);
        }
        /// <summary>
        /// 获取对象属性
        /// </summary>
        /// <param name="modelType">类型名</param>
        /// <param name="key">对象主键</param>
        /// <param name="name">属性名</param>
        /// <param name="suffix">表名后缀</param>
        /// <returns></returns>
        [HttpGetService("{modelType}/{name}/{key}", "获取对象指定属性的值", ApiLogStatus.Disable)]
        public virtual object GetField([FromRoute] string modelType, [FromRoute] string key,
            [FromRoute] string name, [FromQuery] params string[] suffix)
        {
            if (string.IsNullOrEmpty(modelType))
                return ErrorResult(MetaCodes.W3013, nameof(modelType));
            if (string.IsNullOrEmpty(key))
                return ErrorResult(MetaCodes.W3013, nameof(key));
            var type = MyType.GetType(modelType);
            if (type == null)
                return ErrorResult(MetaCodes.W1002, modelType);
            var curdAttr = type.Owner.GetCustomAttribute<CURDAttribute>();
            if (curdAttr is not null && ((curdAttr.CURDFlag & ModelCURDFlag.Read) == 0))
                return ErrorResult(MetaCodes.W2007);
            // The name is resolved to a table field, and the value is later read by that field's
            // ColumnName rather than by the route text.
            var column = type.GetTableField(name);
            if (column == null)
                return ErrorResult(MetaCodes.W3016, name);
            // Encrypted columns are refused here; the request is logged and null is returned
            // rather than an error result, and their values are served by GetEncryptedField.
            if (column.GetOwnerCustomerAttribute<EncryptedFieldAttribute>() != null)
            {
                LogError(MetaCodes.PropertyHasEncryptedAttribute, name, modelType);
                return null;
            }
            // Reads a single column of the object identified by the key.
            return GetObjectFieldValue(type, key, column.ColumnName, suffix);
        }

        /// <summary>
        /// 获取加密属性的值
        /// </summary>
        /// <param name="modelType">类型名</param>
        /// <param name="key">对象主键</param>
        /// <param name="name">属性名</param>
        /// <param name="suffix">表名后缀</param>
        /// <returns></returns>
        [HttpGetService("{modelType}/{name}/{key}", "获取对象指定属性的值", ApiLogStatus.Disable)]
        [ResponeEncrypt(typeof(IResponeEncryptService))]
        public virtual object GetEncryptedField([FromRoute] string modelType, [FromRoute] string key,
            [FromRoute] string name, [FromQuery] params string[] suffix)
        {
            // This mirrors GetField but accepts only encrypted columns; the two share the same
            // route template and differ only by method name.
            if (string.IsNullOrEmpty(modelType))
                return ErrorResult(MetaCodes.W3013, nameof(modelType));
            if (string.IsNullOrEmpty(key))
                return ErrorResult(MetaCodes.W3013, nameof(key));
            var type = MyType.GetType(modelType);
            if (type == null)
                return ErrorResult(MetaCodes.W1002, modelType);
            var curdAttr = type.Owner.GetCustomAttribute<CURDAttribute>();
            if (curdAttr is not null && ((curdAttr.CURDFlag & ModelCURDFlag.Read) == 0))
                return ErrorResult(MetaCodes.W2007);
            var column = type.GetTableField(name);
            if (column == null)
                return ErrorResult(MetaCodes.W3016, name);
            // The attribute supplies both the service type and the Area passed to it below.
            var encAttr = column.GetOwnerCustomerAttribute<EncryptedFieldAttribute>();
            if (encAttr == null)
            {
                // A plain column is logged and answered with null, which is the reverse of
                // GetField's rule.
                LogError(MetaCodes.PropertyHasNoEncryptedAttribute, name, modelType);
                return null;
            }
            var value = GetObjectFieldValue(type, key, column.ColumnName, suffix);
            // A null or empty stored value is returned as it is, without calling the service.
            if (string.IsNullOrEmpty(value))
                return value;
            // If the configured service cannot be resolved or does not implement
            // IFieldSecurityService, the stored value is returned unchanged.
            if (ServicesContainer.GetService(encAttr.EncryptService) is IFieldSecurityService securityService)
            {
                // The async call is blocked on synchronously because this action is not async.
                value = securityService.EncryptAsync(DataOwner, type.GetITable(), column, value, encAttr.Area).GetAwaiter().GetResult();
            }
            return value;
        }

        /// <summary>
        /// text字段通过文件下载来获取值
        /// </summary>
        /// <param name="modelType">类型名</param>
        /// <param name="key">对象主键</param>
        /// <param name="name">属性名</param>
        /// <param name="suffix">表名后缀</param>
        /// <returns></returns>
        [HttpGetService("{modelType}/{name}/{key}", "text类型字段通过下载文件的方式获取", ApiLogStatus.Disable)]
        public virtual object Download([FromRoute] string modelType, [FromRoute] string key,
            [FromRoute] string name, [FromQuery] params string[] suffix)
        {
            if (string.IsNullOrEmpty(modelType))
                return ErrorResult(MetaCodes.W3013, nameof(modelType));
            if (string.IsNullOrEmpty(key))
                return ErrorResult(MetaCodes.W3013, nameof(key));
            var type = MyType.GetType(modelType);
            if (type == null)
                return ErrorResult(MetaCodes.W1002, modelType);
            var curdAttr = type.Owner.GetCustomAttribute<CURDAttribute>();
            if (curdAttr is not null && ((curdAttr.CURDFlag & ModelCURDFlag.Read) == 0))
                return ErrorResult(MetaCodes.W2007);
            var column = type.GetTableField(name);
            if (column == null)
                return ErrorResult(MetaCodes.W3016, name);
            // A struct-token foreign key means the column holds a reference to a text column on
            // another model rather than the text itself.
            var tokenAttr = column.GetOwnerCustomerAttribute<ForeignerKeyAttribute>();
            if (tokenAttr is not null && tokenAttr.IsStructToken)
            {
                //  结构Token
                var token = type.GetObject(DbSession, DataOwner, key, suffix).GetPropertyValue(name);
                // The parsed token supplies the key of the referenced object; type and name then
                // switch to the model and text column named by the attribute. For example, a token
                // column on model A pointing at model B makes the lookup continue on B's
                // TextColumnFormatString column using the token's key.
                var structToken = StructToken.Parse(token.ToString());
                key = structToken.Key;
                type = MyType.GetType(tokenAttr.ModelType, false);
                name = tokenAttr.TextColumnFormatString;
                column = type.GetTableField(name);
                if (column == null)
                    return ErrorResult(MetaCodes.W3016, name);
            }
            // Only columns carrying FileFieldAttribute can be downloaded; after a token redirect
            // the attribute is checked on the redirected column.
            var fileAttr = column.GetOwnerCustomerAttribute<FileFieldAttribute>();
            if (fileAttr == null)
            {
                // The error message names the possibly redirected field but keeps the original
                // model type name.
                return ErrorResult(MetaCodes.PropertyHasNoFileAttribute, name, modelType);
            }
            // Returns the column value as the download payload, read from the type and key after
            // any redirect.
            return GetObjectFieldValue(type, key, column.ColumnName, suffix);
        }

        /// <summary>
        /// text字段通过文件上传的方式编辑
        /// </summary>
        /// <param name="modelType">类型名</param>
        /// <param name="key">对象主键</param>
        /// <param name="name">属性名</param>
        /// <param name="file">上传的文件</param>
        /// <param name="suffix">表名后缀</param>
        /// <returns></returns>
        [HttpPostService("{modelType}/{name}/{key}", "text类型字段通过上传文件的方式修改", ApiLogStatus.Disable)]
        public virtual object Upload([FromRoute] string modelType, [FromRoute] string key,
            [FromRoute] string name, IFormFile file, [FromQuery] params string[] suffix)
        {
            if (string.IsNullOrEmpty(modelType))
                return ErrorResult(MetaCodes.W3013, nameof(modelType));
            if (string.IsNullOrEmpty(key))
                return ErrorResult(MetaCodes.W3013, nameof(key));
            // A missing form file is reported with W3015 and the field name, before the type is
            // looked up.
            if (file == null)
                return ErrorResult(MetaCodes.W3015, name);
            var type = MyType.GetType(modelType);
            if (type == null)
                return ErrorResult(MetaCodes.W1002, modelType);
            // Here the column is resolved before the CURD check, so an unknown field gets W3016
            // even when updates are disabled.
            var column = type.GetTableField(name);
            if (column == null)
                return ErrorResult(MetaCodes.W3016, name);
            var curdAttr = type.Owner.GetCustomAttribute<CURDAttribute>();
            // Uploading counts as an update and needs the Update bit; no view walk and no
            // encrypted-field check is done here.
            if (curdAttr is not null && ((curdAttr.CURDFlag & ModelCURDFlag.Update) == 0))
                return ErrorResult(MetaCodes.W2007);
            var textValue = new StreamReader(file.OpenReadStream()).ReadToEnd();
            if (textValue == null)
                return NoUploadFile();
            // Passes the uploaded file itself, not the text just read, to the helper that writes
            // it into the named column.
            return UpdateObjectFieldFile(type, key, column.ColumnName, file, suffix);
        }

        /// <summary>
        /// 获取数据视图
        /// </summary>
        /// <param name="schemaCacheServcie">模型结构缓存</param>
        /// <param name="tplEngine">模板服务</param>
        /// <param name="modelType">类型名</param>
        /// <param name="key">对象主键</param>
        /// <param name="suffix">表名后缀</param>
        /// <returns></returns>
        [HttpGetService("{modelType}/{key}", "查看对象数据试图，支持模板渲染", ApiLogStatus.Disable)]
        [ArgumentRule("modeltype", "对象类型")]
        [ArgumentRule(nameof(key), "对象字符键值")]
        public virtual async Task<object> ViewObject([Service] IModelSchemaCacheServcie schemaCacheServcie,
            [Service] ITextTemplateEngineService tplEngine, [FromRoute] string modelType, [FromRoute] string key,
            [FromQuery] params string[] suffix)
        {
            // This action returns ViewResult objects for its own validation errors, not
            // ErrorResult.
            if (string.IsNullOrEmpty(modelType))
                return new ViewResult<MetaCodes>(MetaCodes.W3013, nameof(modelType));
            if (string.IsNullOrEmpty(key))
                return new ViewResult<MetaCodes>(MetaCodes.W3013, nameof(key));
            var type = MyType.GetType(modelType);
            if (type == null)
                return new ViewResult<MetaCodes>(MetaCodes.W1002, modelType);
            var curdAttr = type.Owner.GetCustomAttribute<CURDAttribute>();
            if (curdAttr is not null && ((curdAttr.CURDFlag & ModelCURDFlag.Read) == 0))
                return ErrorResult(MetaCodes.W2007);
            // A null result means no object exists for the key, which is answered with
            // ObjectNotExists.
            object jRw = GetObject(type.Owner, key, suffix);
            if (jRw == null)
                return new ViewResult<MetaCodes>(MetaCodes.ObjectNotExists, "-");
            try
            {
                // The schema lookup result is discarded; a failure is logged with
                // GetModelSchemaError and rendering still goes ahead.
                schemaCacheServcie.GetSchemaInfo(type.Owner, NameObfuscateType.None);
            }
            catch (System.Exception ex)
            {
                LogError(MetaCodes.GetModelSchemaError, modelType, ex.ToString());
            }
            // Renders an empty template string against the object's JSON; the cast throws
            // InvalidCastException if GetObject returned something other than an IOperation.
            return new ViewResult(await tplEngine.RenderTextAsync("", ((IOperation)jRw).ToJson(NameObfuscateType.None)));
        }
    }
}
