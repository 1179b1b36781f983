/*
 * Supplies the abstract base for web controllers. Its helpers resolve an entity's IMyType
 * descriptor through MyType and then save, delete, list, page and read objects, using the
 * request's DbSession or a session passed in. List and paging helpers first drop where and sort
 * conditions whose field the type's table lacks, then build a query through GetDBOperator and turn
 * the resulting DataTable into JsonObject rows with ToJsonList. Several helpers catch exceptions
 * and pass the exception text to an ErrorCodes entry's SubmitError instead of rethrowing. Sign-in
 * and sign-out add and remove entries in SessionContainer, keyed by access token.
 */
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using Torlador.Melbetro.Web.Service;
using System.Reflection;
using System.Web;
using Torlador.Melbetro.Core;
using System.Reflection.Emit;
using Torlador.Melbetro.Web.Core;

namespace Torlador.Melbetro.Web.Controllers
{
    /// <summary>
    /// 控制器基类。
    /// </summary>
    public abstract class BaseController : BaseHttpHandler
    {
        /// <summary>
        /// Default "index" service: reports the concrete controller's full type name plus the
        /// description, path and name from its ControllerAttribute.
        /// </summary>
        [ApiService("index", false, ServiceAccessLevel.Public, true, false)]
        public virtual object Index()
        {
            var ctxType = this.GetType();
            // Passing true also finds a ControllerAttribute declared on a base class of the
            // concrete controller.
            var objs = ctxType.GetCustomAttributes<ControllerAttribute>(true);
            // A controller with no ControllerAttribute still answers, using an attribute built
            // from three empty strings, so desc is never null below.
            var desc = objs.Length == 0 ? new ControllerAttribute("", "", "") : objs[0];

            return new
            {
                tname = ctxType.FullName,
                desc = desc.Description,
                path = desc.Path,
                name = desc.Name
            };
        }

        #region 抛出页面错误

        /// <summary>
        /// 错误请求。
        /// </summary>
        /// <param name="msg">消息。</param>
        public DataResult BadRequest(string msg)
        {
            // Wraps the message in a W2000 error result that also records the caller's IP from
            // GetClientIp.
            return new ErrorResult<ErrorCodes>(ErrorCodes.W2000, msg, GetClientIp());
        }

        /// <summary>
        /// 没有请求对应的Session。登录状态丢失，需要重新登录。
        /// </summary>
        public DataResult NoSessionRequest()
        {
            // Uses code W2001 so the client can tell a lost login state apart from an ordinary bad
            // request (W2000).
            return new ErrorResult<ErrorCodes>(ErrorCodes.W2001, "Session信息不存在", GetClientIp());
        }

        #endregion

        #region 保存对象

        /// <summary>
        /// Runtime-type overload: it only checks the requested state, then delegates to the IMyType
        /// overload.
        /// </summary>
        protected object SaveObject(Type type, JsonObject json, ObjectStateType objectState)
        {
            switch (objectState)
            {
                // New and Update fall through to the same branch; any other state, including None
                // and Normal, throws.
                case ObjectStateType.New:
                case ObjectStateType.Update:
                    // MyType.GetType turns the CLR type into the IMyType descriptor, which chooses
                    // the IMyType overload on the next line.
                    var myType = MyType.GetType(type);
                    return SaveObject(myType, json, objectState);
                default:
                    throw new System.Exception("参数objectState必须为:New,Update");
            }
        }

        /// <summary>
        /// 保存对象。
        /// </summary>
        /// <param name="myType">实体类型</param>
        /// <param name="json">json实体数据。</param>
        /// <param name="objectState">对象构造方式。</param>
        protected object SaveObject(IMyType myType, JsonObject json, ObjectStateType objectState)
        {
            // A null descriptor is a caller error and throws, unlike a null json, which just
            // yields null.
            if (myType == null)
                throw new ArgumentNullException("myType");

            object result = null;
            // A null json means nothing was sent, so the method returns null without touching the
            // database.
            if (json == null)
                return result;

            // An object with no keys is rejected outright, because there would be no fields to
            // write.
            if (json.Count == 0)
                throw new System.Exception("Json对象为空，没有可保存的数据。 ");

            try
            {
                var session = DbSession;
                // The descriptor's SaveObject does the actual insert or update using the state
                // passed in.
                result = myType.SaveObject(session, json, objectState);
            }
            catch (System.Exception ex)
            {
                // A save failure goes to SubmitError under W2003 with the full exception text; if
                // that call returns, result stays null.
                ErrorCodes.W2003.SubmitError(ex.ToString());
            }

            return result;
        }

        /// <summary>
        /// 保存对象。
        /// </summary>
        /// <typeparam name="T">实体类类型。</typeparam>
        /// <param name="objs">对象列表。</param>
        protected T[] SaveObjects<T>(params T[] objs) where T : IOperation, new()
        {
            try
            {
                var myType = MyType.GetType<T>();
                myType.SaveObjects(DbSession, objs);
            }
            catch (System.Exception ex)
            {
                // If saving throws, the error is submitted under W2003 and the original array is
                // still returned.
                ErrorCodes.W2003.SubmitError(ex.ToString());
            }

            return objs;
        }


        /// <summary>
        /// 保存对象。
        /// </summary>
        /// <typeparam name="T">实体类类型。</typeparam>
        /// <param name="obj">对象。</param>
        protected T SaveObject<T>(T obj) where T : IOperation, new()
        {
            if (obj == null)
                return obj;

            try
            {
                // An object marked neither Update nor New is set to Normal before saving, so its
                // state is explicit when it reaches the descriptor.
                if (!obj.HasState(ObjectStateType.Update) && !obj.HasState(ObjectStateType.New))
                {
                    obj.SetState(ObjectStateType.Normal);
                }

                var myType = MyType.GetType<T>();
                // The descriptor's result replaces obj, so the caller gets the instance as the
                // save layer returned it.
                obj = myType.SaveObject(DbSession, obj, null);
            }
            catch (System.Exception ex)
            {
                ErrorCodes.W2003.SubmitError(ex.ToString());
            }

            return obj;
        }

        /// <summary>
        /// Builds and saves a T from json. With the default state None, the descriptor's SaveObject
        /// decides how to treat the data.
        /// </summary>
        protected T SaveObject<T>(JsonObject json, ObjectStateType objectState = ObjectStateType.None) where T : IOperation, new()
        {
            // Stays default(T), null for reference types, when json is null or the save throws.
            T result = default(T);
            if (json == null)
                return result;
            try
            {
                var myType = MyType.GetType<T>();
                result = myType.SaveObject(DbSession, json, objectState);
            }
            catch (System.Exception ex)
            {
                ErrorCodes.W2003.SubmitError(ex.ToString());
            }

            return result;
        }
        #endregion

        #region 删除对象

        /// <summary>
        /// Deletes by key for a runtime type; delType defaults to Logic, so a physical delete must
        /// be asked for explicitly.
        /// </summary>
        protected void DeleteObject(Type type, string key, DeleteType delType = DeleteType.Logic)
        {
            var myType = MyType.GetType(type);
            myType.DeleteObject(key, delType);
        }

        /// <summary>
        /// 物理删除绑定到指定类型的记录。
        /// </summary>
        /// <param name="key">键值。</param>
        /// <param name="type">删除类型：逻辑:1;物理:2</param>
        protected void DeleteObject<T>(string key, DeleteType delType = DeleteType.Logic) where T : IOperation, new()
        {
            var myType = MyType.GetType<T>();
            myType.DeleteObject(key, delType);
        }

        /// <summary>
        /// 物理删除一个对象。
        /// </summary>
        /// <typeparam name="T">类型：继承于OperationBase</typeparam>
        /// <param name="obj">对象。</param>
        /// <param name="type">删除类型：逻辑:1;物理:2</param>
        protected void DeleteObject<T>(T obj, DeleteType type = DeleteType.Logic) where T : IOperation, new()
        {
            // Goes straight to the static MyType.DeleteObject with the instance; no descriptor
            // lookup is done here.
            MyType.DeleteObject(obj, type);
        }

        /// <summary>
        /// Deletes every row matching the expression through the type's descriptor, with no
        /// explicit session argument.
        /// </summary>
        protected void DeleteObjects<T>(Expression<Func<T, bool>> where) where T : IOperation, new()
        {
            var myType = MyType.GetType<T>();
            myType.DeleteObjects(where);
        }

        /// <summary>
        ///删除指定的对象列表。
        /// </summary>
        /// <typeparam name="T">类型：继承于OperationBase.</typeparam>
        /// <param name="objs">对象列表。</param>
        public void DeleteObjects<T>(params T[] objs) where T : IOperation, new()
        {
            // Deletes the given instances through the static MyType helper; the call is public,
            // unlike the other delete helpers.
            MyType.DeleteObjects(objs);
        }
        #endregion

        #region 获取列表以及字段

        /// <summary>
        /// Lambda-based list query on the request session: select all columns, filter, order by one
        /// key, then convert rows using T's metadata.
        /// </summary>
        protected List<JsonObject> GetListJson<T, T1>(Expression<Func<T, bool>> expression, Expression<Func<T, T1>> orderBy, SortType type = SortType.ASC, string tableNameSuffix = "") where T : IOperation, new()
        {
            var myType = MyType.GetType<T>();

            // tableNameSuffix picks a split table, for example suffix "2024" with a base table
            // name; an empty string means the base table.
            var table = myType.GetDBOperator<T>(DbSession, tableNameSuffix).Select().Where(expression).OrderBy<T1>(orderBy, type).Execute<DataTable>();
            return table.ToJsonList(typeof(T));
        }

        /// <summary>
        /// Same as the previous overload, except that the query runs on the session passed in
        /// rather than the request's DbSession.
        /// </summary>
        protected List<JsonObject> GetListJson<T, T1>(IDBSession dbSession, Expression<Func<T, bool>> expression, Expression<Func<T, T1>> orderBy, SortType type = SortType.ASC, string tableNameSuffix = "") where T : IOperation, new()
        {
            var myType = MyType.GetType<T>();

            var table = myType.GetDBOperator<T>(dbSession, tableNameSuffix).Select().Where(expression).OrderBy<T1>(orderBy, type).Execute<DataTable>();
            return table.ToJsonList(typeof(T));
        }

        /// <summary>
        /// 获取记录列表。
        /// </summary>
        protected List<JsonObject> GetListJson<T>(WhereCondition[] where = null, SortCondition[] sort = null, string tableNameSuffix = "", bool bizFormat = false, params string[] fields) where T : IOperation, new()
        {
            // Resolves T's descriptor and delegates to the IMyType overload, which uses the
            // request session.
            var myType = MyType.GetType(typeof(T));
            return GetListJson(myType, where, sort, tableNameSuffix,bizFormat, fields);
        }

        /// <summary>
        /// 获取记录列表。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dbSession"></param>
        /// <param name="where"></param>
        /// <param name="sort"></param>
        /// <param name="tableNameSuffix"></param>
        /// <param name="bizFormat"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        protected List<JsonObject> GetListJson<T>(IDBSession dbSession, WhereCondition[] where = null, SortCondition[] sort = null, string tableNameSuffix = "", bool bizFormat = false, params string[] fields) where T : IOperation, new()
        {
            // Same as the previous overload, but routes through the overload that takes an
            // explicit session.
            var myType = MyType.GetType(typeof(T));
            return GetListJson(dbSession, myType, where, sort, tableNameSuffix, bizFormat, fields);
        }

        /// <summary>
        /// Uses the request's DbSession and forwards everything else unchanged.
        /// </summary>
        protected List<JsonObject> GetListJson(IMyType myType, WhereCondition[] where = null, SortCondition[] sort = null, string tableNameSuffix = "", bool bizFormat = false, params string[] fields)
        {
            return GetListJson(DbSession, myType, where, sort, tableNameSuffix, bizFormat, fields);
        }

        /// <summary>
        /// 获取记录列表。
        /// </summary>
        /// <param name="dbSession"></param>
        /// <param name="myType"></param>
        /// <param name="where"></param>
        /// <param name="sort"></param>
        /// <param name="tableNameSuffix"></param>
        /// <param name="bizFormat"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        protected List<JsonObject> GetListJson(IDBSession dbSession, IMyType myType, WhereCondition[] where = null, SortCondition[] sort = null, string tableNameSuffix = "", bool bizFormat = false, params string[] fields)
        {
            // Core list query. A null descriptor throws, while a failed query returns null rows.
            if (myType == null)
                throw new ArgumentNullException("myType");
            List<JsonObject> rows = null;

            JsonObject json = new JsonObject();

            var myWhere = new List<WhereCondition>();
            // Keeps only where conditions whose field maps to a table column that is not marked
            // NotExists. Unknown fields are silently dropped, so a filter on "foo" that is not a
            // column just widens the result instead of failing the query.
            if (where != null)
            {
                foreach (var c in where)
                {
                    var field = myType.GetTableField(c.Field);
                    if (field != null && field.ColumnExist != ColumnExistState.NotExists)
                        myWhere.Add(c);
                }
            }

            var mySort = new List<SortCondition>();
            // Sort conditions are screened the same way, so ordering by a missing column is
            // ignored rather than sent to the database.
            if (sort != null)
            {
                foreach (var s in sort)
                {
                    var field = myType.GetTableField(s.Field);
                    if (field != null && field.ColumnExist != ColumnExistState.NotExists)
                        mySort.Add(s);
                }
            }

            //执行数据库操作。
            try
            {
                // An empty fields array selects the default column set; the filtered where and
                // sort arrays may be empty, which means no filter or ordering.
                var table = myType.GetDBOperator(dbSession, tableNameSuffix: tableNameSuffix).Select(fields).Where(myWhere.ToArray()).OrderBy(mySort.ToArray()).Execute<DataTable>();
                if (table != null)
                {
                    // bizFormat is passed through to ToJsonList along with the entity type, which
                    // shapes how column values become JSON.
                    rows = table.ToJsonList(myType.Owner, bizFormat);
                }

            }
            catch (System.Exception ex)
            {
                // Query failures are reported under W2002 with the entity's full type name, and
                // rows stays null.
                ErrorCodes.W2002.SubmitError(myType.Owner.FullName, ex.ToString());
            }


            return rows;
        }

        #endregion

        #region 分页

        /// <summary>
        /// Paged query on the request session. It returns an envelope with total, pagecount,
        /// pageindex, pagesize, modeltype and rows.
        /// </summary>
        protected JsonObject GetPaggingJson(IMyType myType, int pageIndex, int pageSize, WhereCondition[] where = null, SortCondition[] sort = null, string tableNameSuffix = "", bool bizFormat = false, params string[] fields)
        {
            if (myType == null)
                throw new ArgumentNullException("myType");
            int total = 0;
            List<JsonObject> rows = null;

            JsonObject json = new JsonObject();
            var dbSession = DbSession;

            // Same column screening as GetListJson: where conditions naming no existing column are
            // discarded before paging.
            var myWhere = new List<WhereCondition>();
            if (where != null)
            {
                foreach (var c in where)
                {
                    var field = myType.GetTableField(c.Field);
                    if (field != null && field.ColumnExist != ColumnExistState.NotExists)
                        myWhere.Add(c);
                }
            }

            var mySort = new List<SortCondition>();
            if (sort != null)
            {
                foreach (var s in sort)
                {
                    var field = myType.GetTableField(s.Field);
                    if (field != null && field.ColumnExist != ColumnExistState.NotExists)
                        mySort.Add(s);
                }
            }

            //执行数据库操作。
            try
            {
                // Paging is set before the where and order clauses are added; the builder combines
                // them into one query.
                var table = myType.GetDBOperator(dbSession, tableNameSuffix: tableNameSuffix).Select(fields).Pagging(pageIndex, pageSize).Where(myWhere.ToArray()).OrderBy(mySort.ToArray()).Execute<DataTable>();
                if (table != null)
                {
                    rows = table.ToJsonList(myType.Owner, bizFormat);
                }

            }
            catch (System.Exception ex)
            {
                ErrorCodes.W2002.SubmitError(myType.Owner.FullName, ex.ToString());
            }

            // The total count reuses the screened where conditions but no paging. It runs outside
            // the try, so a failure here propagates to the caller.
            total = myType.GetDBOperator(dbSession, tableNameSuffix: tableNameSuffix).Count().Where(myWhere.ToArray()).Execute<int>();

            json.Set("total", total);
            // Page count is the rounded-up quotient, for example total 23 with pageSize 10 gives
            // 2.3 and then 3; pageSize 0 or less gives 0 instead of dividing by zero.
            json.Set("pagecount", pageSize > 0 ? Math.Ceiling(total * 1.0 / (pageSize * 1.0)) : 0);
            json.Set("pageindex", pageIndex);
            json.Set("pagesize", pageSize);
            json.Set("modeltype", myType.Owner.FullName);
            // rows may be null here if the select failed or returned no table.
            json.Set("rows", rows);

            return json;
        }

        /// <summary>
        /// Variant with an explicit session. A null session skips every query and returns an
        /// envelope with total 0 and null rows.
        /// </summary>
        protected JsonObject GetPaggingJson(IDBSession dbSession, IMyType myType, int pageIndex, int pageSize, WhereCondition[] where = null, SortCondition[] sort = null, string tableNameSuffix = "", bool bizFormat = false, params string[] fields)
        {
            if (myType == null)
                throw new ArgumentNullException("myType");
            var session = dbSession;

            int total = 0;
            List<JsonObject> rows = null;

            JsonObject json = new JsonObject();
            if (session != null)
            {
                var myWhere = new List<WhereCondition>();
                if (where != null)
                {
                    foreach (var c in where)
                    {
                        var field = myType.GetTableField(c.Field);
                        if (field != null && field.ColumnExist != ColumnExistState.NotExists)
                            myWhere.Add(c);
                    }
                }

                var mySort = new List<SortCondition>();
                if (sort != null)
                {
                    foreach (var s in sort)
                    {
                        var field = myType.GetTableField(s.Field);
                        if (field != null && field.ColumnExist != ColumnExistState.NotExists)
                            mySort.Add(s);
                    }
                }

                //执行数据库操作。
                try
                {
                    var table = myType.GetDBOperator(session, tableNameSuffix: tableNameSuffix).Select(fields).Pagging(pageIndex, pageSize).Where(myWhere.ToArray()).OrderBy(mySort.ToArray()).Execute<DataTable>();
                    if (table != null)
                    {
                        rows = table.ToJsonList(myType.Owner, bizFormat);
                    }

                    // Here the count sits inside the same try as the select, so a failure in
                    // either reports W2002 and leaves total at 0.
                    total = myType.GetDBOperator(session, tableNameSuffix: tableNameSuffix).Count().Where(myWhere.ToArray()).Execute<int>();
                }
                catch (System.Exception ex)
                {
                    ErrorCodes.W2002.SubmitError(myType.Owner.FullName, ex.ToString());
                }


            }
            json.Set("total", total);
            json.Set("pagecount", pageSize > 0 ? Math.Ceiling(total * 1.0 / (pageSize * 1.0)) : 0);
            json.Set("pageindex", pageIndex);
            json.Set("pagesize", pageSize);
            json.Set("modeltype", myType.Owner.FullName);
            json.Set("rows", rows);

            return json;
        }


        protected JsonObject GetPaggingJson<T>(IDBSession dbSession, int pageIndex, int pageSize, WhereCondition[] where = null, SortCondition[] sort = null, string tableNameSuffix = "", bool bizFormat = false, params string[] fields) where T : IOperation, new()
        {
            // Resolves T's descriptor and delegates to the explicit-session IMyType overload.
            var myType = MyType.GetType(typeof(T)) as IMyType;
            return GetPaggingJson(dbSession, myType, pageIndex, pageSize, where, sort, tableNameSuffix, bizFormat, fields);
        }

        /// <summary>
        ///获取分页列表。
        /// </summary>
        /// <typeparam name="T">类型：继承于OperationBase</typeparam>
        /// <param name="where">where列表。</param>
        /// <param name="sort">排序字段。</param>
        /// <param name="pageIndex">当前页号。</param>
        /// <param name="pageSize">页大小。</param>
        protected JsonObject GetPaggingJson<T>(int pageIndex, int pageSize, WhereCondition[] where = null, SortCondition[] sort = null, string tableNameSuffix = "", bool bizFormat = false, params string[] fields) where T : IOperation
        {
            // Unlike the other generic overloads, this one needs only IOperation, not new(),
            // because it uses the runtime descriptor.
            var myType = MyType.GetType(typeof(T)) as IMyType;
            return GetPaggingJson(myType, pageIndex, pageSize, where, sort, tableNameSuffix, bizFormat, fields);
        }


        /// <summary>
        /// Lambda-based paging on a given session: counts matching rows first, then selects the
        /// page and hands both to the DataTable overload to build the envelope.
        /// </summary>
        protected JsonObject GetPaggingJson<T, T1>(IDBSession dbSession, Expression<Func<T, bool>> expression, Expression<Func<T, T1>> orderBy, int pageIndex, int pageSize, SortType type = SortType.ASC, string tableNameSuffix = "") where T : IOperation, new()
        {
            // The count uses the same expression but no ordering or paging, so total covers every
            // matching row.
            int total = MyType.GetDBOperator<T>(dbSession, tableNameSuffix).Count().Where(expression).Execute<int>();
            var table = MyType.GetDBOperator<T>(dbSession, tableNameSuffix).Select().Where(expression).OrderBy<T1>(orderBy, type).Pagging(pageIndex, pageSize).Execute<DataTable>();
            return GetPaggingJson<T>(pageIndex, pageSize, table, total);
        }

        protected JsonObject GetPaggingJson<T, T1>(Expression<Func<T, bool>> expression, Expression<Func<T, T1>> orderBy, int pageIndex, int pageSize, SortType type = SortType.ASC, string tableNameSuffix = "") where T : IOperation, new()
        {
            // Reads the request session once so the count and the page query use the same session
            // object.
            var session = DbSession;
            int total = MyType.GetDBOperator<T>(session, tableNameSuffix).Count().Where(expression).Execute<int>();
            var table = MyType.GetDBOperator<T>(session, tableNameSuffix).Select().Where(expression).OrderBy<T1>(orderBy, type).Pagging(pageIndex, pageSize).Execute<DataTable>();
            return GetPaggingJson<T>(pageIndex, pageSize, table, total);
        }

        /// <summary>
        /// 获取分页列表。
        /// </summary>
        /// <param name="pageIndex">当前页码。</param>
        /// <param name="pageSize">页大小。</param>
        /// <param name="table">数据表。</param>
        /// <param name="total">总数据量。</param>
        protected JsonObject GetPaggingJson<T>(int pageIndex, int pageSize, DataTable table, int total, bool bizFormat = false) where T : IOperation, new()
        {
            List<JsonObject> rows = new List<JsonObject>();

            JsonObject json = new JsonObject();
            var type = typeof(T);
            try
            {
                if (table != null)
                {
                    rows = table.ToJsonList(type, bizFormat);
                }

            }
            catch (System.Exception ex)
            {
                // Conversion errors are reported under W2010 with the entity type name; total and
                // paging fields are still filled.
                ErrorCodes.W2010.SubmitError(type.FullName, ex.ToString());
            }

            json.Set("total", total);
            json.Set("pagecount", pageSize > 0 ? Math.Ceiling(total * 1.0 / (pageSize * 1.0)) : 0);
            json.Set("pageindex", pageIndex);
            json.Set("pagesize", pageSize);
            json.Set("modeltype", type.FullName);
            // Unlike the IMyType overloads, rows is stored as an array, never as null.
            json.Set("rows", rows.ToArray());

            return json;
        }
        #endregion

        #region  获取对象

        /// <summary>
        /// Reads by key for a runtime type; the false argument is passed through to the
        /// descriptor's GetObject unchanged.
        /// </summary>
        protected object GetObject(Type type, string key, params string[] tableNameSuffixList)
        {
            var myType = MyType.GetType(type);
            return myType.GetObject(DbSession, key, false, tableNameSuffixList);
        }
        /// <summary>
        /// 读取指定类型的业务对象。
        /// </summary>
        /// <typeparam name="T">类型：继承于OperationBase。</typeparam>
        /// <param name="key">编号。</param>
        /// <param name="tableNameSuffixList">分表后缀。</param>
        /// <returns>存储于数据库的业务对象。</returns>
        protected T GetObject<T>(string key, params string[] tableNameSuffixList) where T : IOperation, new()
        {
            var myType = MyType.GetType<T>();
            // Passes the suffix list through, so a key can be looked up in split tables.
            return myType.GetObject(DbSession, key, false, tableNameSuffixList);
        }
        /// <summary>
        /// Numeric-id lookup; it goes to a descriptor overload that takes a long id instead of a
        /// string key.
        /// </summary>
        protected T GetObject<T>(long id, params string[] tableNameSuffixList) where T : IOperation, new()
        {
            var myType = MyType.GetType<T>();
            return myType.GetObject(DbSession, id, tableNameSuffixList);
        }
        /// <summary>
        /// 读取指定类型的业务对象。
        /// </summary>
        /// <typeparam name="T">类型：继承于IOperationBase。</typeparam>
        /// <param name="expression">查询条件。</param> 
        /// <returns>存储于数据库的业务对象。</returns>
        protected T GetObject<T>(Expression<Func<T, bool>> expression, params string[] tableNameSuffixList) where T : IOperation, new()
        {
            var myType = MyType.GetType<T>();
            // Loads every match and keeps the first, so with several matches the result depends on
            // the order the descriptor returns them in.
            var objs = myType.GetObjects(DbSession, expression, tableNameSuffixList);
            // No match yields default(T), null for reference types, rather than an exception.
            if (objs.Length == 0)
                return default(T);
            return objs[0];
        }

        /// <summary>
        /// 读取指定类型的业务对象。
        /// </summary>
        /// <typeparam name="T">类型：继承于OperationBase。</typeparam>
        /// <param name="expression">查询条件。</param> 
        /// <returns>存储于数据库的业务对象。</returns>
        protected T[] GetObjects<T>(Expression<Func<T, bool>> expression, params string[] tableNameSuffixList) where T : IOperation, new()
        {
            var myType = MyType.GetType<T>();
            return myType.GetObjects(DbSession, expression, tableNameSuffixList);
        }

        /// <summary>
        /// 读取指定类型的业务对象。
        /// </summary>
        /// <typeparam name="T">类型：继承于OperationBase。</typeparam>
        /// <param name="expression">查询条件。</param> 
        /// <param name="orderBy">排序条件。</param>
        /// <param name="type">升序排序或者是降序排序。
        /// <returns>存储于数据库的业务对象。</returns>
        protected T[] GetObjects<T, T1>(Expression<Func<T, bool>> expression, Expression<Func<T, T1>> orderBy, SortType type = SortType.ASC, params string[] tableNameSuffixList) where T : IOperation, new()
        {
            var myType = MyType.GetType<T>();
            return myType.GetObjects(DbSession, expression, orderBy, type, tableNameSuffixList);
        }

        /// <summary>
        /// 读取指定类型的业务对象。
        /// </summary>
        /// <typeparam name="T">类型：继承于OperationBase。</typeparam>
        /// <param name="expression">查询条件。</param> 
        /// <param name="pageIndex">当前页码。</param>
        /// <param name="pageSize">页大小。</param>
        /// <param name="type">排序方式：Asc正序，Desc倒序。</param>
        /// <returns>存储于数据库的业务对象。</returns>
        protected T[] GetObjects<T, T1>(Expression<Func<T, bool>> expression, int pageIndex, int pageSize, Expression<Func<T, T1>> orderBy, SortType type = SortType.ASC, params string[] tableNameSuffixList) where T : IOperation, new()
        {
            if (pageIndex < 1 || pageSize < 1)
            {
                var objs1 = MyType.GetType<T>().GetObjects(DbSession, expression, orderBy, type);
            }

            var myType = MyType.GetType<T>();
            return myType.GetObjects(DbSession, expression, orderBy, type, pageSize, pageSize * pageIndex, tableNameSuffixList);
        }

        #endregion

        /// <summary>
        /// 注册登录信息。
        /// </summary>
        /// <param name="userName">用户名。</param>
        /// <param name="clientIp">客户端的IP地址。</param>
        /// <param name="host">域名信息。</param>
        /// <param name="referer">跳转源路径。</param>
        /// <param name="userAgent">浏览器代理信息标记。</param>
        /// <param name="minutes">有效时间。</param>
        /// <returns>返回AccessToken号。</returns>
        protected string SignIn(string userName, object data, string clientIp, string host, string referer, string userAgent, int minutes = 30)
        {
            // data must not be null, since GetType is called on it; its type must implement
            // ISerializable, looked up by interface full name with case ignored.
            if (data.GetType().GetInterface(typeof(System.Runtime.Serialization.ISerializable).FullName,true) == null)
            {
                throw new System.Exception("参数data必须是实现ISerializable的接口。");
            }
            return SessionContainer.AddSession(userName,data, clientIp, host, referer, userAgent, minutes);
        }

        /// <summary>
        /// 退出登录。
        /// </summary>
        protected void SignOut()
        {
            // The current request's access token must validate before anything is removed.
            if (!Context.ValidateAccessToken(GetAccessToken()))
            {
                // Marks the request as answered so the normal result is not written after this
                // hand-built JSON error.
                HasResponsed = true;
                // The referrer is encoded with JavaScriptStringEncode before being placed inside
                // the single-quoted returnUrl; a missing referrer becomes an empty value through
                // the null-conditional.
                Context.Response.Write("{success:false,msg:'非法请求，Token信息丢失。',data:{returnUrl:'" + HttpUtility.JavaScriptStringEncode(Context.Request.UrlReferrer?.ToString()) + "',errorCode:'0000'}}");
                return;
            }

            // On a valid token, the session stored under that token is dropped from
            // SessionContainer.
            SessionContainer.RemoveSession(GetAccessToken());

        }


        #region 读取参数
        protected string GetAppSetting(string key)
        {
            // Reads appSettings from the application configuration; a missing key yields null.
            return System.Configuration.ConfigurationManager.AppSettings[key];
        }

        #endregion
    }
}
