/*
 * Gives services derived from BaseWebServiceV2 a web method entry point, Cgi_Bin, plus protected
 * helpers that save, delete and read business objects through the IDBSession from GetService.
 * Cgi_Bin runs Initial and then routes on the request's api value; the helpers resolve a MyType
 * for the business type and let it, or the operator from MyType.GetDBOperator, do the database
 * work. The list and paging helpers keep only where and sort conditions whose field maps to an
 * existing table column, query, and convert the DataTable into JsonObject rows. Save and row-query
 * failures are caught and passed to ExtendMethods.SubmitError; deletes, single-object reads and
 * counts let exceptions pass.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using System.Web.Script.Serialization;
using System.Web.Services;
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.Web.Service;

namespace Torlador.Melbetro.Web
{
    /// <summary>
    /// Service数据访问类
    /// </summary>
    public class BizWebServiceV2 : BaseWebServiceV2
    {
        #region Api
        /// <summary>
        /// The rules declare token and api as expected request parameters with descriptions and two
        /// numeric limits each; WebMethod exposes the method without session state.
        /// </summary>
        [ApiService("程序入口")]
        [PramaRule("token", "会话标识", 3, 50)]
        [PramaRule("api", "api", 3, 50)]
        [WebMethod(EnableSession = false)]
        public void Cgi_Bin()
        {
            // Initial is called first, and only then is the api value read through the indexer and
            // handed to Route.
            this.Initial();
            // Each call passes a freshly generated Guid string as Route's second argument, so two
            // requests never share that value.
            this.Route(this["api"].ToString(), Guid.NewGuid().ToString());
        }
        #endregion
        #region 保存
        /// <summary>
        /// 保存业务对像
        /// </summary>
        /// <param name="json">要保存的业务对像的JSON对像。</param>
        /// <param name="type">要保存的业务对像的类型。</param>
        protected object SaveObject(Type type, JsonObject json)
        {
            // Stays null on null json or a caught failure, unless the save itself returns null.
            object rv = null;
            if(json == null) return rv;
            try
            {
                // The MyType comes from the runtime Type, so the result is an untyped object that
                // callers must cast.
                rv = MyType.GetType(type)
                    .SaveObject(this.GetService<IDBSession>(), json);
            }
            catch (System.Exception ex)
            {
                // The full exception text goes to SubmitError under W2003; if that returns, rv is
                // still null.
                ExtendMethods.SubmitError(ErrorCodes.W2003, ex.ToString());
            }
            return rv;
        }

        /// <summary>
        /// 保存业务对像
        /// </summary>
        /// <typeparam name="T">要保存的数据对像的类型</typeparam>
        /// <param name="obj">要保存的数据对像。</param>
        protected T SaveObject<T>(T obj) where T : IOperation, new()
        {
            // A null object comes straight back without a session lookup or any database call.
            if(obj == null) return obj;
            try
            {
                // Objects marked neither Added nor Delete are switched to Update first, so a plain
                // object is saved as an update; Added and Delete states are left alone.
                if(!obj.HasState(ObjectStateType.Added) && !obj.HasState(ObjectStateType.Delete))
                    obj.SetState(ObjectStateType.Update);
                // obj takes the value SaveObject returns; on an exception the original instance,
                // possibly already set to Update, is returned.
                obj = MyType.GetType<T>().SaveObject(this.GetService<IDBSession>(),obj);
            }
            catch (System.Exception ex)
            {
                ExtendMethods.SubmitError(ErrorCodes.W2003, ex.ToString());
            }
            return obj;
        }

        /// <summary>
        /// 保存业务对像
        /// </summary>
        /// <typeparam name="T">要保存的数据对像的类型</typeparam>
        /// <param name="json">要保存的数据对像的JSON对像。</param>
        protected T SaveObject<T>(JsonObject json) where T : IOperation, new()
        {
            // default(T) is what callers get on null json or a caught failure; for reference types
            // that is null.
            T rv = default(T);
            if(json == null) return rv;
            try
            {
                // The JSON SaveObject returns an untyped result, hence the cast to T, which is
                // inside the try so a bad cast is reported too.
                rv =(T) MyType.GetType<T>()
                    .SaveObject(this.GetService<IDBSession>(),json);
            }
            catch (System.Exception ex)
            {
                ExtendMethods.SubmitError(ErrorCodes.W2003, ex.ToString());
            }
            return rv;
        }
        #endregion
        #region 删除
        /// <summary>
        /// 删除指定对像编号的业务对像
        /// </summary>
        /// <param name="type">业务对像的类型。</param>
        /// <param name="key">业务对像的对像编号</param>
        /// <param name="delType">删除类型</param>
        protected void DeleteObject(Type type, string key, DeleteType delType = DeleteType.Shift)
        {
            // Deletes by key with Shift as the default type; errors from MyType reach the caller.
            MyType.GetType(type).DeleteObject(this.GetService<IDBSession>(), key, delType);
        }

        /// <summary>
        /// 删除指定对像编号的业务对像
        /// </summary>
        /// <typeparam name="T">要删除的业务对像的类型</typeparam>
        /// <param name="key">业务对像的对像编号</param>
        /// <param name="type">删除类型</param>
        protected void DeleteObject<T>(string key, DeleteType type = DeleteType.Shift) where T : IBizObject ,new()
        {
            // The object is first loaded by key and that instance, not the key, is what
            // DeleteObject receives; GetService is asked for the session for both calls.
            var mt = MyType.GetType<T>();
            mt.DeleteObject(
                this.GetService<IDBSession>(),
                mt.GetObject(this.GetService<IDBSession>(),key),
                type
                );
        }

        /// <summary>
        /// 删除指定条件的对像
        /// </summary>
        /// <typeparam name="T">业务对像的类型</typeparam>
        /// <param name="where">删除条件</param>
        protected void DeleteObject<T>(Expression<Func<T, bool>> where) where T : IBizObject, new()
        {
            // All objects matching the expression go through DeleteObjects without being loaded
            // here.
            MyType.GetType<T>().DeleteObjects(this.GetService<IDBSession>(),where);
        }
        #endregion
        #region 获取
        #region GetListJson
        /// <summary>
        /// 获取指定类型及条件的对像列表《JSON格式》
        /// </summary>
        /// <typeparam name="T">业务对像的类型</typeparam>
        /// <param name="where">条件</param>
        /// <param name="sort">排序</param>
        /// <param name="fromBiz">是否执行从业务对像读取数据</param>
        /// <param name="fields">要读取的字段的名称。</param>
        protected List<JsonObject> GetListJson<T>(WhereCondition[] where = null, SortCondition[] sort = null, bool fromBiz = false, params string[] fields) where T : IOperation 
        {
            // Passes typeof(T) to the Type overload; unlike BizWebService, T needs no
            // parameterless constructor here.
            var type = typeof(T);
            return this.GetListJson(type,where,sort,fromBiz,fields);
        }

        /// <summary>
        /// 获取指定类型及条件的对像列表《JSON格式》
        /// </summary>
        /// <param name="type">业务对像的类型</param>
        /// <param name="where">条件</param>
        /// <param name="sort">排序</param>
        /// <param name="fromBiz">是否执行从业务对像读取数据</param>
        /// <param name="fields">要读取的字段的名称。</param>
        protected List<JsonObject> GetListJson(Type type, WhereCondition[] where = null, SortCondition[] sort = null, bool fromBiz = false, params string[] fields) 
        {
            // Null when the query throws or returns no table, which callers must handle apart from
            // an empty list.
            List<JsonObject> rv = null;
            var session = this.GetService<IDBSession>();
            // The filtered conditions go into a new list, leaving the caller's array untouched.
            var wheres = new List<WhereCondition>();
            var myType = MyType.GetType(type);
            if (where != null)
            {
                foreach (var whe in where)
                {
                    // Only conditions whose field GetTableField finds and whose column is not
                    // NotExists are kept. Example: conditions on Code and Bar with no Bar field
                    // send only Code to the database, with no notice about Bar.
                    var field = myType.GetTableField(whe.Field);
                    if(field != null && field.ColumnExist != ColumnExistState.NotExists)
                        wheres.Add(whe);
                }
            }
            var sorts = new List<SortCondition>();
            if (sort != null)
            {
                foreach (var s in sort)
                {
                    // Sorts obey the same rule, so an unknown sort field is dropped rather than
                    // sent to the database.
                    var field = myType.GetTableField(s.Field);
                    if(field != null && field.ColumnExist != ColumnExistState.NotExists)
                        sorts.Add(s);
                }
            }
            // The guarded block covers only the query and conversion; exceptions from the field
            // lookups above are not caught.
            try
            {
                // The query chain is Select(fields), Where, OrderBy and Execute; an empty fields
                // array is passed as is.
                DataTable dt = MyType.GetDBOperator(session, type)
                    .Select(fields)
                    .Where(wheres.ToArray())
                    .OrderBy(sorts.ToArray())
                    .Execute<DataTable>();
                if (dt != null)
                {
                    // fromBiz and the type go to ToJsonList, which produces one JsonObject per
                    // table row.
                    rv=Torlador.Melbetro.ExtendMethods.ToJsonList(dt, type, fromBiz);
                }
            }
            catch (System.Exception ex)
            {
                // Reported under W2002 with the type's full name, so the failing business type is
                // identified.
                ExtendMethods.SubmitError(ErrorCodes.W2002, type.FullName, ex.ToString());
            }
            return rv;
        }
        #endregion
        #region GetPaggingJson
        /// <summary>
        /// 获取指定类型及条件及分面的对像列表《JSON格式》
        /// </summary>
        /// <typeparam name="T">业务对像的类型</typeparam>
        /// <param name="pageIndex">当前页码</param>
        /// <param name="pageSize">每页数</param>
        /// <param name="where">条件</param>
        /// <param name="sort">排序</param>
        /// <param name="fromBiz">是否执行从业务对像读取数据</param>
        /// <param name="fields">要读取的字段的名称。</param>
        /// <returns>对像列表《JSON格式》</returns>
        protected JsonObject GetPaggingJson<T>(int pageIndex,int pageSize,WhereCondition[] where = null, SortCondition[] sort = null, bool fromBiz = false, params string[] fields)
            where T : IOperation
        {
            var type = typeof(T);
            // Forwards typeof(T); the Type overload takes its session from GetService.
            return this.GetPaggingJson(type,pageIndex,pageSize,where,sort,fromBiz,fields);
        }

        /// <summary>
        /// 获取指定类型及条件及分面的对像列表《JSON格式》
        /// </summary>
        /// <param name="type">业务对像的类型</param>
        /// <param name="pageIndex">当前页码</param>
        /// <param name="pageSize">每页数</param>
        /// <param name="where">条件</param>
        /// <param name="sort">排序</param>
        /// <param name="fromBiz">是否执行从业务对像读取数据</param>
        /// <param name="fields">要读取的字段的名称。</param>
        /// <returns>对像列表《JSON格式》</returns>
        protected JsonObject GetPaggingJson(Type type, int pageIndex, int pageSize, WhereCondition[] where = null, SortCondition[] sort = null, bool fromBiz = false, params string[] fields)
        {
            // On a failed page query count and rows stay 0 and null, yet a full result object is
            // still returned.
            int count = 0;
            List<JsonObject> rows = null;
            JsonObject rv = new JsonObject();
            var session = this.GetService<IDBSession>();
            var wheres = new List<WhereCondition>();
            // Filtering matches GetListJson, and the resulting where array also drives the count
            // below.
            var myType = MyType.GetType(type);
            if (where != null)
            {
                foreach (var whe in where)
                {
                    var field = myType.GetTableField(whe.Field);
                    if(field != null && field.ColumnExist != ColumnExistState.NotExists)
                        wheres.Add(whe);
                }
            }
            var sorts = new List<SortCondition>();
            if (sort != null)
            {
                foreach (var s in sort)
                {
                    var field = myType.GetTableField(s.Field);
                    if(field != null && field.ColumnExist != ColumnExistState.NotExists)
                        sorts.Add(s);
                }
            }
            try
            {
                // Pagging(pageIndex, pageSize) is the only addition to the list query; the total
                // comes from a separate count query.
                DataTable dt = MyType.GetDBOperator(session, type)
                    .Select(fields)
                    .Pagging(pageIndex, pageSize)
                    .Where(wheres.ToArray())
                    .OrderBy(sorts.ToArray()).Execute<DataTable>();
                if (dt != null)
                {
                    rows=dt.ToJsonList(type,fromBiz);
                }
            }
            catch (System.Exception ex)
            {
                ExtendMethods.SubmitError(ErrorCodes.W2002, type.FullName, ex.ToString());
            }
            // The count runs outside the try block, so its exceptions reach the caller. It
            // receives the filtered where array, like the row query.
            count = MyType.GetDBOperator(session, type)
                    .Count()
                    .Where(wheres.ToArray())
                    .Execute<int>()
                    ;
            // The result holds total, pagecount, pageindex, pagesize, modeltype and rows, with
            // rows null when the page query failed.
            rv.Set("total", count);
            // pagecount is the rounded-up quotient: 101 records with pageSize 20 give 5.05, so 6
            // pages; a pageSize of 0 or less gives 0 instead of a division.
            rv.Set("pagecount", pageSize > 0 ? Math.Ceiling(count * 1.0 / (pageSize * 1.0)) : 0);
            rv.Set("pageindex", pageIndex);
            rv.Set("pagesize", pageSize);
            // type.ToString() is stored as modeltype so the caller can see which business type the
            // rows belong to.
            rv.Set("modeltype", type.ToString());
            rv.Set("rows", rows);
            return rv;
        }

        /// <summary>
        /// 获取指定类型及条件及分面的对像列表《JSON格式》
        /// </summary>
        /// <typeparam name="T">业务对像的类型</typeparam>
        /// <param name="dbSession">使用的数据库会话</param>
        /// <param name="pageIndex">当前页码</param>
        /// <param name="pageSize">每页数</param>
        /// <param name="where">条件</param>
        /// <param name="sort">排序</param>
        /// <param name="fromBiz">是否执行从业务对像读取数据</param>
        /// <param name="fields">要读取的字段的名称。</param>
        /// <returns>对像列表《JSON格式》</returns>
        protected JsonObject GetPaggingJson<T>(IDBSession dbSession, int pageIndex,int pageSize,WhereCondition[] where = null, SortCondition[] sort = null, bool fromBiz = false, params string[] fields) 
            where T : IOperation
        {
            var type = typeof(T);
            // Passes the caller's session and typeof(T) on to the Type overload below.
            return this.GetPaggingJson(dbSession,type,pageIndex,pageSize,where,sort,fromBiz,fields);
        }

        /// <summary>
        /// 获取指定类型及条件及分面的对像列表《JSON格式》
        /// </summary>
        /// <param name="type">业务对像的类型</param>
        /// <param name="dbSession">使用的数据库会话</param>
        /// <param name="pageIndex">当前页码</param>
        /// <param name="pageSize">每页数</param>
        /// <param name="where">条件</param>
        /// <param name="sort">排序</param>
        /// <param name="fromBiz">是否执行从业务对像读取数据</param>
        /// <param name="fields">要读取的字段的名称。</param>
        /// <returns>对像列表《JSON格式》</returns>
        protected JsonObject GetPaggingJson(IDBSession dbSession, Type type, int pageIndex, int pageSize, WhereCondition[] where = null, SortCondition[] sort = null, bool fromBiz = false, params string[] fields)
        {
            // The session is the caller's rather than one from GetService, so the paging can run
            // on any session the caller holds.
            var session = dbSession;
            int count = 0;
            List<JsonObject> rows = null;
            JsonObject rv = new JsonObject();
            // When the session is null nothing is queried; the result reports total 0, pagecount 0
            // and rows null, and echoes the page values.
            if(session != null) {
                var wheres = new List<WhereCondition>();
                var myType = MyType.GetType(type);
                if (where != null)
                {
                    foreach (var whe in where)
                    {
                        var field = myType.GetTableField(whe.Field);
                        if(field != null && field.ColumnExist != ColumnExistState.NotExists)
                            wheres.Add(whe);
                    }
                }
                var sorts = new List<SortCondition>();
                if (sort != null)
                {
                    foreach (var s in sort)
                    {
                        var field = myType.GetTableField(s.Field);
                        if(field != null && field.ColumnExist != ColumnExistState.NotExists)
                            sorts.Add(s);
                    }
                }
                try
                {
                    DataTable dt = MyType.GetDBOperator(session, type)
                        .Select(fields)
                        .Pagging(pageIndex, pageSize)
                        .Where(wheres.ToArray())
                        .OrderBy(sorts.ToArray()).Execute<DataTable>();
                    if (dt != null)
                    {
                        rows=dt.ToJsonList(type,fromBiz);
                    }
                }
                catch (System.Exception ex)
                {
                    ExtendMethods.SubmitError(ErrorCodes.W2002, type.FullName, ex.ToString());
                }
                // The count is again outside the try block and uses the filtered where.
                count = MyType.GetDBOperator(session, type)
                        .Count()
                        .Where(wheres.ToArray())
                        .Execute<int>()
                        ;
            }
            
            rv.Set("total", count);
            // Any count of 0 gives 0 pages, whatever the page size.
            rv.Set("pagecount", pageSize > 0 ? Math.Ceiling(count * 1.0 / (pageSize * 1.0)) : 0);
            rv.Set("pageindex", pageIndex);
            rv.Set("pagesize", pageSize);
            rv.Set("modeltype", type.ToString());
            rv.Set("rows", rows);
            return rv;
        }
        #endregion
        #region GetObject
        /// <summary>
        /// 获取指定类型及对像编号的对像
        /// </summary>
        /// <param name="type">业务对像的类型</param>
        /// <param name="key">对像编号</param>
        protected object GetObject(Type type, string key)
        {
            // Lookup errors are not caught here, so they reach the caller directly.
            return MyType.GetType(type).GetObject(this.GetService<IDBSession>(), key);
        }

        /// <summary>
        /// 获取指定类型及对像编号的对像
        /// </summary>
        /// <typeparam name="T">业务对像的类型</typeparam>
        /// <param name="key">对像编号</param>
        protected T GetObject<T>(string key) where T : IOperation ,new()
        {
            // The typed MyType returns T, so no cast is needed as in the Type overload.
            return MyType.GetType<T>().GetObject(this.GetService<IDBSession>(), key);
        }

        /// <summary>
        /// 获取指定类型及条件的对像
        /// </summary>
        /// <typeparam name="T">业务对像的类型</typeparam>
        /// <param name="expression">条件</param>
        protected T GetObject<T>(Expression<Func<T,bool>> expression) where T : IOperation, new()
        {
            // Loads every match, then returns the first element or default(T) when the array is
            // empty; nothing limits the query to one row.
            var objs = MyType.GetType<T>().GetObjects(this.GetService<IDBSession>(), expression);
            if (objs.Length == 0) return default(T);
            return objs[0];
        }
        #endregion
        #region GetObjects
        /// <summary>
        /// 获取指定类型及条件的对像列表
        /// </summary>
        /// <typeparam name="T">业务对像的类型</typeparam>
        /// <param name="expression">条件</param>
        protected T[] GetObjects<T>(Expression<Func<T, bool>> expression) where T : IOperation, new()
        {
            // The expression goes to MyType unfiltered; only the JSON helpers drop unknown fields.
            return MyType.GetType<T>().GetObjects(this.GetService<IDBSession>(), expression);
        }

        /// <summary>
        /// 获取指定类型及条件的对像列表
        /// </summary>
        /// <typeparam name="T">业务对像的类型</typeparam>
        /// <param name="expression">条件</param>
        /// <param name="orderBy">排序表达式</param>
        /// <param name="type">排序类型</param>
        protected T[] GetObjects<T,T1>(Expression<Func<T, bool>> expression, Expression<Func<T, T1>> orderBy, SortType type = SortType.ASC) where T : IOperation, new()
        {
            // orderBy picks a key of type T1 and type defaults to ascending; both are passed on
            // with the filter to GetObjects.
            return MyType.GetType<T>().GetObjects(this.GetService<IDBSession>(), expression, orderBy,type);
        }
        #endregion
        #endregion
    }
}
