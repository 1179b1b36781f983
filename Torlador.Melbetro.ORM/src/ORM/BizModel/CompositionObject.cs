/*
 * Treats one major object of type T and any number of extra IObject instances as a single unit. It
 * keeps them in the parallel arrays Values and Types, where index 0 is always the major. Key,
 * project id and XML text all come from the major. Delete wraps per-object deletes in one session
 * transaction, removing each object by its key from the table of its own runtime type.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.Relations;

namespace Torlador.Melbetro.ORM.BizModel;

/// <summary>
/// 组合实体类，以某一个对象为主，组合多个对象。
/// </summary>
public abstract class CompositionObject<T> : OperationBase, ICompositionObjects, IOperation where T : class, IBizObject, IOperation, IXmlNode, new()
{
    #region Properties
    /// <summary>
    /// Set only by the session constructor. The (major, values) constructor leaves it null.
    /// </summary>
    private IDBSession _seesion;
    private IDataOwner _owner;

    /// <summary>
    /// 组合对象的主对象类型
    /// </summary>
    public Type MajorType
    {
        get { return typeof(T); }
    }
    private T _major;

    /// <summary>
    /// 主对象
    /// </summary>
    public T Major
    {
        get
        {
            return _major;
        }
        private set
        {
            _major = value;
        }
    }
    IObject ICompositionObjects.Major
    {
        get
        {
            return Major;
        }
    }
    private Type[] _types;
    /// <summary>
    /// 类型列表
    /// </summary>
    public Type[] Types
    {
        get
        {
            return _types;
        }
        set
        {
            _types = value;
        }
    }
    private IObject[] _values;
    /// <summary>
    /// 对象列表
    /// </summary>
    public IObject[] Values
    {
        get
        {
            return _values;
        }
        private set
        {
            _values = value;
        }
    }
    #endregion

    /// <summary>
    /// 组合实体构造函数
    /// </summary>
    /// <param name="dBSession">数据会话</param>
    protected CompositionObject(IDBSession dBSession)
    {
        _seesion = dBSession;
        // A fresh T becomes the major, then SetValues() with no arguments builds one-slot arrays
        // holding just that major.
        _major = new T();
        SetValues();
    }

    /// <summary>
    /// 组合实体构造函数
    /// </summary>
    /// <param name="major">实体主对象</param>
    /// <param name="values">其余对象</param>
    public CompositionObject(T major, params IObject[] values)
    {
        _major = major;
        SetValues(values);
    }

    /// <summary>
    /// 设置值
    /// </summary>
    /// <param name="values"></param>
    public void SetValues(params IObject[] values)
    {
        // A null array and an empty params call both produce one slot, for the major alone.
        if (values == null)
        {
            _values = new IObject[1];
        }
        else
        {
            _values = new IObject[values.Length + 1];
        }

        // Types is sized from _values so the two arrays stay index-aligned.
        _types = new Type[_values.Length];

        int i = 0;
        _values[i] = Major;
        _types[i] = MajorType;
        if (values != null)
        {
            foreach (var value in values)
            {
                // The index advances even for null entries, keeping input positions. Input [a,
                // null, b] gives Values [Major, a, null, b], and the slot for null stays null in
                // both arrays.
                i++;
                if (value != null)
                {
                    _values[i] = value;
                    _types[i] = value.GetType();
                }
            }
        }
    }

    /// <summary>
    /// 保存
    /// </summary>
    public void Save()
    {
        _seesion.BeginTransaction("CompositionObject Save");
        foreach (var composition in _values)
        {
            _ = (IBizObject)composition;
        }

        _seesion.CommitTransaction();
    }

    public void Delete(DeleteType type)
    {
        _seesion.BeginTransaction("CompositionObject Delete");
        foreach (var composition in _values)
        {
            // A value that does not implement IBizObject throws InvalidCastException here. A null
            // slot passes the cast but throws at composition.GetType().
            IBizObject biz = (IBizObject)composition;
            // Each key is deleted against the table schema of its own object's type.
            _seesion.Delete(_owner, MyType.GetType(composition.GetType(), false).GetTableSchema(), biz.GetKey());
        }
        // The commit runs only if every delete in the loop succeeded.
        _seesion.CommitTransaction();
    }


    string IXmlNode.Text
    {
        get
        {
            return _major.Text;
        }
    }

    string IXmlNode.Key
    {
        get
        {
            return _major.Key;
        }
    }

    string IOperation.GetKey()
    {
        return _major.GetKey();
    }

    string IOperation.GetProjectId()
    {
        return _major.GetProjectId();
    }
}
