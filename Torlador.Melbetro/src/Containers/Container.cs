/*
 * Keeps values of type T in a thread-safe dictionary under case-folded string keys, so "abc" and
 * "ABC" name the same entry. Every member that takes a key rejects a null or empty key and
 * upper-cases it with ToUpper before touching the dictionary. The indexer routes through Get and
 * Add, so it follows the same rules. Whether an existing key may be replaced is fixed at
 * construction through IsOver. Disposing disposes each stored value that implements IDisposable.
 */
using System.Collections.Concurrent;
using System.Data;

namespace Torlador.Melbetro.Containers;


/// <summary>
/// 容器基类
/// </summary>
/// <typeparam name="T">容器值类型</typeparam>
public class Container<T> : IDisposable
{
    /// <summary>
    /// 存放值的线程安全字典
    /// </summary>
    private ConcurrentDictionary<string, T> _container = new();

    /// <summary>
    /// A new GUID is made per instance, so two containers with the same Text still have distinct
    /// Key values.
    /// </summary>
    private string _key = Guid.NewGuid().ToString();

    /// <summary>
    /// 获取容器的唯一标识
    /// </summary>
    public string Key => _key;

    /// <summary>
    /// 是否允许值覆盖
    /// </summary>
    public bool IsOver { private set; get; }

    /// <summary>
    /// 获取或设置容器文本描述
    /// </summary>
    public string Text { get; set; }

    /// <summary>
    /// 获取或设置指定键的值
    /// </summary>
    /// <param name="key">键</param>
    public T this[string key]
    {
        // A missing key reads as default(T) rather than throwing; writes go through Add, so with
        // IsOver false, assigning to an existing key throws.
        get => Get(key);
        set => Add(key, value);
    }

    /// <summary>
    /// 创建容器
    /// </summary>
    /// <param name="text">容器文本描述</param>
    /// <param name="over">是否允许值覆盖</param>
    public Container(string text, bool over = true)
    {
        Text = text;
        IsOver = over;
    }

    /// <summary>
    /// 添加一个值
    /// </summary>
    /// <param name="key">键</param>
    /// <param name="obj">值</param>
    public void Add(string key,T obj)
    {
        if (string.IsNullOrEmpty(key))
        {
            throw new ArgumentNullException(nameof(key), "在引用类Rsd.Melbetro.Containers.Container的Add方法时");
        }
        // ContainsKey upper-cases too, so with IsOver false, after Add("abc", x) a call to
        // Add("Abc", y) throws here.
        if (ContainsKey(key))
        {
            if (IsOver)
            {
                _container[key.ToUpper()] = obj;
            }
            else
            {
                throw new System.Exception("键值已存在。该容器键值设置为不允许覆盖。可用通过设置属性IsOver来控制键值是否允许覆盖");
            }
        }
        else
        {
            // The value is stored under the upper-cased key, so GetKeys returns upper-cased keys,
            // not the spelling passed in.
            _container.TryAdd(key.ToUpper(), obj);
        }
    }

    /// <summary>
    /// 获取容器内值的数量
    /// </summary>
    /// <returns>值数量</returns>
    public int Count()
    {
        return _container.Count;
    }

    /// <summary>
    /// 移除指定键的值
    /// </summary>
    /// <param name="key">键</param>
    public void Remove(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            throw new ArgumentNullException(nameof(key), "在引用类Rsd.Melbetro.Containers.Container的Remove方法时");
        }
        T? obj = default;

        // A key that is not present is ignored, and the removed value is discarded.
        _container.Remove(key.ToUpper(), out obj);
    }

    /// <summary>
    /// 获取指定键的值
    /// </summary>
    /// <param name="key">键</param>
    /// <returns>值</returns>
    public T Get(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            throw new ArgumentNullException(nameof(key), "在引用类Rsd.Melbetro.Containers.Container的Get方法时");
        }
        if (_container.ContainsKey(key.ToUpper()))
        {
            return _container[key.ToUpper()];
        }
        else
        {
            return default(T);
        }
    }

    /// <summary>
    /// 获的容器中指定键是否存在
    /// </summary>
    /// <param name="key">键</param>
    /// <returns>真/假</returns>
    public bool ContainsKey(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            throw new ArgumentNullException(nameof(key), "在引用类Rsd.Melbetro.Containers.Container的ContainsKey方法时");
        }
        return _container.ContainsKey(key.ToUpper());
    }

    /// <summary>
    /// 获取容器中所有的键
    /// </summary>
    /// <returns></returns>
    public ICollection<string> GetKeys()
    {
        return _container.Keys;
    }

    /// <summary>
    /// 获取容器中所有的值
    /// </summary>
    /// <returns></returns>
    public ICollection<T> GetValues()
    {
        return _container.Values;
    }

    /// <summary>
    /// 获取信息DataTable
    /// </summary>
    /// <returns></returns>
    public DataTable GetInfo()
    {
        var dt = new DataTable();
        dt.Columns.Add("key");
        dt.Columns.Add("value");

        // Each row holds a stored upper-cased key and its value; an empty container gives a table
        // with both columns and no rows.
        foreach (var item in _container.Keys)
        {
            dt.Rows.Add(item, _container[item]);
        }

        return dt;
    }

    /// <summary>
    /// 该容器生命周期画上句号。该生命周期彻底结束
    /// </summary>
    public void Dispose()
    {
        // Values are copied to an array first so disposal walks a fixed snapshot; the entries
        // remain in the dictionary afterwards.
        var disposeFirstList = new T[_container.Values.Count];

        _container.Values.CopyTo(disposeFirstList,0);

        foreach (T item in disposeFirstList)
        {
            object idispose = item;
            if (idispose is IDisposable)
            {
                ((IDisposable)idispose).Dispose();
            }
        }
    }
}
