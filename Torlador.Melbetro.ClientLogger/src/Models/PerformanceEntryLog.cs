/*
 * Describes the stored form of one browser performance entry: the Table attribute maps it to
 * log_p_entry with physical deletes, and each property's StringType attribute gives its column
 * name and label. Its kind is fixed to PerformanceEntry whatever is assigned, and a process-wide
 * counter hands out sequence strings through GetIndex, which ResetIndex sets back to zero.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.ClientLogger.Core;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.BizModel;
using System;
using Torlador.Melbetro.WebApi.Attributes;
using Torlador.Melbetro.WebApi.Core;


namespace Torlador.Melbetro.ClientLogger.Models
{
	/// <summary>
	/// 页面加载日志
	/// </summary>
	[Serializable,CURD(ModelCURDFlag.Put)]
	[Table("页面加载日志","log_p_entry","id","key",DeleteType.Physical)]
	public class PerformanceEntryLog: ClientLogBase
	{
		/// <summary>
		/// Static, so it is shared by every instance in the process; GetIndex values are unique
		/// across all PerformanceEntryLog objects until ResetIndex runs.
		/// </summary>
		private	static	long	index		=	0;

		/// <summary>
		/// 日志等级
		/// </summary>
		[PropertyView(ViewFlag.All)]
		[StringType("log_level","日志等级",42,20,"")]
		[Text("日志等级")]
		public override ClientLogType LogType
		{
			// Always reports PerformanceEntry, so the log_level column for this type holds that
			// value regardless of what was assigned.
			get
			{
				return ClientLogType.PerformanceEntry;
			}
			// Empty setter: values assigned by deserialization or by the ORM are discarded,
			// keeping LogType tied to this class.
			set
			{
				
			}
		}
		
		/// <summary>
		/// 原始数据
		/// </summary>
			[PropertyView(ViewFlag.All)]
			[StringType("origin_data","原始数据",44,2500,"")]
			[Text("原始数据")]
			public	string OriginData{get;set;}

		/// <summary>
		/// Name
		/// </summary>
			[PropertyView(ViewFlag.All)]
			[StringType("name","Name",121,500,"")]
			[Text("Name")]
			public	string Name{get;set;}

		/// <summary>
		/// StartTime
		/// </summary>
			[PropertyView(ViewFlag.All)]
			[StringType("start_time","StartTime",122,20,"")]
			[Text("start_time")]
			public	long StartTime{get;set;}

		/// <summary>
		/// Duration
		/// </summary>
			[PropertyView(ViewFlag.All)]
			[StringType("duration","Duration",123,20,"")]
			[Text("Duration")]
			public	long Duration{get;set;}

		/// <summary>
		/// EntryType
		/// </summary>
			[PropertyView(ViewFlag.All)]
			[StringType("entry_type","EntryType",124,20,"")]
			[Text("EntryType")]
			public	EntryType EntryType{get;set;}

		/// <summary>
		/// InitiatorType
		/// </summary>
			[PropertyView(ViewFlag.All)]
			[StringType("initiator_type","InitiatorType",125,20,"")]
			[Text("InitiatorType")]
			public	InitiatorType InitiatorType{get;set;}

		/// <summary>
		/// RedirectStart
		/// </summary>
			[PropertyView(ViewFlag.All)]
			[StringType("re_start","RedirectStart",153,40,"")]
			[Text("RedirectStart")]
			public	long RedirectStart{get;set;}

		/// <summary>
		/// RedirectEnd
		/// </summary>
			[PropertyView(ViewFlag.All)]
			[StringType("re_end","RedirectEnd",154,40,"")]
			[Text("RedirectEnd")]
			public	long RedirectEnd{get;set;}

		/// <summary>
		/// FetchStart
		/// </summary>
			[PropertyView(ViewFlag.All)]
			[StringType("fetch_start","FetchStart",155,40,"")]
			[Text("FetchStart")]
			public	long FetchStart{get;set;}

		/// <summary>
		/// DomainLookupStart
		/// </summary>
			[PropertyView(ViewFlag.All)]
			[StringType("dns_start","DomainLookupStart",156,40,"")]
			[Text("DomainLookupStart")]
			public	long DomainLookupStart{get;set;}

		/// <summary>
		/// DomainLookupEnd
		/// </summary>
			[PropertyView(ViewFlag.All)]
			[StringType("dns_end","DomainLookupEnd",157,40,"")]
			[Text("DomainLookupEnd")]
			public	long DomainLookupEnd{get;set;}

		/// <summary>
		/// ConnectStart
		/// </summary>
			[PropertyView(ViewFlag.All)]
			[StringType("tcp_start","ConnectStart",158,40,"")]
			[Text("ConnectStart")]
			public	long ConnectStart{get;set;}

		/// <summary>
		/// ConnectEnd
		/// </summary>
			[PropertyView(ViewFlag.All)]
			[StringType("tcp_end","ConnectEnd",159,40,"")]
			[Text("ConnectEnd")]
			public	long ConnectEnd{get;set;}

		/// <summary>
		/// SecureConnectionStart
		/// </summary>
			[PropertyView(ViewFlag.All)]
			[StringType("https_start","SecureConnectionStart",160,40,"")]
			[Text("SecureConnectionStart")]
			public	long SecureConnectionStart{get;set;}

		/// <summary>
		/// RequestStart
		/// </summary>
			[PropertyView(ViewFlag.All)]
			[StringType("req_start","RequestStart",161,40,"")]
			[Text("RequestStart")]
			public	long RequestStart{get;set;}

		/// <summary>
		/// ResponseStart
		/// </summary>
			[PropertyView(ViewFlag.All)]
			[StringType("res_start","ResponseStart",162,40,"")]
			[Text("ResponseStart")]
			public	long ResponseStart{get;set;}

		/// <summary>
		/// ResponseEnd
		/// </summary>
			[PropertyView(ViewFlag.All)]
			[StringType("res_end","ResponseEnd",163,40,"")]
			[Text("ResponseEnd")]
			public	long ResponseEnd{get;set;}

		/// <summary>
		/// WorkStart
		/// </summary>
			[PropertyView(ViewFlag.All)]
			[StringType("work_start","WorkStart",164,40,"")]
			[Text("WorkStart")]
			public	long WorkStart{get;set;}

		/// <summary>
		/// Parameterless constructor; timing fields start at zero and strings at null until set.
		/// </summary>
		public PerformanceEntryLog()
		{
		}

		public static void ResetIndex()
		{
			// A plain write back to zero, so the next GetIndex returns "1"; an increment running
			// at the same moment may land before or after the reset.
			index	=	0;
		}

		/// <returns></returns>
		public override string GetIndex()
		{
			// Interlocked.Increment makes the read-add-write atomic, so concurrent callers each
			// get a distinct value; the first call after startup or a reset yields "1", the next
			// "2".
			return	System.Threading.Interlocked.Increment(ref index).ToString();
		}

	}
}
