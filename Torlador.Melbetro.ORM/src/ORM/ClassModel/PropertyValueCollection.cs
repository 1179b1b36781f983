/*
 * In-memory property store: a dictionary from name to value, bound to one model type's metadata.
 * The typed accessors take an ITableField and key by its ColumnAlias. The IObjectBuilderDataSource
 * members take raw names and are what ObjectBuilder's generated code calls with property names, so
 * a value set through SetValue reaches a built object only when the alias equals the property
 * name. ConvertToObject builds an instance through ObjectBuilder, sets its state and attaches this
 * collection as its stub.
 */
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.Core;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Torlador.Melbetro.ORM.ClassModel
{
    using Exception = System.Exception;
    /// <summary>
    /// 属性值字典，用于高效集中管理属性值。
    /// key为属性名，value是属性值
    /// </summary>
    public class PropertyValueCollection : Dictionary<string, object?>, IPropertyValueCollection, IObjectBuilderDataSource
    {
        /// <summary>
        /// The model metadata is used by ConvertToObject to check for a parameterless constructor
        /// and to pick the type to build.
        /// </summary>
        private IMyType _myType;


        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="myType"></param>
        public PropertyValueCollection(IMyType myType)
        {
            _myType = myType;
        }


        /// <summary>
        /// 属性集合的键名列表
        /// </summary>
        ICollection IPropertyValueCollection.Keys
        {
            // The interface is implemented explicitly, so these members are reached only through
            // IPropertyValueCollection; they return the dictionary's own key and value
            // collections.
            get => this.Keys;
        }


        /// <summary>
        /// 属性集合的值集合
        /// </summary>
        ICollection IPropertyValueCollection.Values
        {
            get => this.Values;
        }


        /// <summary>
        /// 判断指定的属性是否已经存在
        /// </summary>
        /// <param name="field">用于查询存在性的属性字段定义</param>
        /// <returns>返回一个bool值，存在返回true，不存在返回false</returns>
        public bool ContainsKey(ITableField field)
        {
            // Keying is by ColumnAlias, not by column name; a null field throws
            // NullReferenceException.
            return base.ContainsKey(field.ColumnAlias);
        }


        /// <summary>
        /// 添加一个属性，类型是列描述类的特殊键
        /// </summary>
        /// <param name="field">强类型键名对象,实现IColumnDescript接口的实现类</param>
        /// <param name="value">要添加的对象的值</param>
        public void Add(ITableField field, object value)
        {
            try
            {
                // A duplicate alias makes Dictionary.Add throw ArgumentException, which is
                // rethrown as a plain Exception whose message names the alias, so callers see
                // Exception rather than ArgumentException.
                base.Add(field.ColumnAlias, value);
            }
            catch (Exception ex)
            {
                throw new Exception("添加属性(" + field.ColumnAlias +")值失败:"+ex.Message);
            }
        }
        
        
        /// <summary>
        /// 设置一个属性的值
        /// </summary>
        /// <param name="field">强类型键名对象,实现IColumnDescript接口的实现类</param>
        /// <param name="value">键值对的值</param>
        public void SetValue(ITableField field, object? value)
        {
            // Overwrites the value when the alias already exists, otherwise adds it.
            base[field.ColumnAlias] = value;
        }


        /// <summary>
        /// 获取一个属性的值
        /// </summary>
        /// <param name="field">强类型键名对象,实现IColumnDescript接口的实现类</param>
        public object? GetValue(ITableField field)
        {
            // A missing key and a stored null both return null, so IsNull cannot tell them apart.
            if (base.ContainsKey(field.ColumnAlias))
            {
                return base[field.ColumnAlias];
            }

            return null;
        }


        /// <summary>
        /// 判断指定的属性值是否为空
        /// 如果属性不存在，或者值为NULL，则返回为True，
        /// 否则返回为False
        /// </summary>
        /// <param name="field">用于物理列存在性判读的属性字段定义</param>
        /// <returns>返回一个bool值，空值返回true，非空值返回false</returns>
        public bool IsNull(ITableField field)
        {
            return GetValue(field) == null;
        }


        /// <summary>
        /// 从对象源获得对象值
        /// </summary>
        /// <param name="name">对象的名称</param>
        /// <returns></returns>
        object? IObjectBuilderDataSource.GetValue(string name)
        {
            // This is the name-based lookup ObjectBuilder calls with property names; a missing
            // name gives null.
            if (base.ContainsKey(name))
            {
                return base[name];
            }

            return null;
        }


        /// <summary>
        /// 内存对象值是否为空
        /// </summary>
        /// <param name="name">对象的名称</param>
        /// <returns></returns>
        bool IObjectBuilderDataSource.IsNull(string name)
        {
            // Only null counts as empty here; a stored DBNull.Value is reported as not null and is
            // passed on to SetPropertyValue, whereas PropertyValueRow treats DBNull as null.
            if (!base.ContainsKey(name) || base[name] == null)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// 将实例转化为业务实体对象
        /// </summary>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public IOperation ConvertToObject(ObjectStateType objectState = ObjectStateType.Normal)
        {
            // The constructor check runs first, so a type without a parameterless constructor
            // fails with a message naming the class instead of failing inside IL generation.
            if (!_myType.HasNoParametersConstructor())
            {
                throw new Exception(string.Format("Class {0} is abstract type od has no constructors without any prameters.", _myType.Owner.FullName));
            }

            // Values are read by property name through this collection's IObjectBuilderDataSource
            // members.
            IOperation obj = (IOperation)ObjectBuilder.CreateObject(this._myType.Owner, this);

            // The state is set first, then the new object is given this collection as its stub, so
            // the object keeps a reference to the values it was built from.
            obj.SetState(objectState);
            obj.SetStub(this);

            return obj;
        }

    }
}
