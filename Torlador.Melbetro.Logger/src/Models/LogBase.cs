/*
 * Provides the base log record saved through the ORM and combined into the log_server_view union.
 * The time is stamped as text when the record is built, and SetLogTime can replace it from ticks.
 * Save writes the record through its MyType and discards any error, so logging never throws to the
 * caller.
 */
using System;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;

namespace Torlador.Melbetro.Logger.Models
{
	/// <summary>
	/// 日志
	/// </summary>
	[UnionView("日志", "log_server_view")]
	public class LogBase : BizObjectBase, Log.ILogData
	{
		#region 属性
		/// <summary>
		/// 年月 yyyy-MM
		/// </summary>
		[StringType(dbType: 10)]
		public string YearMonth { get; set; }

		/// <summary>
		/// This explicit interface value has its own storage, separate from the string LogTime, and
		/// setting one does not change the other.
		/// </summary>
		long ILogData.LogTime { get; set; }

		/// <summary>
		/// 记录时间
		/// </summary>
		[StringType(dbType: 26)]
		[PropertyView(ViewFlag.All, "default")]
		public string LogTime
		{
			get => _logTime;
			set => _logTime = value;
		}

		/// <summary>
		/// 日志级别
		/// </summary>
		[StringType(dbType: 30)]
		[Text("日志级别")]
		public virtual LogLevel LogLevel { get; set; }

		/// <summary>
		/// 线程标识
		/// </summary>
		[PropertyView(ViewFlag.All, "default")]
		[StringType(dbType: 100)]
		[Text("线程标识")]
		public string ThreadFlag
		{
			// The value is computed on first read, so it names the thread that reads it first, for
			// example "unamed_12".
			get => _threadFlag ??= $"{(System.Threading.Thread.CurrentThread.Name ?? "unamed")}_{System.Threading.Thread.CurrentThread.ManagedThreadId}";
			set => _threadFlag = value;
		}

		/// <summary>
		/// 操作人
		/// </summary>
		[PropertyView(ViewFlag.All, "default")]
		[StringType(dbType: 40)]
		[Text("操作人")]
		public string Operator { get; set; } = "";

		/// <summary>
		/// 日志标题
		/// </summary>
		[StringType(dbType: 300)]
		[Text("日志标题")]
		public string Title { get; set; } = "";

		/// <summary>
		/// 日志内容
		/// </summary>
		[StringType(dbType: 300)]
		[Text("日志内容")]
		public virtual string Content { get; set; } = "";

		/// <summary>
		/// 日志类型
		/// </summary>
		[PropertyView(ViewFlag.All, "default")]
		[StringType(dbType: 20)]
		[Text("日志类型")]
		public LogSource LogType { get; set; }

		/// <summary>
		/// 引用所在类
		/// </summary>
		[PropertyView(ViewFlag.All, "default")]
		[StringType(dbType: 100)]
		[Text("引用所在类")]
		public string RefType { get; set; } = "";

		/// <summary>
		/// 引用所在方法
		/// </summary>
		[PropertyView(ViewFlag.All, "default")]
		[StringType(dbType: 100)]
		[Text("引用所在方法")]
		public string RefMethod { get; set; } = "";

		/// <summary>
		/// 会话ID
		/// </summary>
		[PropertyView(ViewFlag.All, "default")]
		[StringType(dbType: 100)]
		[Text("会话ID")]
		public string SessionId { get; set; } = "";

		/// <summary>
		/// 主机IP
		/// </summary>
		[PropertyView(ViewFlag.All, "default")]
		[StringType(dbType: 30)]
		[Text("主机IP")]
		public string HostIp { get; set; } = "";
		#endregion

		/// <summary>
		/// The format's output is always 26 characters, six of them fraction digits, which matches
		/// the column size of 26 given for LogTime.
		/// </summary>
		string _logTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ffffff");
		string _threadFlag = null;

		public LogBase()
		{
			this.Creator = "SYSTEM";
			this.HostIp = this.GetInternalIp();
		}

		/// <summary>
		/// Subclasses override this to number their records; the base record has no number.
		/// </summary>
		public virtual string GetIndex() => "";

		/// <summary>
		/// The value is taken as DateTime ticks. Zero or a negative value keeps the creation time,
		/// and ticks beyond DateTime's range throw, which is ignored.
		/// </summary>
		public void SetLogTime(long logTime)
		{
			try
			{
				if (logTime > 0)
				{
					LogTime = new DateTime(logTime).ToString("yyyy-MM-dd HH:mm:ss ffffff");
				}
			}
			catch { }
		}

		/// <summary>
		/// Any failure while saving is discarded, so a lost log write goes unreported.
		/// </summary>
		public void Save(IDBSession dbSession)
		{
			try
			{
				var myType = MyType.GetType(this.GetType());

				myType.SaveObject(dbSession, null, this, true);
			}
			catch { }
		}
	}
}
