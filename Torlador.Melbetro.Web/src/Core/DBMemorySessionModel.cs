/*
 * Represents one cached session as a row of the memory_session table, holding the user, request
 * details, the serving host and an arbitrary payload. The payload lives twice: Data holds the
 * object and DataStream its serialized text, both written by SetData. GetData returns the object
 * if present, otherwise rebuilds it from DataStream and keeps it in Data. Lifetime is stored as
 * whole seconds in Duration, with TimeSpan and ExpireAt derived from it at construction.
 */
using System;
using System.Runtime.Serialization;
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.ModelProvider;

namespace Torlador.Melbetro.Web.Core
{
	/// <summary>
	/// 分布式会话缓存数据库模型
	/// </summary>
	[Serializable]
	[Table("会话数据库缓存", "memory_session", "id", "key", "", DbObjectType.Table)]
	public class DBMemorySessionModel : BizObjectBase, ISession
	{
		public DBMemorySessionModel() { }
		public DBMemorySessionModel(SerializationInfo info, StreamingContext context) : base(info, context) { }
		public DBMemorySessionModel(object data, int minutes = 30)
		{
			// Gets a fresh GUID key; the lifetime defaults to 30 minutes.
			Key = Guid.NewGuid().ToString();
			CreateTime = DateTime.Now;
			ModifyTime = DateTime.Now;
			SetData(data);
			TimeSpan = new TimeSpan(0, minutes, 0);
			// Reads TimeSpan back, so the expiry uses the lifetime cut to whole seconds.
			ExpireAt = DateTime.Now.Add(TimeSpan);
			// Records the address of the machine that created the session.
			Host = base.GetInternalIP();
		}
		public DBMemorySessionModel(string key, object data, TimeSpan timeSpan)
		{
			Key = key;
			CreateTime = DateTime.Now;
			ModifyTime = DateTime.Now;
			SetData(data);
			TimeSpan = timeSpan;
			// Unlike the other constructor, uses the given span unrounded.
			ExpireAt = DateTime.Now.Add(timeSpan);
			Host = base.GetInternalIP();
		}
		/// <summary>
		/// 用户编号
		/// </summary>
		[StringType("user_id", "用户标识", 17, 100)]
		public string UserId { get; set; }
		/// <summary>
		/// 分组
		/// </summary>
		[StringType("group", "分组", 18, 256)]
		public string Group { get; set; }
		/// <summary>
		/// 数据类型
		/// </summary>
		[StringType("data_type", "数据类型", 19, 256)]
		public string DataType { get; set; }
		/// <summary>
		/// 数据流
		/// </summary>
		[TextType("data", "数据", 20, 10000)]
		public string DataStream { get; set; }
		/// <summary>
		/// 对象数据（declared after DataStream: the ORM names a field's alias after its property, and a column named like an
		/// earlier alias is skipped)
		/// </summary>
		[RedundanceProperty("ObjectData", "对象数据", 40)]
		public object Data { get; private set; }
		/// <summary>
		/// 失效时间
		/// </summary>
		[DateTimeType("expire_at", "失效时间", 22)]
		public DateTime ExpireAt { get; set; }
		/// <summary>
		/// 缓存时长，单位为秒
		/// </summary>
		[NumericType("timespan_s", "时间间隔", 23, 10, 2)]
		public int Duration { get; set; }
		/// <summary>
		/// 过期时间
		/// </summary>
		[RedundanceProperty("TimeSpan", "过期时间", 41)]
		public TimeSpan TimeSpan
		{
			get
			{
				// Duration 5400 gives 1:30:00.
				return new TimeSpan(0, 0, Duration);
			}
			set
			{
				// Fractions are dropped: 90.7 seconds stores 90.
				Duration = (int)value.TotalSeconds;
			}
		}
		/// <summary>
		/// 客户端IP
		/// </summary>
		[StringType("client_ip", "客户端IP", 24, 256)]
		public string ClientIP { get; set; }
		/// <summary>
		/// 客户访问域名
		/// </summary>
		[StringType("from_host", "访问域名", 26, 256)]
		public string FromHost { get; set; }
		/// <summary>
		/// 访问页面地址
		/// </summary>
		[StringType("from_referer", "Referer", 28, 500)]
		public string FromReferer { get; set; }
		/// <summary>
		/// 请求中用户代理
		/// </summary>
		[StringType("from_useragent", "UserAgent", 30, 1000)]
		public string FromUserAgent { get; set; }
		/// <summary>
		/// 缓存服务器IP
		/// </summary>
		[StringType("host", "host", 32, 256)]
		public string Host { get; set; }
		/// <summary>
		/// 显示文本
		/// </summary>
		[StringType("Text", "Text", 34, 256)]
		[PropertyFlag(PropertyFlag.DataOnly)]
		public string Text => "SESSION(" + UserId + ")";

		public T GetData<T>()
		{
			// A cached object is cast directly; a wrong T throws InvalidCastException instead of
			// being logged.
			if (Data != null) return (T)Data;

			T result = default(T);

			if (string.IsNullOrEmpty(DataStream))
			{
				return result;
			}

			Type curtype = typeof(T);
			ISerializeHelper ser = ServicesContainer.GetService<ISerializeHelper>(new SerializeHelper());

			try
			{
				// Deserializes untyped and checks the type afterwards, so a mismatch is reported
				// rather than thrown.
				var obj = ser.Deserialize<object>(DataStream);

				if (obj is T)
				{
					result = (T)obj;
				}
				else
				{
					// Logs the stored and requested type names and leaves the result at its
					// default.
					ExtendMethods.SubmitError(ErrorCodes.W2021, Melbetro.Exception.OperationType.Desabled, new string[] { obj.GetType().FullName, curtype.FullName });
				}
			}
			catch (System.Exception ex)
			{
				ExtendMethods.SubmitError(ErrorCodes.W2009, new string[] { curtype.FullName, curtype.Name, ex.ToString() });
			}
			// A null result leaves Data null, so the next call deserializes again.
			Data = result;
			return result;
		}

		public void SetData<T>(T data)
		{
			// 保存数据类型
			if (data != null)
			{
				// Null data leaves the previous DataType in place.
				DataType = data.GetType().FullName;
			}

			ISerializeHelper ser = ServicesContainer.GetService<ISerializeHelper>(new SerializeHelper());
			Data = data;
			string stream = ser.Serialize(data);
			// The 10000-character limit matches the length declared for the data column.
			if (stream.Length > 10000)
			{
				throw new System.Exception("缓存数据长度(" + stream.Length + ")大于10000，无法保存。");
			}
			else
			{
				DataStream = stream;
			}
		}
	}
}
