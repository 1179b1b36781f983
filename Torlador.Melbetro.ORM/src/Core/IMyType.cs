/*
 * Describes the non-generic, IOperation-typed face of a mapped entity type, extending
 * ITypeOperation's metadata with persistence. It reads id, key, title and named property values
 * from an object, checks existence, and saves, deletes and loads objects through an IDBSession on
 * behalf of an IDataOwner. It also answers queries about custom attributes on the owner type set
 * through SetOwner.
 */
using System;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.DBServices;

namespace Torlador.Melbetro.Core
{
    public interface IMyType : ITypeOperation
    {
        bool IsDebug { get; }
        void SetOwner(Type owner);
        bool IsExists(IDBSession dbSession, IDataOwner owner, IOperation obj);
        long GetIdValue(IOperation obj);
        string GetKeyValue(IOperation obj);
        string GetTitleValue(IOperation obj);
        object GetPropertyValue(IOperation obj, string name);
        /// <summary>
        /// The collection-based SaveObject returns object, while the IOperation-based one returns
        /// IOperation.
        /// </summary>
        object SaveObject(IDBSession dbSession, IDataOwner owner, IPropertyValueCollection collection, bool usingAop = true);
        IOperation SaveObject(IDBSession dbSession, IDataOwner owner, IOperation obj, bool usingAop = true);
        IOperation[] SaveObjects(IDBSession dbSession, IDataOwner owner, bool usingAop, params IOperation[] objs);
        /// <summary>
        /// DeleteType defaults to None on these deletes, not Logic as on IMyType&lt;T&gt;; a key
        /// string alone is enough to name the object to delete.
        /// </summary>
        int DeleteObject(IDBSession dbSession, IDataOwner owner, string key, DeleteType type = DeleteType.None, bool usingAop = true);
        int DeleteObject(IDBSession dbSession, IDataOwner owner, IOperation obj, DeleteType type = DeleteType.None, bool usingAop = true);
        int DeleteObjects(IDBSession dbSession, IDataOwner owner, IOperation[] objs, DeleteType type = DeleteType.None, bool usingAop = true);

      
        IOperation GetObject(IDBSession dbSession, IDataOwner owner, string key, params string[] tableNameSuffixList);
        IOperation GetObject(IDBSession dbSession, IDataOwner owner, Int64 id, params string[] tableNameSuffixList);
        /// <summary>
        /// The predicate is optional and defaults to null; the singular form returns one
        /// TAttribute, the plural an array.
        /// </summary>
        TAttribute GetOwnerCustomerAttribute<TAttribute>(Func<TAttribute, bool> predicate = null)
            where TAttribute : Attribute;
        TAttribute[] GetOwnerCustomerAttributes<TAttribute>(Func<TAttribute, bool> predicate = null)
            where TAttribute : Attribute;
    }
}
