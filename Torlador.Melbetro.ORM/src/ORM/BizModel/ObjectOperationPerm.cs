/*
 * Collects values for chosen properties of one entity type, checking each name against that type's
 * ORM metadata, where an unknown name throws. Values are kept in a PropertyValueCollection keyed
 * by table field, and the indexer routes to SetValue and GetValue. Save hands the collected values
 * to ObjectBuilder.CreateObject together with the type's Owner.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.ClassModel;

using System.Reflection;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.ORM.DBSchema;

namespace Torlador.Melbetro.ORM.BizModel;
using Exception = System.Exception;

/// <summary>
/// 对象操作授权，用于授权对特定字段进行访问控制，如果该字段不被授权将禁止获取和保存。一般用于实体外部对属性进行访问控制的操作。
/// </summary>
public class ObjectOperationPerm
{
    private IMyType _myType;

    public IMyType MyType
    {
        get
        {
            return _myType;
        }
    }


    public object this[string key]
    {
        get
        {
            return GetValue(key);
        }
        set
        {
            SetValue(key, value);
        }
    }

    /// <summary>
    /// Has only a private setter; the constructor assigns it an empty collection.
    /// </summary>
    public PropertyValueCollection ValueCollection { get; private set; }


    public ObjectOperationPerm(Type type)
    {
        _myType = Torlador.Melbetro.ORM.MyType.GetType(type, false);
        // The collection is bound to the same metadata the name checks use, and starts empty.
        ValueCollection = new PropertyValueCollection(_myType);
    }

    public void SetValue(string propertyName, object value)
    {
        var field = _myType.GetTableField(propertyName);
        if (field == null)
        {
            throw new Exception(string.Format("属性{0}不存在。", propertyName));
        }
        // Add receives the resolved field, not the raw property name.
        ValueCollection.Add(field, value);
    }

    public object GetValue(string propertyName)
    {
        var field = _myType.GetTableField(propertyName);
        if (field == null)
        {
            throw new Exception(string.Format("属性{0}不存在。", propertyName));
        }

        // The column alias is checked through ContainsKey, which validates it as a property name
        // and upper-cases it before looking it up.
        if (ContainsKey(field.ColumnAlias))
        {
            return ValueCollection[field.ColumnAlias];
        }

        // An unset property reads as null, the same result as a property set to null.
        return null;
    }

    public bool IsNull(string propertyName)
    {
        var field = _myType.GetTableField(propertyName);
        if (field == null)
        {
            throw new Exception(string.Format("属性{0}不存在。", propertyName));
        }

        // Asks the collection directly by field, without the ContainsKey check that GetValue uses.
        return ValueCollection.GetValue(field) is null;
    }


    public bool ContainsKey(string propertyName)
    {
        var property = _myType.GetProperty(propertyName, true);
        if (property == null)
        {
            throw new Exception(string.Format("属性{0}不存在。", propertyName));
        }
        return ValueCollection.ContainsKey(propertyName.ToUpper());
    }

    public bool Remove(string propertyName)
    {
        var property = _myType.GetProperty(propertyName, true);
        if (property == null)
        {
            throw new Exception(string.Format("属性{0}不存在。", propertyName));
        }
        return ValueCollection.Remove(propertyName);
    }
    public void Save()
    {
        // The created object is cast to IOperation, which throws if it does not implement it, and
        // is then discarded.
        _ = (IOperation)ObjectBuilder.CreateObject(this.MyType.Owner, ValueCollection);
    }
}
