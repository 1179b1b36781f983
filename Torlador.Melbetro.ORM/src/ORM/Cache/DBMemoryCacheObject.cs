/*
 * Stores one cache entry as an ORM record. ObjectKey, Group and Host identify the entry, ExpireAt
 * and Duration bound its life, and DataStream holds the payload as text. SetData turns a value
 * into text (ToString for value types and strings, JSON otherwise) and passes it through the
 * ISerializeHelper taken from ServicesContainer; GetData and TryGetData reverse the same steps.
 * Data keeps the live object, so GetData can skip decoding while Data holds a T. Failures are
 * submitted to ExceptionHook with a MetaCodes entry, and the code after each submission returns a
 * default value or false.
 */
using System;
using System.Text.Json;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.ORM.Cache
{
    /// <summary>
    /// 缓存记录的抽象类型
    /// </summary>
    [Serializable]
    [ClassModel.Table("数据库缓存", "memory_cache_", "id", "key", NameObfuscateType.None, "", "", DbObjectType.Memory, DeleteType.Shift)]
    [DivisionTableRoute("group", "按组分组")]
    public class DBMemoryCacheObject : BizObjectBase, ICacheObject
    {
        /// <summary>
        /// 缓存键值全名的长度
        /// </summary>
        public const int ObjectKeyMaxLength = 60;

        /// <summary>
        /// 缓存键值全名
        /// </summary>
        [StringType("obj_key", "obj_key", 22, ObjectKeyMaxLength)]
        public string ObjectKey { get; set; }

        /// <summary>
        /// 缓存组
        /// </summary>
        [StringType("group", "group", 24, 50)]
        public string Group { get; set; }
        
        /// <summary>
        /// 数据类型全名称
        /// </summary>
        [StringType("data_type", "类型名称", 0x1a, 200)]
        public string DataType { get; set; }

        /// <summary>
        /// 序列化的数据
        /// </summary>
        [StringType("data", "data", 28, 10000)]
        public string DataStream { get; set; }

        /// <summary>
        /// 绝对过期时间
        /// </summary>
        [IntegerType("expire_at", "绝对过期时间", 30, 13)]
        public DateTime ExpireAt
        {
            get { return _expireAt; }
            // Values later than _max are replaced by _max, so ExpireAt never goes past that
            // ceiling.
            set { _expireAt = value > _max ? _max : value; }
        }
        
        /// <summary>
        /// 过期的绝对秒数
        /// </summary>
        [NumericType("timespan_s", "相对过期时间", 32)]
        public Int32 Duration { get; set; }

        /// <summary>
        /// 时间间隔
        /// </summary>
        [RedundanceProperty("TimeSpan", "时间间隔", 34)]
        public TimeSpan TimeSpan
        {
            // Duration holds whole seconds. Setting a TimeSpan of 90.7 seconds stores 90, and
            // reading gives back exactly 90 seconds, so the fraction is lost.
            get { return new TimeSpan(0, 0, Duration); }
            set { Duration = (Int32)(value.TotalSeconds); }
        }

        /// <summary>
        /// 主机
        /// </summary>
        [StringType("host", "主机", 36, 20)]
        public string Host { get; set; }

        /// <summary>
        /// 文本描述
        /// </summary>
        [StringType("desc", "描述", 38, 100)]
        public string Description { get; set; }
        /// <summary>
        /// _max is the ceiling the ExpireAt setter clamps to. _expireAt starts equal to it, so a
        /// fresh entry reports that ceiling until ExpireAt is set.
        /// </summary>
        private DateTime _max = new DateTime(2038, 01, 17, 3, 14, 7);
        private DateTime _expireAt = new DateTime(2038, 01, 17, 3, 14, 7);
        /// <summary>
        /// 缓存的数据
        /// </summary>
        [RedundanceProperty("ObjectData", "数据", 0x28)]
        public object Data { get; private set; }

        public DBMemoryCacheObject()
        {
            // The key constructor chains here, so both public constructors fill Host from
            // GetInternalIp.
            Host = GetInternalIp();
        }

        public DBMemoryCacheObject(string key) : this()
        {
            ObjectKey = key;
        }

        /// <summary>
        /// This constructor does not chain to the parameterless one, so GetInternalIp is not called
        /// on this path.
        /// </summary>
        protected DBMemoryCacheObject(System.Runtime.Serialization.SerializationInfo info, 
            System.Runtime.Serialization.StreamingContext context) 
            : base(info, context)
        {
        }

        /// <summary>
        /// 序列化对象数据
        /// </summary>
        public void SetData<T>(T data)
        {
            // A null value leaves DataType, Data and DataStream as they were.
            if (data == null)
                return;
            var type = data.GetType();
            // DataType and Data are set before the try block. If serialization then fails, they
            // hold the new value while DataStream keeps its old text.
            DataType = type.FullName;
            Data = data;
            try
            {
                var helper = ServicesContainer.GetService<ISerializeHelper>(new SerializeHelper());
                string json = "";
                // Value types and strings are stored as their ToString text, e.g. 42 becomes "42".
                // GetData and TryGetData apply the same test to the requested type and parse such
                // text with ConvertTo instead of JSON.
                if (type.IsValueType || type == typeof(string))
                {
                    json = data.ToString();
                }
                else
                {
                    json = JsonHelper.GetJsonString(data);

                }
                var text = helper.Serialize(json);
                // 10000 matches the length declared for the data column. Longer text is reported
                // with S4001 but is still assigned.
                if (text.Length > 10000)
                {
                    new ExceptionHook<MetaCodes>(MetaCodes.S4001, new string[] { text.Length.ToString() })
                        .Submit(OperationType.CommitAndError, LogSource.System);
                }
                DataStream = text;
            }
            catch (System.Exception ex)
            {
                // The hook receives the stored DataType and the value's type names, plus the
                // exception text.
                new ExceptionHook<MetaCodes>(MetaCodes.S6001, new string[] { DataType, type.FullName, type.Name, ex.ToString(), })
                    .Submit(OperationType.CommitAndError, LogSource.System);
            }
        }

        /// <summary>
        /// 获取定义的数据类型
        /// </summary>
        public T GetData<T>(bool checkType = false)
        {
            var type = typeof(T);
            if (checkType)
            {
                // With checkType, the requested type's FullName must equal the stored DataType
                // exactly, so asking for a base type or an interface of the stored type fails the
                // check.
                if (type.FullName != DataType)
                {
                    new ExceptionHook<MetaCodes>(MetaCodes.S6004, new string[] { DataType, type.FullName })
                        .Submit(OperationType.CommitAndError, LogSource.System);
                    return default(T);
                }
            }
            // When Data already holds a T, the live object is returned and DataStream is not
            // touched; otherwise DataStream is decoded.
            if (Data != null && Data is T)
            {
                return (T)Data;
            }
            T rtn = default(T);
            // An empty DataStream, with no usable live Data, is reported as S4002 with the
            // ObjectKey.
            if (string.IsNullOrEmpty(DataStream))
            {
                new ExceptionHook<MetaCodes>(MetaCodes.S4002, new string[] { ObjectKey })
                    .Submit(OperationType.CommitAndError, LogSource.System);
                return rtn;
            }
            var helper = ServicesContainer.GetService<ISerializeHelper>(new SerializeHelper());
            try
            {
                
                // Reverses SetData: the helper turns DataStream back into the text that was
                // serialized. ConvertTo, or JSON parsing with the System.Text.Json web defaults
                // (case-insensitive property names), then produces T.
                string json = helper.Deserialize<string>(DataStream)!;
                if (type.IsValueType || type == typeof(string))
                {
                    rtn = json.ConvertTo<T>(default(T));
                }
                else
                {
                    rtn = JsonHelper.FormatJsonString<T>(json, JsonSerializerDefaults.Web);
                }
            }
            catch (System.Exception ex)
            {
                new ExceptionHook<MetaCodes>(MetaCodes.S6002, new string[] { DataType, type.FullName, type.Name, ex.ToString().Replace("'","''")})
                    .Submit(OperationType.CommitAndError, LogSource.System);
            }
            // A decoded value is kept in Data for later calls. For a non-nullable value type T
            // this test is always true, so S4003 is reported only for reference or nullable types.
            if (rtn != null)
                Data = rtn;
            else
                new ExceptionHook<MetaCodes>(MetaCodes.S4003, new string[] { type.FullName, ObjectKey })
                    .Submit(OperationType.CommitAndError, LogSource.System);

            return rtn;
        }


        /// <summary>
        /// 获取定义的数据类型
        /// </summary>
        public bool TryGetData<T>(out T data, bool checkType = false)
        {
            var type = typeof(T);
            if (checkType)
            {
                if (type.FullName != DataType)
                {
                    new ExceptionHook<MetaCodes>(MetaCodes.S6004, new string[] { DataType, type.FullName })
                        .Submit(OperationType.CommitAndError, LogSource.System);
                    data = default(T);
                    return false;
                }
            }
            
            if (string.IsNullOrEmpty(DataStream))
            {
                new ExceptionHook<MetaCodes>(MetaCodes.S4002, new string[] { ObjectKey })
                    .Submit(OperationType.CommitAndError, LogSource.System);
                data = default(T);
                return false;
            }
            var helper = ServicesContainer.GetService<ISerializeHelper>(new SerializeHelper());
            try
            {
                
                string json = helper.Deserialize<string>(DataStream)!;
                if (type.IsValueType || type == typeof(string))
                {
                    data = json.ConvertTo<T>(default(T));
                }
                else
                {
                    data = JsonHelper.FormatJsonString<T>(json, JsonSerializerDefaults.Web);
                }
            }
            catch (System.Exception ex)
            {
                data = default(T);
                new ExceptionHook<MetaCodes>(MetaCodes.S6003, new string[] { DataType, type.FullName, type.Name, ex.ToString().Replace("'","''") })
                    .Submit(OperationType.CommitAndError, LogSource.System);
                return false;
            }
            if (data == null)
                new ExceptionHook<MetaCodes>(MetaCodes.S4003, new string[] { type.FullName, ObjectKey })
                    .Submit(OperationType.CommitAndError, LogSource.System);

            // For a non-nullable value type T this is always true, so a decoded default value
            // still counts as success.
            return data != null;
        }

    }
}
