using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.Core;
using System;
using System.Linq.Expressions;

namespace Torlador.Melbetro.Core
{
    using Exception = System.Exception;
    /// <summary>
    /// 类名：BizBaseService
    /// 摘要：业务类的默认实现例。间接实现了 IBizService 接口.
    /// </summary>
    public abstract class BizBaseService : BaseService, IBizService
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="isDebug">是否输出调试信息</param>
        public BizBaseService(bool isDebug) : base(isDebug) { }

        // the form the permission service of 014's System.Web generation (built into 001) uses: not in debug
        protected BizBaseService() : this(false) { }
        /// <summary>
        /// 数据库会话
        /// </summary>
        protected abstract IDBSession DbSession { get; }
        /// <summary>
        /// 取业务对象
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="owner">对象所属人</param>
        /// <param name="key">主键值</param>
        /// <param name="tableNameSuffixList">表名后缀</param>
        /// <returns>T的实例对象</returns>
        protected T GetObject<T>(IDataOwner owner, string key, params string[] tableNameSuffixList)
            where T : class, IOperation, new()
        {
            // Every accessor first checks the session; with no session it logs S1502 with the
            // concrete service type and returns null, default or 0 instead of throwing.
            if (DbSession == null)
            {
                this.LogError(MetaCodes.S1502, GetType().FullName);
                return null;
            }
            return MyType.GetType<T>(false).GetObject(DbSession, owner, key, tableNameSuffixList);
        }
        /// <summary>
        /// 取业务对象
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="owner">对象所属人</param>
        /// <param name="id">主键值</param>
        /// <param name="tableNameSuffixList">表名后缀</param>
        /// <returns>T的实例对象</returns>
        protected T GetObject<T>(IDataOwner owner, long id, params string[] tableNameSuffixList)
            where T : class, IOperation, new()
        {
            if (DbSession == null)
            {
                this.LogError(MetaCodes.S1502, GetType().FullName);
                return null;
            }
            return MyType.GetType<T>(false).GetObject(DbSession, owner, id, tableNameSuffixList);
        }
        /// <summary>
        /// 取业务对象
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="owner">对象所属人</param>
        /// <param name="expression">过滤谓词</param>
        /// <param name="tableNameSuffixList">表后缀</param>
        /// <returns>T的实例对象</returns>
        protected T GetObject<T>(IDataOwner owner, Expression<Func<T, bool>> expression, params string[] tableNameSuffixList)
            where T : IOperation, new()
        {
            if (DbSession == null)
            {
                this.LogError(MetaCodes.S1502, GetType().FullName);
                return default(T);
            }
            // Only the first match is returned; the query itself is not limited to one row, so
            // every match is fetched.
            T[] objs = MyType.GetType<T>(false).GetObjects(DbSession, owner, expression, tableNameSuffixList);
            // No match yields default(T), the same result as a missing session.
            if (objs.Length == 0) return default(T);
            return objs[0];
        }
        /// <summary>
        /// 取业务对象集合
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="owner">对象所属人</param>
        /// <param name="expression">过滤谓词</param>
        /// <param name="tableNameSuffixList">表后缀</param>
        /// <returns>BaseBizModel集合</returns>
        protected T[] GetObjects<T>(IDataOwner owner, Expression<Func<T, bool>> expression, params string[] tableNameSuffixList)
            where T : IOperation, new()
        {
            if (DbSession == null)
            {
                this.LogError(MetaCodes.S1502, GetType().FullName);
                return null;
            }
            return MyType.GetType<T>(false).GetObjects(DbSession, owner, expression, tableNameSuffixList);
        }
        /// <summary>
        /// 取业务对象(不限对象所属人)
        /// </summary>
        protected T GetObject<T>(Expression<Func<T, bool>> expression)
            where T : IOperation, new()
        {
            return GetObject<T>(null, expression);
        }
        /// <summary>
        /// 取业务对象集合(不限对象所属人)
        /// </summary>
        protected T[] GetObjects<T>(Expression<Func<T, bool>> expression)
            where T : IOperation, new()
        {
            return GetObjects<T>(null, expression);
        }
        /// <summary>
        /// 取业务对象集合
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="owner">对象所属人</param>
        /// <param name="tableNameSuffixList">表名后缀</param>
        /// <returns>BaseBizModel集合</returns>
        protected T[] GetObjects<T>(IDataOwner owner, params string[] tableNameSuffixList)
            where T : IOperation, new()
        {
            if (DbSession == null)
            {
                this.LogError(MetaCodes.S1502, GetType().FullName);
                return null;
            }
            // The cast picks the predicate overload; a null predicate means no filter, so every
            // row the owner can reach is read.
            return MyType.GetType<T>(false).GetObjects(DbSession, owner, (Expression<Func<T, bool>>)null, tableNameSuffixList);
        }
        /// <summary>
        /// 取业务对象集合
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <typeparam name="T1">orderby类型</typeparam>
        /// <param name="owner">对象所属人</param>
        /// <param name="expression">过滤谓词</param>
        /// <param name="orderBy">orderby表达式</param>
        /// <param name="type">排序类型</param>
        /// <param name="tableNameSuffixList">表名后缀</param>
        /// <returns>BaseBizModel集合</returns>
        protected T[] GetObjects<T, T1>(IDataOwner owner, Expression<Func<T, bool>> expression,
            Expression<Func<T, T1>> orderBy, SortType type = SortType.DESC, params string[] tableNameSuffixList)
            where T : IOperation, new()
        {
            if (DbSession == null)
            {
                this.LogError(MetaCodes.S1502, GetType().FullName);
                return null;
            }
            return MyType.GetType<T>(false).GetObjects<T1>(DbSession, owner, expression, orderBy, type, tableNameSuffixList);
        }
        /// <summary>
        /// 取业务对象集合
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <typeparam name="T1">orderby类型</typeparam>
        /// <param name="owner">对象所属人</param>
        /// <param name="expression">过滤谓词</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">分页大小</param>
        /// <param name="orderBy">orderby表达式</param>
        /// <param name="type">排序类型</param>
        /// <param name="tableNameSuffixList">表后缀</param>
        /// <returns>BaseBizModel集合</returns>
        protected T[] GetObjects<T, T1>(IDataOwner owner, Expression<Func<T, bool>> expression, int pageIndex, int pageSize,
            Expression<Func<T, T1>> orderBy, SortType type = SortType.DESC, params string[] tableNameSuffixList)
            where T : IOperation, new()
        {
            if (DbSession == null)
            {
                this.LogError(MetaCodes.S1502, GetType().FullName);
                return null;
            }
            // A page index or size below 1 turns paging off and returns all sorted rows.
            if (pageIndex < 1 || pageSize < 1)
            {
                return MyType.GetType<T>(false).GetObjects<T1>(DbSession, owner, expression, orderBy, type, tableNameSuffixList);
            }
            // The offset is pageSize * pageIndex, so with 1-based pages index 1 and size 20 skips
            // 20 rows; what the callee does with that number decides whether page 1 is the first
            // page.
            return MyType.GetType<T>(false).GetObjects<T1>(DbSession, owner, expression, orderBy, type, pageSize, pageSize * pageIndex, tableNameSuffixList);
        }
        /// <summary>
        /// 保存业务对象集合
        /// </summary>
        /// <typeparam name="T">模型类型</typeparam>
        /// <param name="owner">对象所属人</param>
        /// <param name="objs">业务对象</param>
        /// <returns>业务对象数组</returns>
        protected T[] SaveObjects<T>(IDataOwner owner, params T[] objs) where T : IOperation, new()
        {
            // An empty array, not null, is returned when the session is missing or the save
            // throws, so callers can tell nothing was saved without a null check.
            T[] ids = new T[0];
            if (DbSession == null)
            {
                this.LogError(MetaCodes.S1502, GetType().FullName);
                return ids;
            }
            // Exceptions are logged under S1203 and swallowed; callers only see an empty result.
            try
            {
                ids = MyType.GetType<T>(false).SaveObjects(DbSession, owner, true, objs);
            }
            catch (Exception exp)
            {
                this.LogError(MetaCodes.S1203, typeof(T).FullName, exp.ToString());
            }
            return ids;
        }
        /// <summary>
        /// 保存对象
        /// </summary>
        /// <typeparam name="T">模型类型</typeparam>
        /// <param name="owner">对象所属人</param>
        /// <param name="obj">业务对象</param>
        /// <param name="usingAop">是否开启AOP</param>
        /// <returns>记录标识</returns>
        protected virtual T SaveObject<T>(IDataOwner owner, T obj, bool usingAop = true) where T : IOperation, new()
        {
            if (DbSession == null)
            {
                this.LogError(MetaCodes.S1502, GetType().FullName);
                return default(T);
            }
            if (obj == null) return obj;
            try
            {
                // An object that is neither new nor marked for update is forced to Update, so an
                // untouched object loaded earlier is still written back.
                if (!obj.HasState(ORM.BizModel.ObjectStateType.Update) && !obj.HasState(ORM.BizModel.ObjectStateType.New))
                {
                    obj.SetState(ORM.BizModel.ObjectStateType.Update);
                }
                // The object the save returns replaces the caller's reference; if the save throws,
                // S1204 is logged and default(T) is returned, as by the JSON overload.
                obj = MyType.GetType<T>(false).SaveObject(DbSession, owner, obj, null, usingAop);
            }
            catch (Exception exp)
            {
                this.LogError(MetaCodes.S1204, typeof(T).FullName, exp.ToString());
                return default(T);
            }
            return obj;
        }
        /// <summary>
        /// 根据业务对象保存并返回保存结果
        /// </summary>
        /// <typeparam name="T">业务模型类型</typeparam>
        /// <param name="owner">操作人</param>
        /// <param name="obj">模型对象</param>
        /// <returns>保存之后的模型</returns>
        protected T SaveAndGetObject<T>(IDataOwner owner, T obj) where T : class, IOperation, new()
        {
            // The result of the save is ignored and the object is read back by its Key; a failed
            // save therefore returns whatever is already stored, or null.
            SaveObject(owner, obj);
            return GetObject<T>(owner, obj.Key);
        }
        /// <summary>
        /// 保存对象
        /// </summary>
        /// <typeparam name="T">模型类型</typeparam>
        /// <param name="owner">对象所属人</param>
        /// <param name="json">Json键值对</param>
        /// <returns>记录标识</returns>
        protected T SaveObject<T>(IDataOwner owner, BizJsonObject json) where T : IOperation, new()
        {
            if (DbSession == null)
            {
                this.LogError(MetaCodes.S1502, GetType().FullName);
                return default(T);
            }
            T obj = default(T);
            if (json == null) return obj;
            try
            {
                // The type builds and saves the object from the JSON key/value pairs; a failure is
                // logged as S1205 and default(T) is returned.
                obj = MyType.GetType<T>(false).SaveObject(DbSession, owner, json, true);
            }
            catch (Exception exp)
            {
                this.LogError(MetaCodes.S1205, typeof(T).FullName, exp.ToString());
            }
            return obj;
        }
        /// <summary>
        /// 删除业务对象
        /// </summary>
        /// <param name="owner">对象所属人</param>
        /// <param name="type">模型类型</param>
        /// <param name="key">主键值</param>
        /// <param name="delType">删除类型</param>
        /// <returns></returns>
        protected int DeleteObject(IDataOwner owner, Type type, string key, ORM.BizModel.DeleteType delType = DeleteType.Logic)
        {
            if (DbSession == null)
            {
                this.LogError(MetaCodes.S1502, GetType().FullName);
                return 0;
            }
            // The delete is logical by default; the returned count is 0 when there is no session.
            return MyType.GetType(type, false).DeleteObject(DbSession, owner, key, delType, true);
        }
        /// <summary>
        /// 删除业务对象
        /// </summary>
        /// <typeparam name="T">模型类型</typeparam>
        /// <param name="owner">对象所属人</param>
        /// <param name="key">主键值</param>
        /// <param name="delType">删除类型</param>
        /// <returns></returns>
        protected int DeleteObject<T>(IDataOwner owner, string key, ORM.BizModel.DeleteType delType = DeleteType.Logic)
            where T : IOperation, new()
        {
            if (DbSession == null)
            {
                this.LogError(MetaCodes.S1502, GetType().FullName);
                return 0;
            }
            // The cast selects the non-generic IMyType delete overload, which takes a string key.
            return ((IMyType)MyType.GetType<T>(false)).DeleteObject(DbSession, owner, key, delType, true);
        }
        /// <summary>
        /// 删除业务对象
        /// </summary>
        /// <typeparam name="T">模型类型</typeparam>
        /// <param name="owner">对象所属人</param>
        /// <param name="obj">业务对象</param>
        /// <param name="type">删除类型</param>
        /// <returns></returns>
        protected int DeleteObject<T>(IDataOwner owner, T obj, ORM.BizModel.DeleteType type = DeleteType.Logic)
            where T : IOperation, new()
        {
            if (DbSession == null)
            {
                this.LogError(MetaCodes.S1502, GetType().FullName);
                return 0;
            }
            return MyType.DeleteObject(DbSession, owner, obj, type);
        }
        /// <summary>
        /// 保存业务对象集合(不限对象所属人)
        /// </summary>
        protected T[] SaveObjects<T>(params T[] objs) where T : IOperation, new()
        {
            return SaveObjects<T>(null, objs);
        }
        /// <summary>
        /// 删除业务对象集合(不限对象所属人)
        /// </summary>
        protected int DeleteObjects<T>(params T[] objs) where T : IOperation, new()
        {
            return DeleteObjects<T>(null, objs);
        }
        /// <summary>
        /// 取业务对象、业务对象集合，保存业务对象，按谓词删除(不限对象所属人；Admin 011、Logger 016 插件的调用形式)
        /// </summary>
        protected T GetObject<T>(string key) where T : class, IOperation, new()
        {
            return GetObject<T>((IDataOwner)null, key);
        }
        protected T[] GetObjects<T>() where T : IOperation, new()
        {
            return GetObjects<T>((IDataOwner)null);
        }
        protected T SaveObject<T>(T obj) where T : IOperation, new()
        {
            return SaveObject<T>(null, obj);
        }
        protected int DeleteObjects<T>(Expression<Func<T, bool>> where, int limit = 0) where T : IOperation, new()
        {
            return DeleteObjects<T>(null, where, limit);
        }
        /// <summary>
        /// 删除业务对象
        /// </summary>
        /// <typeparam name="T">模型类型</typeparam>
        /// <param name="owner">对象所属人</param>
        /// <param name="objs">业务对象</param>
        /// <returns></returns>
        public int DeleteObjects<T>(IDataOwner owner, params T[] objs) where T : IOperation, new()
        {
            if (DbSession == null)
            {
                this.LogError(MetaCodes.S1502, GetType().FullName);
                return 0;
            }
            return MyType.DeleteObjects(DbSession, owner, objs);
        }
        /// <summary>
        /// 删除业务对象
        /// </summary>
        /// <typeparam name="T">模型类型</typeparam>
        /// <param name="owner">对象所属人</param>
        /// <param name="where">谓词</param>
        /// <param name="limit">最多条数</param>
        /// <returns></returns>
        protected int DeleteObjects<T>(IDataOwner owner, Expression<Func<T, bool>> where, int limit = 0)
            where T : IOperation, new()
        {
            if (DbSession == null)
            {
                this.LogError(MetaCodes.S1502, GetType().FullName);
                return 0;
            }
            // The default limit of 0 is passed through unchanged; its meaning is decided by
            // DeleteObjects.
            return MyType.GetType<T>(false).DeleteObjects(DbSession, owner, where, limit);
        }
        /// <summary>
        /// 动态拉姆达对象
        /// </summary>
        /// <typeparam name="T">模型类型</typeparam>
        /// <returns></returns>
        protected DynamicLambda<T> GetLambda<T>()
            where T : IOperation, new()
        {
            return new DynamicLambda<T>();
        }
        /// <summary>
        /// 取数据库操作对象
        /// </summary>
        /// <typeparam name="TModel">模型类型</typeparam>
        /// <param name="tableNameSuffix">表名称后缀</param>
        /// <param name="key">主键值</param>
        /// <param name="usingParameter">A value indicating whether using db parameter.</param>
        /// <returns>实例对象</returns>
        protected IDBOperator<TModel> GetDBOperator<TModel>(string tableNameSuffix = "", string key = null, bool usingParameter = true)
            where TModel : IOperation, new()
        {
            // Unlike the other members this passes DbSession without a null check.
            return MyType.GetDBOperator<TModel>(DbSession, tableNameSuffix, key, usingParameter);
        }
    }
}
