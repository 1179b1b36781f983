/*
 * Adds type-safe, lambda-based operations on top of the non-generic IMyType for entity type T,
 * which must implement IOperation and have a parameterless constructor. Filters are
 * Expression<Func<T, bool>> predicates, which GetWhere turns into IExpression, and fields are
 * picked by member selectors. Every method that saves, deletes, updates, counts or reads from the
 * database takes an IDBSession and an IDataOwner, so callers obtain a session first and pass it
 * in; report services and DB operators are also obtained from a session.
 */
using System;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Linq.Expressions;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.ORM;

namespace Torlador.Melbetro.Core
{
    public interface IMyType<T> : IMyType where  T: IOperation, new()
    {
        /// <summary>
        /// GetTableField resolves a member selector to its ITableField, and the T-typed accessors
        /// below mirror the IOperation ones on IMyType.
        /// </summary>
        ITableField GetTableField<T1>(Expression<Func<T, T1>> filed);
        bool IsExists(IDBSession dbSession, IDataOwner owner, T obj);
        long GetIdValue(T obj);
        string GetKeyValue(T obj);
        string GetTitleValue(T obj);
        object GetPropertyValue(T obj, string name);
        void UpdateObjects(IDBSession dbSession, IDataOwner owner,
           IPropertyValueCollection collection, Expression<Func<T, bool>> expression);
        bool ValidateObject(T obj);
        /// <summary>
        /// SaveObject takes either an object plus a predicate or a raw IPropertyValueCollection;
        /// usingAop defaults to true, except in SaveObjects, where it precedes the params array and
        /// must be given.
        /// </summary>
        T SaveObject(IDBSession dbSession, IDataOwner owner, T obj, Expression<Func<T, bool>> expression,  bool usingAop = true);
        T SaveObject(IDBSession dbSession, IDataOwner owner, IPropertyValueCollection collection,  bool usingAop = true);
        T[] SaveObjects(IDBSession dbSession, IDataOwner owner, bool usingAop, params T[] objs);
        /// <summary>
        /// DeleteType defaults to Logic here, whereas the IOperation-based deletes on IMyType
        /// default to None; the predicate-based DeleteObjects has neither DeleteType nor usingAop
        /// and takes a limit defaulting to 0 instead.
        /// </summary>
        int DeleteObjects(IDBSession dbSession, IDataOwner owner, T[] objs,DeleteType type=DeleteType.Logic, bool usingAop = true);
        int DeleteObject(IDBSession dbSession, IDataOwner owner, T obj,DeleteType type=DeleteType.Logic, bool usingAop = true);
        int DeleteObjects(IDBSession dbSession, IDataOwner owner, Expression<Func<T, bool>> expression, int limit = 0);
        /// <summary>
        /// The three GetObject overloads find a single T by predicate, string key or Int64 id, each
        /// with optional table-name suffixes.
        /// </summary>
        T GetObject(IDBSession dbSession, IDataOwner owner, Expression<Func<T, bool>> expression, params string[] tableNameSuffixList);
        T GetObject(IDBSession dbSession, IDataOwner owner, string key, params string[] tableNameSuffixList);
        T GetObject(IDBSession dbSession, IDataOwner owner, Int64 id, params string[] tableNameSuffixList);
        T GetObjectFromCache(string cacheKey);
        T[] GetObjects(IDBSession dbSession, IDataOwner owner, Expression<Func<T, bool>> expression, params string[] tableNameSuffixList);
        /// <summary>
        /// The ordered overload sorts descending unless told otherwise; the paged overload makes
        /// type and limit required and defaults offset to 0.
        /// </summary>
        T[] GetObjects<T1>(IDBSession dbSession, IDataOwner owner, 
            Expression<Func<T, bool>> expression,
            Expression<Func<T, T1>> orderBy,
            SortType type = SortType.DESC,
            params string[] tableNameSuffixList);

        T[] GetObjects<T1>(IDBSession dbSession, IDataOwner owner,
            Expression<Func<T, bool>> expression,
            Expression<Func<T, T1>> orderBy,
            SortType type, int limit, int offset = 0, params string[] tableNameSuffixList);

        long GetObjectCount(IDBSession dbSession, IDataOwner owner,Expression<Func<T, bool>> expression, params string[] tableNameSuffixList);

        IDBReportService<T> GetReportService(IDBSession dbSession);

        /// <summary>
        /// The two GetDBOperator overloads differ only by an explicit suffix; key defaults to null
        /// and usingParameter to true.
        /// </summary>
        IDBOperator<T> GetDBOperator(IDBSession dbSession, string tableNameSuffix, string key = null, bool usingParameter = true);

        IDBOperator<T> GetDBOperator(IDBSession dbSession, string key = null, bool usingParameter = true);
        /// <summary>
        /// LoadCaches takes a predicate and a lifetime in minutes, defaulting to 30.
        /// </summary>
        void LoadCaches(IDBSession dbSession, IDataOwner owner, Expression<Func<T, bool>> expression,int minutes=30);
        IExpression GetWhere(Expression<Func<T, bool>> expression);
    }
}
