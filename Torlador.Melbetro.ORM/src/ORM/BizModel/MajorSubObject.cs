/*
 * Pairs one major object of type T1 with an ordered list of sub objects of type T2. AddSubs calls
 * the OnAddSubObject hook for each sub before storing it, so subclasses can link the sub to the
 * major. Delete sends the subs and then the major through one session transaction, each handled by
 * the given or table-default DeleteType. The non-generic IMajorSubObjects members convert to and
 * from T1/T2 by array copies, and key, project id and XML values come from the major.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.Relations;

namespace Torlador.Melbetro.ORM.BizModel;

/// <summary>
/// 主从关系对象
/// </summary>
/// <typeparam name="T1"></typeparam>
/// <typeparam name="T2"></typeparam>
public abstract class MajorSubObject<T1, T2> : OperationBase, IMajorSubObject<T1, T2>, IMajorSubObjects, IOperation
    where T1 : class, IBizObject, IOperation, IXmlNode, new()
    where T2 : class, IBizObject, IOperation, IXmlNode, new()
{
    #region Properties
    private T1 _major;

    private IDBSession _session;
    private IDataOwner _owner;

    /// <summary>
    /// 主对象类型
    /// </summary>
    public Type MajorType
    {
        get { return typeof(T1); }
    }

    /// <summary>
    /// 子对象类型
    /// </summary>
    public Type SubType
    {
        get { return typeof(T2); }
    }


    /// <summary>
    /// 获取Major对象。
    /// </summary>
    /// <returns></returns>
    public T1 GetMajor()
    {
        return _major;
    }

    /// <summary>
    /// 获取子对象集合。
    /// </summary>
    /// <returns></returns>
    public T2[] GetSubList()
    {
        // Returns a copy, so callers changing the array do not change the internal list.
        return _subList.ToArray();
    }
    private List<T2> _subList = new List<T2>();
    #endregion


    /// <summary>
    /// 主从关系对象构造函数
    /// </summary>
    /// <param name="dBSession">数据会话</param>
    public MajorSubObject(IDBSession dBSession)
    {
        _session = dBSession;
        // This default T1 is replaced when the three-argument constructor chains here.
        _major = new T1();
    }

    /// <summary>
    /// 主从关系对象构造函数
    /// </summary>
    /// <param name="dBSession">数据会话</param>
    /// <param name="obj">主对象</param>
    /// <param name="list">从属列表</param>
    public MajorSubObject(IDBSession dBSession, T1 obj, params T2[] list)
        : this(dBSession)
    {
        _major = obj;
        // A null list leaves the sub list empty. Null entries inside a non-null list are added as
        // they are.
        if (list != null)
        {
            _subList.AddRange(list);
        }

    }

    /// <summary>
    /// 添加子对象
    /// </summary>
    /// <param name="list"></param>
    public void AddSubs(params T2[] list)
    {
        foreach (var sub in list)
        {
            // The hook runs before the add, so the sub is not yet in the list while OnAddSubObject
            // executes. A null list argument throws NullReferenceException in the foreach.
            OnAddSubObject(_major, sub);
            _subList.Add(sub);
        }
    }

    public void ClearSubs()
    {
        _subList.Clear();
    }

    /// <summary>
    /// 添加子对象后事件
    /// </summary>
    /// <param name="obj">主对象</param>
    /// <param name="sub">子对象</param>
    protected virtual void OnAddSubObject(T1 obj, T2 sub)
    {
        
    }

    
    /// <summary>
    /// 保存主子对象
    /// </summary>
    public void Save()
    {
        _session.BeginTransaction("MajorSubObject Save");
        _session.CommitTransaction();
    }


    /// <summary>
    /// 删除主子对象
    /// </summary>
    public void Delete(DeleteType type = DeleteType.Logic)
    {
        var table = MyType.GetType<T1>(false).GetTableSchema();
        var table2 = MyType.GetType<T2>(false).GetTableSchema();
        // Each object goes as the type says: None takes its table's default, as MyType's deletes
        // do; Shift removes the row; Logic marks the object deleted and writes its changed values.
        void DeleteOne(TableSchema schema, IBizObject obj)
        {
            // The switch has no default branch, so any other resulting value, including a table
            // default of None, leaves the object untouched.
            switch (type == DeleteType.None ? schema.Table.DefaultDeleteType : type)
            {
                case DeleteType.Shift:
                    _session.Delete(_owner, schema, obj.GetKey());
                    break;
                case DeleteType.Logic:
                    // LogicDelete runs before ToChangedPVCollection, so the decremented Flag is
                    // set when the changed values are gathered.
                    obj.LogicDelete();
                    _session.Update(_owner, schema, obj.ToChangedPVCollection(), obj.GetKey());
                    break;
            }
        }
        _session.BeginTransaction("MajorSubObject Delete");
        // Subs are handled before the major, so child rows go before their parent row within the
        // same transaction.
        foreach (IBizObject subBiz in GetSubList())
        {
            DeleteOne(table2, subBiz);
        }

        DeleteOne(table, GetMajor());
        _session.CommitTransaction();
    }

    #region IMajorSubObjects Members
    Type IMajorSubObjects.MajorType
    {
        get
        {
            return MajorType;
        }
    }

    Type IMajorSubObjects.SubType
    {
        get
        {
            return SubType;
        }
    }

    T3 IMajorSubObjects.GetMajor<T3>()
    {
        // Returns null instead of throwing when the major is not a T3.
        return GetMajor() as T3;
    }

    T4[] IMajorSubObjects.GetSubList<T4>()
    {
        T2[] iList = _subList.ToArray();
        // Array.CopyTo throws if a sub cannot be stored as T4. The result has one slot per sub, in
        // list order.
        T4[] o = new T4[_subList.Count];
        iList.CopyTo(o, 0);
        return o;
    }

    void IMajorSubObjects.AddSubs<T4>(params T4[] list)
    {
        T2[] o = new T2[list.Length];
        // Copies into a T2 array, throwing if an element is not a T2, then goes through AddSubs so
        // the hook still runs for each sub.
        list.CopyTo(o, 0);
        AddSubs(o);
    }

    void IMajorSubObjects.ClearSubs()
    {
        ClearSubs();
    }
    #endregion

    #region IXmlNode Members

    /// <summary>
    /// 获取Xml标题
    /// </summary>
    string IXmlNode.Text
    {
        get
        {
            return _major.Text;
        }
    }

    /// <summary>
    /// 获取Xml主键
    /// </summary>
    string IXmlNode.Key
    {
        get
        {
            return _major.Key;
        }
    }
    #endregion

    string IOperation.GetKey()
    {
        return _major.GetKey();
    }

    string IOperation.GetProjectId()
    {
        return _major.GetProjectId();
    }
}
