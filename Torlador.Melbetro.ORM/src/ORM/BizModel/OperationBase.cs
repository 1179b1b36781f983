/*
 * Provides the shared base for ORM business objects, with the type's mapping metadata loaded once
 * per instance in the constructor. That metadata gives the property-to-column links that drive
 * reading, writing, change detection, binary serialization and JSON export. A stub holds the
 * values as loaded from storage, and the state flags record whether the object exists there.
 * Change detection compares current property values with that stub, so SetStub and an Exist state
 * must be in place before ToChangedPVCollection can report only real edits. Failed writes and
 * unknown fields go through an exception hook instead of being thrown directly.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Runtime.Serialization;

using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Containers;

namespace Torlador.Melbetro.ORM.BizModel
{
    /// <summary>
    /// 实例的基类
    /// </summary>
    [Serializable]
    public abstract class OperationBase : MarshalByRefObject, IOperation, ISerializable
    {
        /// <summary>
        /// Values as loaded, for example from a DataRow; it is the baseline that
        /// GetPropertyStubValue and ContainsKeyInStub read, and it stays null until SetStub is
        /// called.
        /// </summary>
        private IPropertyValueCollection _stub;
        /// <summary>
        /// Flag set combined with bitwise OR and tested with masks; see HasState and SetState for
        /// how Exist persists.
        /// </summary>
        private ObjectStateType _state;
        /// <summary>
        /// Mapping metadata for the runtime type, set in both constructors and read by nearly every
        /// method, so it must never be null after construction.
        /// </summary>
        private IMyType _myType;

        public abstract void LogicDelete();

        /// <summary>
        /// The node text is the title value, so it is empty when the mapped title property is null.
        /// </summary>
        string IXmlNode.Text
        {
            get
            {
                return GetTitle();
            }
        }

        /// <summary>
        /// The node key is the same string GetKey returns.
        /// </summary>
        string IXmlNode.Key
        {
            get
            {
                return GetKey();
            }
        }


        /// <summary>
        /// 基类构造函数
        /// </summary>
        protected OperationBase()
        {
            // The lookup uses the derived runtime type, so each subclass needs its own registered
            // metadata or construction fails.
            _myType = MyType.GetType(this.GetType(), false);
            if (_myType == null)
            {
                throw new System.Exception("未获取到类型" + this.GetType().FullName + "的MyType信息");
            }
        }

        /// <summary>
        /// 基类构造函数
        /// </summary>
        protected OperationBase(SerializationInfo info, StreamingContext context)
        {
            // The metadata must be loaded before SetObjectData runs, because that method
            // enumerates properties through _myType.
            _myType = MyType.GetType(this.GetType(), false);
            if (_myType == null)
            {
                throw new System.Exception("未获取到类型" + this.GetType().FullName + "的MyType信息");
            }
            this.SetObjectData(info, context);
        }

        /// <summary>
        /// 判定对象是否拥有指定状态
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public bool HasState(ObjectStateType state)
        {
            // Normal is matched only by exact equality; every other value is a mask test, so
            // HasState(Delete) is true when _state is Exist|Delete.
            if (state == ObjectStateType.Normal)
            {
                return (_state == ObjectStateType.Normal);
            }
            else
            {
                return (_state & state) == state;
            }
        }

        public virtual void AddState(ObjectStateType state)
        {
            SetState(_state | state);
        }

        public virtual void SetState(ObjectStateType state)
        {
            // Delete and Exist both need a non-empty key, so an object whose key property is null
            // or "" cannot be marked as stored or deleted.
            if ((state & ObjectStateType.Delete) == ObjectStateType.Delete || (state & ObjectStateType.Exist) == ObjectStateType.Exist)
            {
                if (string.IsNullOrEmpty(GetKey()))
                {
                    throw new System.Exception("主键未空时，对象状态不可设置为：Delete、Exist。");
                }
            }
            //将已存在的对象变成正常对象时 不更新状态
            if ((_state & ObjectStateType.Exist) == ObjectStateType.Exist)
            {
                _state = state | ObjectStateType.Exist;
            }
            else
            {
                _state = state;
            }
        }

        public virtual long GetId()
        {
            return _myType.GetIdValue(this);
        }

        public virtual string GetKey()
        {
            // A null key value becomes "", which is what the key check in SetState tests for.
            var result = _myType.GetKeyValue(this);
            if (result != null)
            {
                return result.ToString();
            }
            else
            {
                return "";
            }
        }

        public virtual string GetTitle()
        {
            var result = _myType.GetTitleValue(this);
            if (result != null)
            {
                return result.ToString();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// 获取项目代码（多项目支持时 用项目代码进行实例分组）
        /// </summary>
        /// <returns></returns>
        public virtual string GetProjectId()
        {
            // Comes from the shared services container, so every instance returns the same value
            // unless a subclass overrides it.
            return ServicesContainer.ProjectId;
        }

        /// <summary>
        /// 设置存根 
        /// </summary>
        /// <param name="v"></param>
        public virtual void SetStub(IPropertyValueCollection v)
        {
            _stub = v;
        }

        /// <summary>
        /// 设置存根
        /// </summary>
        /// <param name="row"></param>
        public virtual void SetStub(DataRow row)
        {
            // Wraps the row with this type's metadata so stub lookups can use table fields as
            // keys.
            _stub = new PropertyValueRow(_myType, row);
        }

        public IPropertyValueCollection GetStub()
        {
            return _stub;
        }

        /// <summary>
        /// Returns three outcomes: Unknown when no stub has been set, NotExists when the stub lacks
        /// the property's mapped column, and Exists otherwise.
        /// </summary>
        public ColumnExistState ContainsKeyInStub(PropertyInfo property)
        {
            if (_stub == null)
            {
                return ColumnExistState.Unknown; ;
            }
            if (!_stub.ContainsKey(_myType.GetTableField(property.Name, NameObfuscateType.None)))
            {
                return ColumnExistState.NotExists;
            }
            return ColumnExistState.Exists;
        }

        public object GetPropertyStubValue(PropertyInfo property)
        {
            var stub = GetStub();
            // Only stored objects have a meaningful original value; for a new object this returns
            // null, so every non-null property then counts as changed.
            if (HasState(ObjectStateType.Exist) && stub != null)
            {
                return stub.GetValue(_myType.GetTableField(property.Name, NameObfuscateType.None));
            }
            return null;
        }

        public object GetPropertyValue(string name)
        {
            return _myType.GetProperty(name,true).GetValue(this, null);
        }

        /// <summary>
        /// 设置属性值
        /// </summary>
        /// <param name="name">字段的属性名称</param>
        /// <param name="value">值</param>
        /// 
        public void SetPropertyValue(string name, object value)
        {
            // Properties that are unmapped or read-only are skipped silently rather than reported.
            PropertyInfo property = _myType.GetProperty(name, true);
            if(property == null || !property.CanWrite)
            {
                return;
            } 
            // A null aimed at a string, int or long becomes "" or 0, so loading a DBNull-free null
            // into these types yields their empty value.
            if (value == null)
            {
                if (property.PropertyType == typeof(string))
                {
                    value = "";
                }
                if (property.PropertyType == typeof(int))
                {
                    value = 0;
                }
                if (property.PropertyType == typeof(long))
                {
                    value = 0;
                }
            }
            object ptyValue = null;
            if (value != null)
            {
                ptyValue = value.ConvertTo(property.PropertyType);
            }
            else
            {
                // Other property types that receive null are reported through the hook with code
                // S3106, and the set still goes ahead with null.
                ExceptionHook<MetaCodes> hook = new ExceptionHook<MetaCodes>(MetaCodes.S3106, new string[] { _myType.Owner.FullName, property.Name });
                hook.Submit(Torlador.Melbetro.Exception.OperationType.CommitAndError);
            }

            try
            {
                // Only exceptions thrown by the setter are caught here and reported as S3999;
                // errors from ConvertTo above are not caught by this block.
                property.SetValue(this, ptyValue, BindingFlags.SetProperty, null, null, null);
            }
            catch (System.Exception ex)
            {
                ExceptionHook<MetaCodes> hook = new ExceptionHook<MetaCodes>(MetaCodes.S3999, new string[] { _myType.Owner.FullName, property.Name, ex.ToString() });
                hook.Submit(Torlador.Melbetro.Exception.OperationType.CommitAndError);
            }
        }

        /// <summary>
        /// 由一个实例复制成另一个实例
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // MemberwiseClone is a shallow copy, so the clone shares the same stub and metadata
            // objects and starts with the same state flags.
            return this.MemberwiseClone();
        }

        public IPropertyValueCollection ToPVCollection()
        {
            PropertyValueCollection result = new PropertyValueCollection(_myType);
            foreach (PropertyInfo property in _myType.GetAllProperties())
            {
                ITableField tableField = _myType.GetTableField(property.Name, NameObfuscateType.None);
                // Unmapped, redundant and absent columns are left out, matching the filter used by
                // serialization and JSON export.
                if (tableField == null || tableField.IsRedundance || tableField.ColumnExist == ColumnExistState.NotExists)
                {
                    continue;
                }
                object propertyValue = property.GetValue(this, null);
                if(property.PropertyType == typeof(DateTime)  && tableField.DataType == BaseDataType.DateTime)
                {
                    // A DateTime mapped to a DateTime column is turned into a string when the
                    // property carries a format attribute, so the collection then holds text in
                    // that format.
                    DateTimeFormatAttribute? dateTimeFormatAttribute = property.GetCustomAttribute<DateTimeFormatAttribute>();
                    if(dateTimeFormatAttribute != null)
                    {
                        propertyValue = ((DateTime)propertyValue).ToString(dateTimeFormatAttribute.FormatString);
                    } 
                }
                // Null values and values whose text is empty are dropped, so a string property
                // holding "" never appears in the result.
                if (propertyValue != null && !string.IsNullOrEmpty(propertyValue.ToString()))
                {
                    result.Add(property.Name, propertyValue);
                }
            }
            return result;
        }

        // 获取变化过的属性值集合
        public IPropertyValueCollection ToChangedPVCollection(params string[] propertiesName)
        {
            PropertyValueCollection result = new PropertyValueCollection(_myType);
            PropertyInfo[] properties = _myType.GetAllProperties();
            // Passing property names limits the check to those properties; with no names every
            // mapped property is checked.
            if (propertiesName.Length > 0)
            {
                properties = properties.Where(p => propertiesName.Contains(p.Name)).ToArray();
            }
            foreach (PropertyInfo property in properties)
            {
                ITableField tableField = _myType.GetTableField(property.Name, NameObfuscateType.None);
                if (tableField == null || tableField.IsRedundance)
                {
                    continue;
                }
                // A column known to be absent from the stub is skipped, but an Unknown result (no
                // stub) still lets the property through.
                if (ContainsKeyInStub(property) == ColumnExistState.NotExists)
                {
                    continue;
                }
                object newValue = property.GetValue(this, null);
                object? oldValue = GetPropertyStubValue(property);
                // Null, DBNull and a DBNull old value paired with a null new value are all treated
                // as no change.
                if (oldValue == null && newValue == null)
                {
                    continue;
                }
                if (oldValue == DBNull.Value && newValue == DBNull.Value)
                {
                    continue;
                }
                else if(oldValue == DBNull.Value && newValue == null)
                {
                    continue;
                }
                // Values are compared by their text, so an old 5 read from the database as long
                // and a new int 5 are treated as equal.
                if (oldValue != null && newValue != null && oldValue.ToString() == newValue.ToString())
                {
                    continue;
                }
                // DateTime.MinValue is treated as unset and never reported as a change.
                if (property.PropertyType == typeof(DateTime) && (DateTime)newValue == DateTime.MinValue)
                {
                    continue;
                }
                if (oldValue != newValue)
                {
                    result.Add(property.Name, newValue);
                }

            }
            return result;
        }

        /// <summary>
        /// 为对象实例设置ValueCollection
        /// </summary>
        /// <param name="valueCollection"></param>
        public void SetChangePVCollection(IPropertyValueCollection valueCollection)
        {
            // Keys are read as property names and looked up through the same metadata as the other
            // methods.
            if (valueCollection == null)
            {
                throw new ArgumentNullException("valueCollection");
            }
            TableSchema tableScheam = _myType.GetTableSchema(false) as TableSchema;
            if (tableScheam == null)
            {
                throw new System.Exception("未获取到类型" + this.GetType().FullName + "的TableScheam信息");
            }

            foreach (object key in valueCollection.Keys)
            {
                string propertyName = key.ToString();
                ITableField tableField = _myType.GetTableField(propertyName, NameObfuscateType.None);
                if (tableField == null)
                {
                    // An unknown key is reported through the hook with UpdateObjectFieldNotExists,
                    // and the loop moves on to the remaining keys.
                    ExceptionHook<MetaCodes> hook = new ExceptionHook<MetaCodes>(MetaCodes.UpdateObjectFieldNotExists, new string[] { tableScheam.Owner.Owner.FullName, key.ToString() });
                    hook.Submit(Torlador.Melbetro.Exception.OperationType.CommitAndError);
                    continue;
                }
                // The key and id fields are never overwritten from incoming values, so an update
                // cannot change the object's identity.
                if (tableScheam.KeyField == tableField || tableScheam.IdField == tableField)
                {
                    continue;
                }
                if (tableField.IsRedundance)
                {
                    continue;
                }
                object newValue = valueCollection.GetValue(tableField) as object;
                if (GetPropertyValue(propertyName) != newValue)
                {
                    // The write goes through SetPropertyValue, so null handling, type conversion
                    // and error reporting apply to each incoming value.
                    SetPropertyValue(tableField.ColumnAlias, newValue);
                }
            }
        }


        /// <summary>
        /// 将类型的属性值，序列化到SerializationInfo
        /// 序列化实例
        /// </summary>       
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes one entry per mapped, present, non-redundant property under its property
            // name, the same filter SetObjectData reads with.
            PropertyInfo[] propertyInfos = _myType.GetAllProperties();

            foreach (PropertyInfo property in propertyInfos)
            {
                ITableField tableField = _myType.GetTableField(property.Name, NameObfuscateType.None);
                if (tableField == null || tableField.ColumnExist == ColumnExistState.NotExists || tableField.IsRedundance)
                {
                    continue;
                }
                if (_myType.IsDebug)
                {
                    Console.WriteLine(string.Format("get property name:{0},value:{1}", property.Name, property.GetValue(this, null)));
                }
                info.AddValue(property.Name, property.GetValue(this, null));
            }
        }


        /// <summary>
        /// 由内存流反序列化生成一个类的实例
        /// </summary>        
        public void SetObjectData(SerializationInfo info, StreamingContext context)
        {
            PropertyInfo[] propertyInfos = _myType.GetAllProperties();

            string exMsg = "";
            foreach (PropertyInfo property in propertyInfos)
            {
                ITableField tableField = _myType.GetTableField(property.Name, NameObfuscateType.None);
                if (tableField == null || tableField.ColumnExist == ColumnExistState.NotExists || tableField.IsRedundance)
                {
                    continue;
                }
                // Read-only properties are not restored even if the serialized data contains them.
                if (property.CanWrite)
                {
                    if (_myType.IsDebug)
                    {
                        Console.WriteLine(string.Format("set property name:{0},value:{1}", property.Name, property.GetValue(this, null)));
                    }
                    object? value = null;
                    // A missing or mismatched entry leaves value null, which SetPropertyValue
                    // turns into "" or 0 for string, int and long.
                    try
                    {
                        value = info.GetValue(property.Name, property.PropertyType);
                    }
                    catch (SerializationException ex)
                    {
                        // Messages are collected rather than thrown at once, so all other
                        // properties are still restored before the combined error is raised.
                        exMsg += "对象属性不一致：" + ex.Message + "\r\n";
                    }
                    SetPropertyValue(property.Name, value);
                }
            }
            if (!string.IsNullOrEmpty(exMsg))
            {
                throw new System.Exception(exMsg);
            }
        }


        /// <summary>
        /// 对象的Json序列化 当混淆模式为机器模式或有名称的混淆模式时可用于动态查询
        /// </summary>
        /// <param name="obfuscateType"></param>
        /// <returns></returns>
        public JsonObject ToJson(NameObfuscateType obfuscateType)
        {
            JsonObject result = new JsonObject();
            foreach (PropertyInfo property in _myType.GetAllProperties())
            {
                ITableField tableField = _myType.GetTableField(property.Name, NameObfuscateType.None);
                // Encrypted and secret fields are kept out of the JSON, in addition to the fields
                // the other exports skip.
                if (tableField == null || 
                    tableField.ColumnExist == ColumnExistState.NotExists || 
                    tableField.IsRedundance ||
                    tableField.IsEncrypted || 
                    tableField.IsSecret)//是否可在jsonString中反射，密文属性不在jsonString中反射
                {
                    continue;
                }
                if (_myType.IsDebug)
                {
                    Console.WriteLine(string.Format("get property name:{0},value:{1}", property.Name, property.GetValue(this, null)));
                }
                switch (obfuscateType)
                {
                    case NameObfuscateType.HashCode:
                        result.Add(tableField.HashCode, property.GetValue(this, null)); 
                        break;
                    case NameObfuscateType.ShortCode:
                        result.Add(tableField.ShortCode, property.GetValue(this, null));
                        break;
                    case NameObfuscateType.IndexCode:
                        result.Add(tableField.IndexCode, property.GetValue(this, null));
                        break;
                    case NameObfuscateType.DynamicCode:
                        result.Add(tableField.DynamicCode, property.GetValue(this, null));
                        break;
                    default:
                        result.Add(property.Name, property.GetValue(this, null));
                        break;
                }
            }
            return result;
        }

        public string ToJsonString()
        { 
            // Passing the runtime type makes the serializer include the derived class's
            // properties, not only those declared on this base.
            return JsonSerializer.Serialize(this,this.GetType());
        }
 

        // the older name the System.Web layer's (001) models call
        protected string GetInternalIP() => GetInternalIp();

        // the older form the DB job scheduler's (015, built in 001) models call: a service of the registry
        protected IService GetService(Type type) => Containers.ServicesContainer.GetService(type);

        /// <summary>
        /// Returns the first address from SysMonitor.GetInternalIp(false); the older-named wrappers
        /// above delegate here.
        /// </summary>
        protected string GetInternalIp()
        {
            return SysMonitor.GetInternalIp(false)[0];
        }       

    }


    /// <summary>
    /// Carries the property, the value and the error text for a failed property write; the private
    /// setters make it read-only after construction.
    /// </summary>
    public class SetPropertyValueErrorEventArgs : EventArgs
    {
        private PropertyInfo _property;
        private object _value;
        private string _errorMsg = "";

        public PropertyInfo Property
        {
            get { return _property; }
            private set { _property = value; }
        }

        public object Value
        {
            get { return _value; }
            private set { _value = value; }
        }

        public string ErrorMsg
        {
            get { return _errorMsg; }
            private set { _errorMsg = value; }
        }


        public SetPropertyValueErrorEventArgs(PropertyInfo property, object value, string errorMsg)
        {
            this.Property = property;
            this.Value = value;
            this.ErrorMsg = errorMsg;
        }


    }
}
