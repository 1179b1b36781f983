/*
 * Wraps a single DataRow as a property value source for one model type. The typed accessors key by
 * ColumnAlias and the IObjectBuilderDataSource members by raw column name. Every read tolerates a
 * null row or a missing column, returning null or reporting the value as null. ConvertToObject
 * builds the instance from the DataRow itself through ObjectBuilder's DataRow path, then attaches
 * this wrapper to the object as its stub.
 */
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.Core;
using System;
using System.Collections;
using System.Data;

namespace Torlador.Melbetro.ORM.ClassModel
{
    using Exception = System.Exception;
    /// <summary>
    /// 属性值数据行，用于高效托管Row数据，方便国产产型属性值的读写。
    /// key为属性名，value是属性值
    /// </summary>
    public class PropertyValueRow : IPropertyValueCollection, IObjectBuilderDataSource
    {
        /// <summary>
        /// Declared nullable, and every reader checks for null before indexing it.
        /// </summary>
        private DataRow? _row;
        private IMyType _myType;


        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="myType">行数据对应的类型</param>
        /// <param name="row">行数据</param>
        public PropertyValueRow(IMyType myType, DataRow row)
        {
            _myType = myType;

            _row = row;
        }


        /// <summary>
        /// 行数据
        /// </summary>
        public DataRow? Row
        {
            get => _row;
            private set => _row = value;
        }


        /// <summary>
        /// 属性集合的键名列表
        /// </summary>
        public ICollection? Keys
        {
            // Keys are DataColumn objects, not name strings, and the value is null when there is
            // no row.
            get => Row?.Table.Columns;
        }


        /// <summary>
        /// 属性集合的值集合
        /// </summary>
        public ICollection? Values
        {
            // DataRow.ItemArray builds a new array on each read, so changes to it do not reach the
            // row.
            get => Row?.ItemArray;
        }


        /// <summary>
        /// 不需要实现的接口方法。
        /// 此为查询数据库表的属性行，用不到添加属性
        /// </summary>
        /// <param name="field"></param>
        /// <param name="value"></param>
        public void Add(ITableField field, object value)
        {
        }


        /// <summary>
        /// 判断指定的属性是否已经存在
        /// </summary>
        /// <param name="field">用于查询存在性的属性字段定义</param>
        /// <returns>返回一个bool值，存在返回true，不存在返回false</returns>
        public bool ContainsKey(ITableField field)
        {
            // Returns false when there is no row, so the readers below never index a null row.
            return null != _row && _row.Table.Columns.Contains(field.ColumnAlias);
        }


        /// <summary>
        /// 获取指定属性的值
        /// </summary>
        /// <param name="field">用于读取列值的列定义</param>
        /// <returns>返回指定的列的值</returns>
        public object? GetValue(ITableField field)
        {
            if (!ContainsKey(field))
            {
                return null;
            }
            
            // A database NULL comes back as DBNull.Value, not null, while IsNull reports true for
            // the same column.
            return _row[field.ColumnAlias];
        }


        /// <summary>
        /// 判断给定的列名是否为空
        /// </summary>
        /// <param name="field">用于判断空的列定义</param>
        /// <returns>返回是否为空的bool值</returns>
        public bool IsNull(ITableField field)
        {
            // Short-circuiting stops at a missing column or null row before the indexer runs;
            // after that, both DBNull.Value and null count as empty.
            return !ContainsKey(field) ||  this._row[field.ColumnAlias] == DBNull.Value || this._row[field.ColumnAlias] == null;
        }


        /// <summary>
        /// 设置对应的行的行数据的值
        /// </summary>
        /// <param name="field">行数据的列</param>
        /// <param name="value">要设置的值</param>
        public void SetValue(ITableField field, object? value)
        {
            // Writes to a missing column or a null row are ignored without notice.
            if (null != _row && _row.Table.Columns.Contains(field.ColumnAlias))
            {
                _row[field.ColumnAlias] = value;
            }
        }


        /// <summary>
        /// 从集合源获得对象值
        /// </summary>
        /// <param name="name">对象的名称</param>
        /// <returns></returns>
        object? IObjectBuilderDataSource.GetValue(string name)
        {
            // This is the name-based read ObjectBuilder can call; a null row or an unknown name
            // gives null, and a NULL cell gives DBNull.Value.
            if(_row == null || ! _row.Table.Columns.Contains(name))
            {
                return null;
            }

            return _row[name];
        }


        /// <summary>
        /// 属性集合的值集合源对象值是否为空
        /// </summary>
        /// <param name="name">对象的名称</param>
        /// <returns></returns>
        bool IObjectBuilderDataSource.IsNull(string name)
        {
            // The null row and missing column tests come first, so the indexer is only used on an
            // existing column.
            return null == _row || !_row.Table.Columns.Contains(name) || _row[name] == DBNull.Value || _row[name] == null;
        }


        /// <summary>
        /// 将查询到哈的属性数据行转化为内存实体
        /// </summary>
        /// <returns></returns>
        /// <exception cref="Exception">异常说明</exception>
        public IOperation ConvertToObject(ObjectStateType objectState = ObjectStateType.Normal)
        {
            // The constructor check runs first, so a type without a parameterless constructor
            // fails here with the class name instead of inside IL generation.
            if (!_myType.HasNoParametersConstructor())
            {
                throw new Exception(string.Format("Class {0} is abstract type or it has no constructors without any prameters.", _myType.Owner.FullName));
            }

            // The raw Row goes to ObjectBuilder's DataRow delegate, which uses DataRow.IsNull and
            // the indexer rather than this wrapper's methods; a null Row makes Build throw
            // ArgumentNullException.
            IOperation obj = (IOperation)ObjectBuilder.CreateObject(_myType.Owner, this.Row);
            obj.SetState(objectState);
            obj.SetStub(this);

            return obj;
        }


        /// <summary>
        /// 枚举迭代器
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            // The enumeration yields DataColumn objects; with no row this throws
            // NullReferenceException.
            return this.Row.Table.Columns.GetEnumerator();
        }


    }
}
