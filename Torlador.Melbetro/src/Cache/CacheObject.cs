using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Cache;

/// <summary>
/// 缓存对象
/// </summary>
public sealed class CacheObject :IObject,IXmlNode, ICacheObject
{
    /// <summary>
    /// 绝对过期时间
    /// </summary>
    private DateTime _max = new DateTime(2038, 1, 17, 3, 14, 7);
    /// <summary>
    /// 缓存对象键
    /// </summary>
    public string ObjectKey { get; set; }

    /// <summary>
    /// 绝对到期日期
    /// </summary>
    private DateTime _expireAt = new DateTime(2038, 1, 17, 3, 14, 7);
    /// <summary>
    /// 绝对过期时间
    /// </summary>
    public DateTime ExpireAt { get => _expireAt; set => _expireAt = (value > _max ? _max : value); }
    /// <summary>
    /// 相对过期时间
    /// </summary>
    public TimeSpan TimeSpan { get; set; }
    /// <summary>
    /// 持续时间，多少秒
    /// </summary>
    public int Duration => (int)TimeSpan.TotalSeconds;
    /// <summary>
    /// 分组
    /// </summary>
    public string Group { get; set; }

    /// <summary>
    /// 业务数据
    /// </summary>
    private object Data { get; set; }
    /// <summary>
    /// 数据类型
    /// </summary>
    public string DataType { get; set; }
    /// <summary>
    /// 存储主机
    /// </summary>
    public string Host { get; set; }

    /// <summary>
    /// The XML node view shows the stored type name as text and ObjectKey as key; the data itself
    /// is not exposed here.
    /// </summary>
    string IXmlNode.Text => this.DataType;
    string IXmlNode.Key => this.ObjectKey;

    /// <summary>
    /// 缓存描述
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 实例化缓存对象
    /// </summary>
    public CacheObject()
    { }

    /// <summary>
    /// 通过相对过期时间构建对象
    /// </summary>
    /// <param name="group">分组</param>
    /// <param name="key">键值</param>
    /// <param name="data">缓存数据</param>
    /// <param name="expireAt">绝对过期时间</param>
    /// <param name="description">缓存信息描述</param>
    public CacheObject(string group, string key, object data, DateTime expireAt, string description = "")
    {
        // Group and key must both be non-blank, or ArgumentNullException is thrown.
        if (string.IsNullOrWhiteSpace(group) || string.IsNullOrEmpty(group))
        {
            throw new ArgumentNullException(nameof(group), "CacheObject的构造方法参数");
        }
        if (string.IsNullOrWhiteSpace(key) || string.IsNullOrEmpty(key))
        {
            throw new ArgumentNullException(nameof(key), "CacheObject的构造方法参数");
        }
        this.Group = group;
        this.ObjectKey = key;
        this.Data = data;
        // Data must not be null, because its runtime type name is read here.
        this.DataType = data.GetType().FullName!;
        // A zero TimeSpan marks an entry built from an absolute time, and Duration then reads 0.
        this.TimeSpan = TimeSpan.Zero;
        // Goes through the setter, so a time later than _max is clamped to _max.
        this.ExpireAt = expireAt;
        this.Host = GetInternalIP();
        this.Description = description;
    }

    /// <summary>
    /// 通过绝对过期时间构建缓存对象
    /// </summary>
    /// <param name="group">分组</param>
    /// <param name="key">键值</param>
    /// <param name="data">缓存数据</param>
    /// <param name="timeSpan">过期时间，支持相对和绝对时间</param>
    /// <param name="description">缓存信息描述</param>
    public CacheObject(string group, string key, object data, TimeSpan timeSpan, string description = "")
    {
        if (string.IsNullOrWhiteSpace(group) || string.IsNullOrEmpty(group))
        {
            throw new ArgumentNullException(nameof(group), "CacheObject的构造方法参数");
        }
        if (string.IsNullOrWhiteSpace(key) || string.IsNullOrEmpty(key))
        {
            throw new ArgumentNullException(nameof(key), "CacheObject的构造方法参数");
        }
        this.Group = group;
        this.ObjectKey = key;
        this.Data = data;
        this.DataType = data.GetType().FullName!;
        this.TimeSpan = timeSpan;
        // Expiry counts from local time at construction; a 30-minute span created at 10:00 expires
        // at 10:30. A span past DateTime.MaxValue makes Add throw, and one past _max is clamped.
        this.ExpireAt = DateTime.Now.Add(this.TimeSpan);
        this.Host = GetInternalIP();
        this.Description = description;
    }
    /// <summary>
    /// 内部IP地址
    /// </summary>
    /// <returns></returns>
    private string GetInternalIP()
    {
        // Uses the first address returned by SysMonitor.GetInternalIp.
        return SysMonitor.GetInternalIp()[0];
    }
    /// <summary>
    /// 获取存储数据
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="checkType">是否检查类型</param>
    /// <returns></returns>
    public T? GetData<T>(bool checkType = false)
    {
        if (checkType)
        {
            // Only full type names are compared. Without checkType, a mismatched T makes the cast
            // throw.
            if (typeof(T).FullName != this.DataType)
            {
                return default(T);
            }
        }
        return ((T)this.Data);
    }
    /// <summary>
    /// 获取存储数据
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="data">存储数据</param>
    /// <param name="checkType">是否检查类型</param>
    /// <returns></returns>
    public bool TryGetData<T>(out T? data, bool checkType = false)
    {
        if (checkType)
        {
            if (typeof(T).FullName != this.DataType)
            {
                data = default(T);
                return false;
            }
        }
        // Without checkType this still returns true, and a wrong T throws instead of returning
        // false.
        data = ((T)this.Data);
        return true;
    }

    /// <summary>
    /// 设置缓存数据
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="data"></param>
    public void SetData<T>(T? data)
    {
        // Null data has no runtime type, so the declared T supplies the type name.
        this.DataType = data == null ? typeof(T).FullName! : data.GetType().FullName!;
        this.Data = data!;
    }
}
