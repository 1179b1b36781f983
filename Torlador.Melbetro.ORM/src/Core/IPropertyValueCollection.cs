/*
 * Field-keyed value bag for one row: each value is stored and looked up by ITableField, and the
 * whole collection can be enumerated or turned back into an IOperation.
 */
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.DBSchema;
using System.Collections;
using System.Collections.Concurrent;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM.Core;
using IOperation = Torlador.Melbetro.ORM.BizModel.IOperation;

namespace Torlador.Melbetro.Core
{
    public interface IPropertyValueCollection : IEnumerable
    {
        ICollection Keys { get; }
        ICollection Values { get; }
        void Add(ITableField field, object value);
        bool ContainsKey(ITableField field);
        object GetValue(ITableField field);
        bool IsNull(ITableField field);
        void SetValue(ITableField field, object value);

        /// <summary>
        /// ConvertToObject takes an ObjectStateType for the object it builds, Normal unless another
        /// state is passed.
        /// </summary>
        IOperation ConvertToObject(ObjectStateType objectState = ObjectStateType.Normal);
    }
}
