using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.DBSchema;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Torlador.Melbetro.ORM.BizModel
{
    /// <summary>
    /// The type comes from MyType.GetType&lt;T&gt;(false). The key/value constructor below resolves
    /// to the params overload, so it gets the six default system field names (Creator, CreateTime
    /// and so on).
    /// </summary>
    [Serializable]
    public class BizJsonObject<T> : BizJsonObject where T : class, IOperation, new()
    {
        /// <summary>
        /// 初始化一个空的JsonObject
        /// </summary>
        public BizJsonObject(NameObfuscateType obfuscateType = NameObfuscateType.None) : base(MyType.GetType<T>(false), obfuscateType)
        {
            
        }

        /// <summary>
        /// 利用已定义的键值对初始化此对象
        /// </summary>
        /// <param name="keyValues">键值对</param>
        /// <param name="obfuscateType">是否采用代称</param>
        public BizJsonObject(IDictionary<string, string> keyValues, NameObfuscateType obfuscateType = NameObfuscateType.None) : 
            base(MyType.GetType<T>(false), obfuscateType, keyValues.ToArray())
        {

        }

        /// <summary>
        /// 转换为实体对象
        /// </summary>
        public new T ConvertToObject(ObjectStateType objectState = ObjectStateType.Normal)
        {
            return (T)base.ConvertToObject(objectState);
        }
    }

    /// <summary>
    /// 基于类型实体对象的属性键值对
    /// </summary>
    [Serializable]
    public class BizJsonObject : JsonObject, IPropertyValueCollection, IObjectBuilderDataSource
    {
        /// <summary>
        /// 对象类型
        /// </summary>
        private IMyType _myType;

        /// <summary>
        /// 字段名是否是可混淆名称
        /// </summary>
        public NameObfuscateType ObfuscateType { get; private set; }


        /// <summary>
        /// Names that RemoveSysFields deletes. This stays empty unless a key/value constructor sets
        /// it, so after the first constructor RemoveSysFields does nothing.
        /// </summary>
        public string[] _sys_fields = new string[] { };

        /// <summary>
        /// 利用已定义的键值对初始化此对象
        /// </summary>
        /// <param name="myType">维生类型</param>
        /// <param name="obfuscateType">是否采用代称</param>
        /// <param name="nameFormat">名称的格式</param>
        public BizJsonObject(IMyType myType,NameObfuscateType obfuscateType = NameObfuscateType.None,StringFormatType nameFormat = StringFormatType.Lower):base("",nameFormat)
        {
            _myType = myType;
            ObfuscateType = obfuscateType;
        }

        /// <summary>
        /// 利用已定义的键值对初始化此对象
        /// </summary>
        /// <param name="myType">维生类型</param>
        /// <param name="obfuscateType">是否采用代称</param>
        /// <param name="keyValues">键值对</param>
        public BizJsonObject(IMyType myType, NameObfuscateType obfuscateType, params KeyValuePair<string, string>[] keyValues)
            : this(myType, obfuscateType, keyValues, new string[] { "Creator", "CreateTime", "ModifyTime", "Modifier", "ContentHash", "InnerSignature" }) 
        { 

        }

        /// <summary>
        /// 利用已定义的键值对初始化此对象
        /// </summary>
        /// <param name="myType">维生类型</param>
        /// <param name="keyValues">键值对</param>
        /// <param name="obfuscateType">是否采用代称</param>
        /// <param name="sysFields">系统属性</param>
        public BizJsonObject(IMyType myType, NameObfuscateType obfuscateType, IDictionary<string, string> keyValues ,string[] sysFields)
            : this(myType, obfuscateType, keyValues.ToArray(), sysFields)
        {

        }

        /// <summary>
        /// 利用已定义的键值对初始化此对象
        /// </summary>
        /// <param name="myType">维生类型</param>
        /// <param name="keyValues">键值对</param>
        /// <param name="obfuscateType">是否采用代称</param>
        /// <param name="nameFormat">名称的格式</param>
        public BizJsonObject(IMyType myType, NameObfuscateType obfuscateType, IDictionary<string, string> keyValues, StringFormatType nameFormat = StringFormatType.Lower)
            : this(myType, obfuscateType, keyValues.ToArray(),new string[] { "Creator", "CreateTime", "ModifyTime", "Modifier","ContentHash","InnerSignature" }, nameFormat)
        {

        }

        /// <summary>
        /// 利用已定义的键值对初始化此对象
        /// </summary>
        /// <param name="myType">维生类型</param>
        /// <param name="keyValues">键值对</param>
        /// <param name="obfuscateType">是否采用代称</param>
        /// <param name="nameFormat">名称的格式</param>
        public BizJsonObject(IMyType myType, NameObfuscateType obfuscateType, KeyValuePair<string, string>[] keyValues, string[] sysFields,StringFormatType nameFormat = StringFormatType.Lower) :base("",nameFormat)
        {
            _sys_fields = new string[] { };
            _myType = myType;
            ObfuscateType = obfuscateType;
            foreach (var item in keyValues)
            {
                // Keys that resolve to no field are dropped. For example, pairs {name, junk} where
                // only name maps to a field leave one entry, stored under that field's ColumnAlias
                // rather than under "name".
                var field = GetTableField(item.Key);
                if (field != null)
                {
                    base.Add(field.ColumnAlias, item.Value.UrlDecode());
                }
            }
            _sys_fields = sysFields;
        }

        #region IPropertyValueCollection 成员

        ICollection IPropertyValueCollection.Keys
        {
            get
            {
                return base.Keys;
            }
        }

        ICollection IPropertyValueCollection.Values
        {
            get
            {
                return base.Values;
            }
        }

        /// <summary>
        /// Every IPropertyValueCollection member keys by field.ColumnAlias, the same key the
        /// constructor stores under, so values loaded from pairs are found again by field.
        /// </summary>
        void IPropertyValueCollection.Add(ITableField field, Object value)
        {
            this.Add(field.ColumnAlias, value);
        }

        bool IPropertyValueCollection.ContainsKey(ITableField field)
        {
            return this.ContainsKey(field.ColumnAlias);
        }

        Object IPropertyValueCollection.GetValue(ITableField field)
        {
            return this.Get(field.ColumnAlias);
        }

        bool IPropertyValueCollection.IsNull(ITableField field)
        {
            // A missing key counts as null, the same as a stored null value.
            return (!this.ContainsKey(field.ColumnAlias)) || (this.Get(field.ColumnAlias) == null);
        }

        void IPropertyValueCollection.SetValue(ITableField field, Object value)
        {
            this.Set(field.ColumnAlias, value);
        }

        object IObjectBuilderDataSource.GetValue(String name)
        {
            // read under the formatted name the values are stored under, as IsNull checks it
            return this.Get(name);
        }

        bool IObjectBuilderDataSource.IsNull(String name)
        {
            return (!this.ContainsKey(name)) || (this.Get(name) == null);
        }

        /// <summary>
        /// 获取表字段
        /// </summary>
        private ITableField GetTableField(string key)
        {
            // The constructor treats a null result as an unknown key and skips that pair.
            return  _myType.GetTableField(key, ObfuscateType);
        }

        /// <summary>
        /// 去除系统属性
        /// </summary>
        public void RemoveSysFields()
        {
            foreach (var name in _sys_fields)
            {
                // Each system name goes through base.FormatName so that it matches the name format
                // passed to the base constructor (StringFormatType.Lower by default). Names that
                // are not present are skipped.
                var formatName = base.FormatName(name);
                if (base.ContainsKey(formatName))
                {
                    this.Remove(formatName);
                }
            }
        }
        #endregion

        public IOperation ConvertToObject(ObjectStateType objectState)
        {
            // Checked before building, so an abstract type, or one with no parameterless
            // constructor, fails here with the type's full name in the message.
            if (!_myType.HasNoParametersConstructor())
            {
                throw new System.Exception(string.Format("Class {0} is abstract type od has no constructors without any prameters.",_myType.Owner.FullName));
            }

            // This object is both the data source the new instance is filled from and, through
            // SetStub, the stub the instance keeps. SetState applies the requested state after the
            // values are filled.
            var result = (IOperation)ObjectBuilder.CreateObject(_myType.Owner, this);
            result.SetState(objectState);
            result.SetStub(this);
            return result;
        }
    }
}
