/*
 * Exposes generic JSON endpoints that create, update, delete, read and list business models and
 * fetch or set single field values, with the model chosen at run time by a page code. Each action
 * looks up the IModelPage for pageNO through the IModelPageCacheService and resolves its ModelType
 * to an IMyType. Where the model carries CURDAttribute entries that apply to this controller, the
 * action requires a matching entry whose flags allow the operation. Write actions first climb past
 * view-backed types to the nearest base type with a real table, then hand a BizJsonObject or a key
 * to SaveObject or DeleteObject. Read actions call GetObject, GetPagingJson or
 * GetObjectFieldValue; GetField decrypts encrypted fields, and Download and Upload are limited to
 * fields marked with FileFieldAttribute. Every failed check returns early through ErrorResult with
 * a MetaCodes value.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.ORM.DBServices;
using Torlador.Melbetro.WebApi.Attributes;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Security;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace Torlador.Melbetro.WebApi
{
    /// <remarks>业务模型读写操作(数据只支持Json方式传输)</remarks>
    [NameObfuscate(NameObfuscateType.None)]
    public abstract class BizController<TTerminal> : Controller<TTerminal> where TTerminal : IRequestTerminal
    {
        #region Methods
        /// <summary>
        /// Property flag that GetList passes to GetPagingJson; a subclass can override it to change
        /// which properties appear in list rows, and the default is CanRead.
        /// </summary>
        public virtual ViewFlag ReturnPropertyFlag => ViewFlag.CanRead;
        /// <summary>
        /// 保存数据（新增或修改）
        /// </summary>
        /// <param name="pageNO">类型代码</param>
        /// <param name="record">保存对象</param>
        /// <param name="codeType">字段混淆代码</param>
        /// <param name="accessToken">访问凭证</param>
        /// <param name="browserId">浏览器Id</param>
        /// <param name="suffix">分表后缀</param>
        /// <returns>保存成功后返回对象主键</returns>
        [HttpPostService("{pageNO}", "保存数据（新增或修改）")]
        public virtual object Save(

            [Argument("类型代码")]
            string pageNO,
            [FromForm]
            [Argument("保存对象", typeof(JsonObject), true)]
            RequestJson record,

            [FromQuery]
            [Argument("字段混淆代码")]
            NameObfuscateType codeType,

            [FromQuery]
            string accessToken,
            [FromQuery]
            string browserId,
            [FromQuery]
            params string[] suffix)
        {
            // A missing pageNO is reported before the cache is consulted, so an empty code never
            // reaches GetPageFromCache.
            if (string.IsNullOrEmpty(pageNO))
                return ErrorResult(MetaCodes.W3013, "pageNO");
            // The page code is resolved only through the cache service; a code that is not found
            // yields W3102 with the code itself as the argument.
            IModelPage page = GetService<IModelPageCacheService>().GetPageFromCache(pageNO);
            if (page == null)
                return ErrorResult(MetaCodes.W3102, pageNO);

            // If ModelType names no known type, type is null and the null-conditional also leaves
            // table null, so the loop below is skipped and the null check reports W1002.
            IMyType type = MyType.GetType(page.ModelType);
            ITable table = type?.GetITable();
            // Climbs from a view-backed model through its base types until a type with a real
            // table is found, because saving must target a table. For example, if the page names
            // view model V derived from entity E, V's table has IsView set, so type becomes E and
            // table becomes E's table; that table is not a view, so the loop ends. If a base type
            // cannot be resolved, type and table both become null and the loop stops.
            while (table != null && table.IsView)
            {
                type = MyType.GetType(type.Owner.BaseType, false);
                table = type?.GetITable();
            }

            // These checks run after the loop, so they judge the type actually used for saving,
            // which is not necessarily the one the page names.
            if (type == null)
                return ErrorResult(MetaCodes.W1002, page.ModelType);
            if (type.IsAbstract)
                return ErrorResult(MetaCodes.S0206, page.ModelType);
            if (table == null)
                return ErrorResult(MetaCodes.S0209, page.ModelType);

            // The posted record is mapped onto the resolved type using codeType and first-lower
            // naming. An empty result, such as a body whose keys match no property, is rejected as
            // W3014 before any permission check.
            BizJsonObject obj = new BizJsonObject(type, codeType, record, StringFormatType.FirstLower);
            if (obj.Count == 0)
                return ErrorResult(MetaCodes.W3014, "record");

            // Returns only CURDAttribute entries that have no ControllerType or whose
            // ControllerType this controller is an instance of. When none come back, the whole
            // permission block is skipped and every operation is allowed.
            CURDAttribute[] attrs = type.GetOwnerCustomerAttributes<CURDAttribute>(p => p.ControllerType == null || p.ControllerType.IsInstanceOfType(this));
            if (attrs.Count() > 0)
            {
                // Takes the first applicable entry in the returned order. Entries flagged None are
                // ignored, an entry without ControllerType applies to any controller, and an entry
                // naming a controller type applies to subclasses only when Inherited is set,
                // otherwise only to that exact type. Example: an entry for BaseCtl with Inherited
                // false, seen from DerivedCtl, passes the filter above but is not matched here.
                // Unless a later entry matches, the request then fails with W2007.
                CURDAttribute matched = null;
                foreach (CURDAttribute curdAttribute in attrs)
                {
                    if (curdAttribute.CURDFlag == ModelCURDFlag.None)
                        continue;

                    if (curdAttribute.ControllerType == null)
                    {
                        matched = curdAttribute;
                        break;
                    }

                    if (curdAttribute.ControllerType.IsInstanceOfType(this))
                    {
                        if (curdAttribute.Inherited)
                        {
                            matched = curdAttribute;
                            break;
                        }
                        else if (GetType() == curdAttribute.ControllerType)
                        {
                            matched = curdAttribute;
                            break;
                        }
                    }
                }
                // If the filtered list held entries but none was usable, for example because all
                // were flagged None, the request is denied with W2007.
                if (matched == null)
                    return ErrorResult(MetaCodes.W2007);
                // Create and update are told apart by whether the raw record has a "Key" entry.
                // With a key the matched entry needs the Update flag, and without one it needs the
                // Create flag; flags are tested bitwise, so a single entry may allow both.
                if (record.ContainsKey("Key"))
                {
                    if ((matched.CURDFlag & ModelCURDFlag.Update) == 0)
                        return ErrorResult(MetaCodes.W2007);
                }
                else
                {
                    if ((matched.CURDFlag & ModelCURDFlag.Create) == 0)
                        return ErrorResult(MetaCodes.W2007);
                }

            }

            // saved keeps its default value when SaveObject throws, and that default is what
            // reaches GetJsonObject below.
            var saved = default(IOperation); 
            try
            {
                saved = SaveObject(type.Owner, obj);
            }
            catch (System.Exception ex)
            {
                // The exception is not rethrown here; its full text, together with S0204 and the
                // model type, goes to an ExceptionHook submitted as CommitAndError from the system
                // log source.
                new ExceptionHook(MetaCodes.S0204, page.ModelType, ex.ToString()).Submit(OperationType.CommitAndError, LogSource.System);
            }

            // On success the IOperation returned by SaveObject is serialized, and that is how the
            // caller receives the key of the saved object.
            return JsonHelper.GetJsonObject(saved);
        }
        /// <summary>
        /// 通用修改数据(仅修改)，不涉及隐私和涉密数据
        /// </summary>
        /// <remarks>模型必须公开或者参数有隐私和涉密才能修改</remarks>
        /// <param name="pageNO">类型代码</param>
        /// <param name="key">对象主键</param>
        /// <param name="record">要修改内容</param>
        /// <param name="accessToken">访问凭证</param>
        /// <param name="browserId">浏览器Id</param>
        /// <param name="suffix">分表后缀</param>
        [HttpPostService("{pageNO}/{key}", "通用修改数据(仅修改)，不涉及隐私和涉密数据")]
        public virtual object Update(
            [Argument("类型代码")]
            string pageNO,
            [Argument("对象主键", typeof(string))]
            string key,
            [Argument("要修改内容", typeof(JsonObject))]
            [FromForm]
            RequestJson record,

            [FromQuery]
            [Argument("字段混淆代码")]
            NameObfuscateType codeType,
            [FromQuery]
            string accessToken,
            [FromQuery]
            string browserId,
            [FromQuery]
            params string[] suffix)
        {
            // Unlike Save, the key comes from the route and is required, so this action never goes
            // down the create path.
            if (string.IsNullOrEmpty(pageNO))
                return ErrorResult(MetaCodes.W3013, "pageNO");
            if (string.IsNullOrEmpty(key))
                return ErrorResult(MetaCodes.W3013, "key");

            IModelPage page = GetService<IModelPageCacheService>().GetPageFromCache(pageNO);
            if (page == null)
                return ErrorResult(MetaCodes.W3102, pageNO);

            // Climbs past views the same way Save does, so an update aimed at a view-backed model
            // is written to the nearest base type that has a table; an abstract type reports S0207
            // and a missing table reports S0208.
            IMyType type = MyType.GetType(page.ModelType);
            ITable table = type?.GetITable();
            while (table != null && table.IsView)
            {
                type = MyType.GetType(type.Owner.BaseType, false);
                table = type?.GetITable();
            }

            if (type == null)
                return ErrorResult(MetaCodes.W1002, page.ModelType);
            if (type.IsAbstract)
                return ErrorResult(MetaCodes.S0207, page.ModelType);
            if (table == null)
                return ErrorResult(MetaCodes.S0208, page.ModelType);

            // The emptiness check runs before the route key is added, so a record with no mappable
            // property fails with W3014 even though a key was given.
            BizJsonObject obj = new BizJsonObject(type, codeType, record, StringFormatType.FirstLower);
            if (obj.Count == 0)
                return ErrorResult(MetaCodes.W3014, "record");

            CURDAttribute[] attrs = type.GetOwnerCustomerAttributes<CURDAttribute>(p => p.ControllerType == null || p.ControllerType.IsInstanceOfType(this));
            if (attrs.Count() > 0)
            {
                CURDAttribute matched = null;
                foreach (CURDAttribute curdAttribute in attrs)
                {
                    if (curdAttribute.CURDFlag == ModelCURDFlag.None)
                        continue;

                    if (curdAttribute.ControllerType == null)
                    {
                        matched = curdAttribute;
                        break;
                    }

                    if (curdAttribute.ControllerType.IsInstanceOfType(this))
                    {
                        if (curdAttribute.Inherited)
                        {
                            matched = curdAttribute;
                            break;
                        }
                        else if (GetType() == curdAttribute.ControllerType)
                        {
                            matched = curdAttribute;
                            break;
                        }
                    }
                }
                if (matched == null)
                    return ErrorResult(MetaCodes.W2007);
                // Only the Update flag is checked, because this action always updates.
                if ((matched.CURDFlag & ModelCURDFlag.Update) == 0)
                    return ErrorResult(MetaCodes.W2007);
            }

            var saved = default(IOperation);
            // The route key is placed into the object under "Key" only after every check, so that
            // SaveObject treats the call as an update of that object.
            obj.Add("Key", key);

            try
            {
                saved = SaveObject(type.Owner, obj);
            }
            catch (System.Exception ex)
            {
                // Failures are reported under S0205 in the same way as in Save, and saved keeps
                // its default value.
                new ExceptionHook(MetaCodes.S0205, page.ModelType, ex.ToString()).Submit(OperationType.CommitAndError, LogSource.System);
            }

            return JsonHelper.GetJsonObject(saved);
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="pageNO">类型代码</param>
        /// <param name="key">对象主键</param>
        /// <param name="accessToken">访问凭证</param>
        /// <param name="browserId">浏览器Id</param>
        /// <param name="suffix">分表后缀</param>
        [HttpDeleteService("{pageNO}/{key}", "删除数据")]
        public virtual object Delete(
            [Argument("类型代码")]
            string pageNO,
            [Argument("对象主键", typeof(string))]
            string key,

            [FromQuery]
            string accessToken,
            [FromQuery]
            string browserId,
            [FromQuery]
            params string[] suffix)
        {
            // Both route values are required, and nothing is read from a request body.
            if (string.IsNullOrEmpty(pageNO))
                return ErrorResult(MetaCodes.W3013, "pageNO");
            if (string.IsNullOrEmpty(key))
                return ErrorResult(MetaCodes.W3013, "key");

            IModelPage page = GetService<IModelPageCacheService>().GetPageFromCache(pageNO);
            if (page == null)
                return ErrorResult(MetaCodes.W3102, pageNO);

            // Views are climbed here too, so a delete through a view-backed page targets the base
            // type's table; an abstract type reports S0213 and a missing table reports S0211.
            IMyType type = MyType.GetType(page.ModelType);
            ITable table = type?.GetITable();
            while (table != null && table.IsView)
            {
                type = MyType.GetType(type.Owner.BaseType, false);
                table = type?.GetITable();
            }

            if (type == null)
                return ErrorResult(MetaCodes.W1002, page.ModelType);
            if (type.IsAbstract)
                return ErrorResult(MetaCodes.S0213, page.ModelType);

            if (table == null)
                return ErrorResult(MetaCodes.S0211, page.ModelType);

            // No BizJsonObject is built for a delete, and the permission block below requires the
            // Delete flag.
            CURDAttribute[] attrs = type.GetOwnerCustomerAttributes<CURDAttribute>(p => p.ControllerType == null || p.ControllerType.IsInstanceOfType(this));
            if (attrs.Count() > 0)
            {
                CURDAttribute matched = null;
                foreach (CURDAttribute curdAttribute in attrs)
                {
                    if (curdAttribute.CURDFlag == ModelCURDFlag.None)
                        continue;

                    if (curdAttribute.ControllerType == null)
                    {
                        matched = curdAttribute;
                        break;
                    }

                    if (curdAttribute.ControllerType.IsInstanceOfType(this))
                    {
                        if (curdAttribute.Inherited)
                        {
                            matched = curdAttribute;
                            break;
                        }
                        else if (GetType() == curdAttribute.ControllerType)
                        {
                            matched = curdAttribute;
                            break;
                        }
                    }
                }
                if (matched == null)
                    return ErrorResult(MetaCodes.W2007);
                if ((matched.CURDFlag & ModelCURDFlag.Delete) == 0)
                    return ErrorResult(MetaCodes.W2007);
            }

            try
            {
                // Only the owner type and the string key are passed; suffix is not part of this
                // call.
                DeleteObject(type.Owner, key);
            }
            catch (System.Exception ex)
            {
                // Reported under S0210; once the catch completes, the action returns an
                // EmptyResult in the same way as after a successful delete.
                new ExceptionHook(MetaCodes.S0210, page.ModelType, ex.ToString()).Submit(OperationType.CommitAndError, LogSource.System);
            }

            return new EmptyResult();
        }
        /// <summary>
        /// 获取对象
        /// </summary>
        /// <param name="pageNO">类型代码</param>
        /// <param name="key">对象字符键值</param>
        /// <param name="accessToken">访问凭证</param>
        /// <param name="browserId">浏览器Id</param>
        /// <param name="suffix">分表后缀</param>
        [HttpGetService("{pageNO}/{key}", "获取对象", ApiLogStatus.Disable)]
        public virtual object GetObject(
            [Argument("类型代码")]
            [FromRoute]
            string pageNO,
            [Argument("对象字符键值")]
            [FromRoute]
            string key,
            [FromQuery]
            string accessToken,
            [FromQuery]
            string browserId,
            [FromQuery]
            params string[] suffix)
        {
            // The read actions resolve the page's type directly and do not climb past views, so
            // reads work against the type the page names.
            if (string.IsNullOrEmpty(pageNO))
                return ErrorResult(MetaCodes.W3013, "pageNO");
            if (string.IsNullOrEmpty(key))
                return ErrorResult(MetaCodes.W3013, "key");

            IModelPage page = GetService<IModelPageCacheService>().GetPageFromCache(pageNO);
            if (page == null)
                return ErrorResult(MetaCodes.W3102, pageNO);

            IMyType type = MyType.GetType(page.ModelType);
            if (type == null)
                return ErrorResult(MetaCodes.W1002, page.ModelType);

            // Reading requires the Read flag on the matched entry, under the same matching rules
            // as the write actions.
            CURDAttribute[] attrs = type.GetOwnerCustomerAttributes<CURDAttribute>(p => p.ControllerType == null || p.ControllerType.IsInstanceOfType(this));
            if (attrs.Count() > 0)
            {
                CURDAttribute matched = null;
                foreach (CURDAttribute curdAttribute in attrs)
                {
                    if (curdAttribute.CURDFlag == ModelCURDFlag.None)
                        continue;

                    if (curdAttribute.ControllerType == null)
                    {
                        matched = curdAttribute;
                        break;
                    }

                    if (curdAttribute.ControllerType.IsInstanceOfType(this))
                    {
                        if (curdAttribute.Inherited)
                        {
                            matched = curdAttribute;
                            break;
                        }
                        else if (GetType() == curdAttribute.ControllerType)
                        {
                            matched = curdAttribute;
                            break;
                        }
                    }
                }
                if (matched == null)
                    return ErrorResult(MetaCodes.W2007);
                if ((matched.CURDFlag & ModelCURDFlag.Read) == 0)
                    return ErrorResult(MetaCodes.W2007);
            }

            return GetObject(type.Owner, key, suffix)?.ToJson(page.ObfuscateType);
        }

        /// <summary>
        /// 获取列表数据
        /// </summary>
        /// <param name="pageNO">类型代码</param>
        /// <param name="queryArgs">查询参数</param>
        /// <param name="accessToken">访问凭证</param>
        /// <param name="browserId">浏览器Id</param>
        /// <param name="suffix">分表后缀</param>
        [HttpGetService("{pageNO}", "获取列表数据", ApiLogStatus.Disable)]
        public virtual object GetList(
            [Argument("类型代码")]
            string pageNO,
            [Argument("查询参数", typeof(JsonObject[]), false)]
            [FromQuery]
            PagingQueryModel queryArgs,

            [FromQuery]
            string accessToken,
            [FromQuery]
            string browserId,
            [FromQuery]
            params string[] suffix)
        {
            if (string.IsNullOrEmpty(pageNO))
                return ErrorResult(MetaCodes.W3013, "pageNO");

            IModelPage page = GetService<IModelPageCacheService>().GetPageFromCache(pageNO);
            if (page == null)
                return ErrorResult(MetaCodes.W3102, pageNO);

            // As in GetObject, a type name that resolves to nothing returns W1002, and no table
            // check is made here.
            IMyType type = MyType.GetType(page.ModelType);
            if (type == null)
                return ErrorResult(MetaCodes.W1002, page.ModelType);

            // Listing is governed by the Read flag, exactly like GetObject.
            CURDAttribute[] attrs = type.GetOwnerCustomerAttributes<CURDAttribute>(p => p.ControllerType == null || p.ControllerType.IsInstanceOfType(this));
            if (attrs.Count() > 0)
            {
                CURDAttribute matched = null;
                foreach (CURDAttribute curdAttribute in attrs)
                {
                    if (curdAttribute.CURDFlag == ModelCURDFlag.None)
                        continue;

                    if (curdAttribute.ControllerType == null)
                    {
                        matched = curdAttribute;
                        break;
                    }

                    if (curdAttribute.ControllerType.IsInstanceOfType(this))
                    {
                        if (curdAttribute.Inherited)
                        {
                            matched = curdAttribute;
                            break;
                        }
                        else if (GetType() == curdAttribute.ControllerType)
                        {
                            matched = curdAttribute;
                            break;
                        }
                    }
                }
                if (matched == null)
                    return ErrorResult(MetaCodes.W2007);
                if ((matched.CURDFlag & ModelCURDFlag.Read) == 0)
                    return ErrorResult(MetaCodes.W2007);
            }

            // Appends a descending sort on createtime to whatever sorting the caller sent.
            queryArgs.AddSort(new RequestJson[] { new RequestJson { { "name", "createtime" }, { "direction", "desc" } } });
            // Always appends a filter that requires ProjectId to equal
            // ServicesContainer.ProjectId, alongside any filters the caller supplied.
            queryArgs.AddWhere(new RequestJson[] { new RequestJson { { "name", nameof(IBizObject.ProjectId) }, { "op", OperatorType.Equal.ToString() }, { "value", ServicesContainer.ProjectId } } });
            // Picks columns from the table schema, leaving out redundant, encrypted and secret
            // columns, columns marked as not existing, and every Text column. Single values of
            // such fields can be read per object through GetField, or through Download for file
            // fields.
            ITableField[] fields = type.GetTableSchema().Columns.Where(p => !p.IsRedundance && !p.IsEncrypted && !p.IsSecret && p.ColumnExist != ColumnExistState.NotExists && p.DataType != BaseDataType.Text).Select(p => p).ToArray();
            // The data source is bound to the current DbSession and to the table suffixes given by
            // the caller.
            QueryDataSource source = new QueryDataSource(DbSession, type, fields, suffix);
            // queryArgs, converted against the type, supplies paging, filtering and sorting, and
            // ReturnPropertyFlag decides which properties each row exposes.
            return GetPagingJson(page.ObfuscateType, source, queryArgs.ConvertToOption(type), ReturnPropertyFlag);
        }
        /// <summary>
        /// 获取对象指定属性的值加密返回
        /// </summary>
        /// <param name="pageNO">类型代码</param>
        /// <param name="name">字段名称</param>
        /// <param name="key">对象字符键值</param>
        /// <param name="accessToken">访问凭证</param>
        /// <param name="browserId">浏览器Id</param>
        /// <param name="suffix">分表后缀</param>
        [ResponeEncrypt(typeof(IResponeEncryptService))]
        [HttpGetService("{pageNO}/{name}/{key}", "获取对象指定属性的值加密返回", ApiLogStatus.Disable)]
        public virtual async Task<object> GetField(
           [FromRoute]
            string pageNO,
           [FromRoute]
            string name,
           [FromRoute]
            string key,
            [FromQuery]
            string accessToken,
            [FromQuery]
            string browserId,
            [FromQuery]
            params string[] suffix)
        {
            if (string.IsNullOrEmpty(pageNO))
                return ErrorResult(MetaCodes.W3013, "pageNO");
            if (string.IsNullOrEmpty(key))
                return ErrorResult(MetaCodes.W3013, "key");

            IModelPage page = GetService<IModelPageCacheService>().GetPageFromCache(pageNO);
            if (page == null)
                return ErrorResult(MetaCodes.W3102, pageNO);

            // The type is used as the page names it, and the permission block that follows
            // requires Read.
            IMyType type = MyType.GetType(page.ModelType);
            if (type == null)
                return ErrorResult(MetaCodes.W1002, page.ModelType);

            CURDAttribute[] attrs = type.GetOwnerCustomerAttributes<CURDAttribute>(p => p.ControllerType == null || p.ControllerType.IsInstanceOfType(this));
            if (attrs.Count() > 0)
            {
                CURDAttribute matched = null;
                foreach (CURDAttribute curdAttribute in attrs)
                {
                    if (curdAttribute.CURDFlag == ModelCURDFlag.None)
                        continue;

                    if (curdAttribute.ControllerType == null)
                    {
                        matched = curdAttribute;
                        break;
                    }

                    if (curdAttribute.ControllerType.IsInstanceOfType(this))
                    {
                        if (curdAttribute.Inherited)
                        {
                            matched = curdAttribute;
                            break;
                        }
                        else if (GetType() == curdAttribute.ControllerType)
                        {
                            matched = curdAttribute;
                            break;
                        }
                    }
                }
                if (matched == null)
                    return ErrorResult(MetaCodes.W2007);
                if ((matched.CURDFlag & ModelCURDFlag.Read) == 0)
                    return ErrorResult(MetaCodes.W2007);
            }

            ITableField tableField = type.GetTableField(name, page.ObfuscateType);
            if (tableField == null)
                return ErrorResult(MetaCodes.W3016, name);

            // A field marked with EncryptedFieldAttribute has its stored value decrypted on the
            // server before it is returned. The action itself carries ResponeEncrypt with
            // IResponeEncryptService for the response.
            EncryptedFieldAttribute ecAttr = tableField.GetOwnerCustomerAttribute<EncryptedFieldAttribute>();
            if (ecAttr != null)
            {
                // A null or empty stored value is returned as it is, without calling the service.
                string text = GetObjectFieldValue(type, key, tableField.ColumnName, suffix);
                if (string.IsNullOrEmpty(text))
                    return text;

                // The service is taken from ServicesContainer using the type named on the
                // attribute. If that service does not implement IFieldSecurityService, the stored
                // text is returned without decryption.
                IService service = ServicesContainer.GetService(ecAttr.EncryptService);
                if (service is IFieldSecurityService fcService)
                {
                    // Decryption receives DataOwner, the type's table, the field, the stored text
                    // and the attribute's Area, and its result replaces text.
                    text = await fcService.DecryptAsync(DataOwner, type.GetITable(), tableField, text, ecAttr.Area);
                }
                return text;
            }

            // A field without the encryption attribute returns the stored column value directly.
            return GetObjectFieldValue(type, key, tableField.ColumnName, suffix);
        }
        /// <summary>
        /// text类型字段通过下载文件的方式获取
        /// </summary>
        /// <param name="pageNO">类型代码</param>
        /// <param name="name">属性名</param>
        /// <param name="key">对象字符键值</param>
        /// <param name="accessToken">访问凭证</param>
        /// <param name="browserId">浏览器Id</param>
        /// <param name="suffix">分表后缀</param>
        [HttpGetService("{pageNO}/{name}/{key}", "text类型字段通过下载文件的方式获取", ApiLogStatus.Disable)]
        public virtual object Download(
          [FromRoute]
            string pageNO,
          [FromRoute]
            string name,
          [FromRoute]
            string key,
            [FromQuery]
            string accessToken,
            [FromQuery]
            string browserId,
            [FromQuery]
            params string[] suffix)
        {
            // Runs the same input, page, type and Read-permission checks as GetField, but
            // afterwards the field must carry FileFieldAttribute before its value is returned.
            if (string.IsNullOrEmpty(pageNO))
                return ErrorResult(MetaCodes.W3013, "pageNO");
            if (string.IsNullOrEmpty(key))
                return ErrorResult(MetaCodes.W3013, "key");

            IModelPage page = GetService<IModelPageCacheService>().GetPageFromCache(pageNO);
            if (page == null)
                return ErrorResult(MetaCodes.W3102, pageNO);

            IMyType type = MyType.GetType(page.ModelType);
            if (type == null)
                return ErrorResult(MetaCodes.W1002, page.ModelType);

            CURDAttribute[] attrs = type.GetOwnerCustomerAttributes<CURDAttribute>(p => p.ControllerType == null || p.ControllerType.IsInstanceOfType(this));
            if (attrs.Count() > 0)
            {
                CURDAttribute matched = null;
                foreach (CURDAttribute curdAttribute in attrs)
                {
                    if (curdAttribute.CURDFlag == ModelCURDFlag.None)
                        continue;

                    if (curdAttribute.ControllerType == null)
                    {
                        matched = curdAttribute;
                        break;
                    }

                    if (curdAttribute.ControllerType.IsInstanceOfType(this))
                    {
                        if (curdAttribute.Inherited)
                        {
                            matched = curdAttribute;
                            break;
                        }
                        else if (GetType() == curdAttribute.ControllerType)
                        {
                            matched = curdAttribute;
                            break;
                        }
                    }
                }
                if (matched == null)
                    return ErrorResult(MetaCodes.W2007);
                if ((matched.CURDFlag & ModelCURDFlag.Read) == 0)
                    return ErrorResult(MetaCodes.W2007);
            }

            ITableField tableField = type.GetTableField(name, page.ObfuscateType);
            if (tableField == null)
                return ErrorResult(MetaCodes.W3016, name);

            // A foreign-key field whose attribute has IsStructToken set holds a token that points
            // at a row of another model, so the download follows that token instead of returning
            // the field itself.
            ForeignerKeyAttribute kyAttr = tableField.GetOwnerCustomerAttribute<ForeignerKeyAttribute>();
            if (kyAttr != null && kyAttr.IsStructToken)
            {
                // Loads the object by key, reads the property called name, and parses its text as
                // a StructToken. key, type and name then switch to the token's key, the
                // attribute's ModelType and its TextColumnFormatString. For a field on model A
                // that points at model B, the file is read from B's column named by
                // TextColumnFormatString, for the row whose key the token holds.
                var token = StructToken.Parse(type.GetObject(DbSession, DataOwner, key, suffix).GetPropertyValue(name).ToString());
                key = token.Key;
                type = MyType.GetType(kyAttr.ModelType, false);
                name = kyAttr.TextColumnFormatString;
                tableField = type.GetTableField(name);
                if (tableField == null)
                    return ErrorResult(MetaCodes.W3016, name);
            }

            // Both a direct field and a followed field must carry FileFieldAttribute; otherwise
            // PropertyHasNoFileAttribute reports the field name and the page's model type.
            if (tableField.GetOwnerCustomerAttribute<FileFieldAttribute>() == null)
                return ErrorResult(MetaCodes.PropertyHasNoFileAttribute, name, page.ModelType);

            // The value is read from the type and key as they stand after any token switch, using
            // the original suffix.
            return GetObjectFieldValue(type, key, tableField.ColumnName, suffix);
        }
        /// <summary>
        /// text类型字段通过上传文件的方式修改
        /// </summary>
        /// <remarks>
        /// 发表的总结和体会：
        /// 1、通过HTML表单上传文件不支持PUT,只支持POST
        /// 2、通过HTML表单post上传文件不能使用http://localhost:8081/Api/product/1形式，
        /// 也就是参数要放在表单的action里，只能用http://localhost:8081/Api/product?id=1,不知道这是否是个性能问题？在Constroller里用[FromQuery]接收，然后在用[FromRoute]会带来冲突
        /// 3、通过HTML表单上传文件小例子
        /// 4、服务端webapi获取后调用默认的格式化，可以自动转换成所需的类型
        /// </remarks>
        /// <param name="pageNO">类型代码</param>
        /// <param name="name">属性名</param>
        /// <param name="key">对象字符键值</param>
        /// <param name="file">文件流</param>
        /// <param name="accessToken">访问凭证</param>
        /// <param name="browserId">浏览器Id</param>
        /// <param name="suffix">分表后缀</param>
        [HttpPostService("{pageNO}/{name}/{key}", "text类型字段通过上传文件的方式修改", ApiLogStatus.Disable)]
        public virtual object Upload(
          [FromRoute]
            string pageNO,
          [FromRoute]
            string name,
          [FromRoute]
            string key,
            IFormFile file,
            [FromQuery]
            string accessToken,
            [FromQuery]
            string browserId,
            [FromQuery]
            params string[] suffix)
        {
            // file is bound from the form, and a missing file fails with W3015 (naming the field)
            // before the page is looked up.
            if (string.IsNullOrEmpty(pageNO))
                return ErrorResult(MetaCodes.W3013, "pageNO");
            if (string.IsNullOrEmpty(key))
                return ErrorResult(MetaCodes.W3013, "key");
            if (file == null)
                return ErrorResult(MetaCodes.W3015, name);

            IModelPage page = GetService<IModelPageCacheService>().GetPageFromCache(pageNO);
            if (page == null)
                return ErrorResult(MetaCodes.W3102, pageNO);

            IMyType type = MyType.GetType(page.ModelType);
            if (type == null)
                return ErrorResult(MetaCodes.W1002, page.ModelType);

            // Unlike the read actions, the field is looked up before the permission check, so an
            // unknown field reports W3016 even for a controller that would be refused.
            ITableField tableField = type.GetTableField(name, page.ObfuscateType);
            if (tableField == null)
                return ErrorResult(MetaCodes.W3016, name);

            CURDAttribute[] attrs = type.GetOwnerCustomerAttributes<CURDAttribute>(p => p.ControllerType == null || p.ControllerType.IsInstanceOfType(this));
            if (attrs.Count() > 0)
            {
                CURDAttribute matched = null;
                foreach (CURDAttribute curdAttribute in attrs)
                {
                    if (curdAttribute.CURDFlag == ModelCURDFlag.None)
                        continue;

                    if (curdAttribute.ControllerType == null)
                    {
                        matched = curdAttribute;
                        break;
                    }

                    if (curdAttribute.ControllerType.IsInstanceOfType(this))
                    {
                        if (curdAttribute.Inherited)
                        {
                            matched = curdAttribute;
                            break;
                        }
                        else if (GetType() == curdAttribute.ControllerType)
                        {
                            matched = curdAttribute;
                            break;
                        }
                    }
                }
                if (matched == null)
                    return ErrorResult(MetaCodes.W2007);
                // Writing a file field requires the Update flag.
                if ((matched.CURDFlag & ModelCURDFlag.Update) == 0)
                    return ErrorResult(MetaCodes.W2007);
            }

            if (new System.IO.StreamReader(file.OpenReadStream()).ReadToEnd() == null)
                return NoUploadFile();

            // The column is updated from the uploaded file for this key and suffix. Unlike in
            // Save, this call is not wrapped in a try block, so its exceptions propagate out of
            // the action.
            return UpdateObjectFieldFile(type, key, tableField.ColumnName, file, suffix);
        }


        #endregion
    }

}
