/*
 * Exposes timer-job management as API services. Every action receives an IJobService through a
 * [Service] parameter and forwards the work to it. The enable, disable, execute and send-notify
 * actions read the job's TimerJobModel back after the call, so the caller gets its state after the
 * change. Notify is the entry point for job notices from a managing node, and it carries a
 * ServiceBindIP list of loopback and private-range addresses. The list actions turn JSON where and
 * sort arrays into condition arrays and hand them, with paging values, to GetPaggingJson for the
 * chosen model type.
 */
using Torlador.Melbetro.Job;
using Torlador.Melbetro.Web.Prama;
using Torlador.Melbetro.Web.Service;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Net;
using Torlador.Melbetro.DBServices;
using System.Text;

namespace Torlador.Melbetro.Web.Controllers
{
	public class JobController : BaseController
	{

		/// <summary>
		/// The static constructor runs once, before the controller is first used. It registers
		/// these enums with SchemasContainer ahead of any action.
		/// </summary>
		static JobController()
		{
			SchemasContainer.InitialEnum<RunHostType>();
			SchemasContainer.InitialEnum<TimerJobStatus>();
			SchemasContainer.InitialEnum<ResultStatus>();
		}

		[ApiService("接受管理节点发来的Job处理通知", false, ServiceAccessLevel.Public, true, false)]
		[PramaRule("key", "任务唯一键值", typeof(string), true, null, FilterLevel.None)]
		[PramaRule("action", "处理方式", typeof(string), true, null, FilterLevel.None)]
		[ServiceBindIP(enable: true,ipv4s:new []{"127.0.0.1","192.168.0.0","172.16.0.0","10.0.0.0"})]
		public void Notify([Service]IJobService jobService, string key,string action)
		{
			// Action values that convert to anything other than LoadJob or UnloadJob fall through
			// the switch and do nothing.
			switch (action.ConvertTo<JobActionType>()) {
				case JobActionType.LoadJob:
					jobService.LoadJob(key);
					break;
				case JobActionType.UnloadJob:
					// Unloading passes a fixed reason text to the job service.
					jobService.UnloadJob(key,"任务收到卸载通知。");
					break;
			}
		}
	
		[ApiService("将Job设置为可用，并尝试加载(1个小时之内即将执行的Job 将会被加载)", true, ServiceAccessLevel.Public, true, false)]
		[PramaRule("key", "任务唯一键值", typeof(string), true, null, FilterLevel.None)]
		public object EnableJob([Service]IJobService jobService, string key)
		{
			jobService.EnableJob(key);
			// The model is read after EnableJob, so the returned object reflects the change.
			return jobService.GetObject<TimerJobModel>(key);
		}

		[ApiService("将Job设置为不可用，并将其卸载", true, ServiceAccessLevel.Public, true, false)]
		[PramaRule("key", "任务唯一键值", typeof(string), true, null, FilterLevel.None)]
		public object DisableJob([Service]IJobService jobService, string key)
		{
			jobService.DisableJob(key);
			return jobService.GetObject<TimerJobModel>(key);
		}

		[ApiService("用于手动执行Job", true, ServiceAccessLevel.Public, true, false)]
		[PramaRule("key", "任务唯一键值", typeof(string), true, null, FilterLevel.None)]
		public object ExecuteJob([Service]IJobService jobService, string key)
		{
			jobService.ExecuteJob(key);
			return jobService.GetObject<TimerJobModel>(key);
		}


		[ApiService(" 通知Job所在主机", true, ServiceAccessLevel.Public, true, false)]
		[PramaRule("key", "任务唯一键值", typeof(string), true, null, FilterLevel.None)]
		[PramaRule("action", "执行动作", typeof(string), true, null, FilterLevel.None)]
		public object SendJobNotify([Service]IJobService jobService, string key, JobActionType action)
		{
			jobService.SendJobNotify(key, action);
			return jobService.GetObject<TimerJobModel>(key);
		}

		[ApiService("获取执行代码", true, ServiceAccessLevel.Public, true, false)]
		[PramaRule("key", "任务唯一键值", typeof(string), true, null, FilterLevel.None)]
		public object GetCodeView([Service]IJobService jobService, string key)
		{
			var job = jobService.GetObject<TimerJobModel>(key);
			// If the key matches no job, an ErrorResult with W0002 is returned instead of code
			// text.
			if (job == null) {
				return new ErrorResult<ErrorCodes>(ErrorCodes.W0002, "定时任务（TimerJobModel）");
			}
			// Job code is stored gzip-compressed and is returned here as UTF-8 text.
			return job.Code.GZipDecompress(Encoding.UTF8);
		}


		[ApiService("获取列表数据", true, ServiceAccessLevel.AdminAndPermssion, true, false)]
		[PramaRule("modeltype", "modeltype", 0, 1000, true, "", FilterLevel.None)]
		[PramaRule("pagesize", "pagesize", 0, 10000, false, "", FilterLevel.None)]
		[PramaRule("pageindex", "pageindex", 0, 10000, false, "", FilterLevel.None)]
		[PramaRule("where", "where", typeof(JsonObject[]), false, null, FilterLevel.None)]
		[PramaRule("sort", "sort", typeof(JsonObject[]), false, null, FilterLevel.None)]
		public object GetList([Service]IJobService jobService)
		{
			// 1000 and 0 are the defaults when the parameters are absent. A value that is present
			// but does not parse makes int.TryParse set 0; for example, pagesize "abc" gives 0,
			// not 1000.
			var pagesize = 1000;
			var pageindex = 0;
			// GetList needs AdminAndPermssion access, unlike the other actions here. It resolves
			// the model type from its name at run time.
			var modelType = this["modelType"].ToString();
			var psParam = this["pagesize"];
			if (psParam.Exist) {
				int.TryParse(psParam.ToString(), out pagesize);
			}
			psParam = this["pageindex"];
			if (psParam.Exist) {
				int.TryParse(psParam.ToString(), out pageindex);
			}
			IMyType type = null;
			type = MyType.GetType(modelType);
			// An unknown type name returns an ErrorResult with W1002 that names the type.
			if (type == null) {
				return new ErrorResult<ErrorCodes>(ErrorCodes.W1002, modelType);
			}
			// The where and sort arrays are read straight from the request. They are then turned
			// into conditions against the resolved type.
			var where = Context.Request.GetPramaValue<JsonObject[]>("where");
			var sort = Context.Request.GetPramaValue<JsonObject[]>("sort");
			WhereCondition[] whereConditions = JsonHelper.GetWhereConditions(type, where);
			SortCondition[] orders = JsonHelper.GetOrderConditions(type, sort);
			return GetPaggingJson(jobService.DbSession, type, pageindex, pagesize, whereConditions, orders);
		}



		[ApiService("获取任务列表", true, ServiceAccessLevel.Public, true, false)]
		[PramaRule("suffix", "表名称后缀", 0, 100, false, "", FilterLevel.None)]
		[PramaRule("pagesize", "pagesize", 0, 10000, false, "", FilterLevel.None)]
		[PramaRule("pageindex", "pageindex", 0, 10000, false, "", FilterLevel.None)]
		[PramaRule("where", "where", typeof(JsonObject[]), false, null, FilterLevel.None)]
		[PramaRule("sort", "sort", typeof(JsonObject[]), false, null, FilterLevel.None)]
		public object GetJobList([Service]IJobService jobService, int pageIndex,int pageSize,
		                         JsonObject[] where=null, JsonObject[] sort=null, string suffix = "")
		{
			// This is the same flow as GetList, but fixed to TimerJobModel with bound parameters.
			// suffix is passed on as a table-name suffix.
			WhereCondition[] whereConditions = JsonHelper.GetWhereConditions(typeof(TimerJobModel), where);
			SortCondition[] orders = JsonHelper.GetOrderConditions(typeof(TimerJobModel), sort);
			return GetPaggingJson<TimerJobModel>(jobService.DbSession, pageIndex, pageSize,
			                                     whereConditions, orders, suffix, false, new string[0]);
		}

		[ApiService("获取主机列表", true, ServiceAccessLevel.Public, true, false)]
		[PramaRule("suffix", "表名称后缀", 0, 100, false, "", FilterLevel.None)]
		[PramaRule("pagesize", "pagesize", 0, 10000, false, "", FilterLevel.None)]
		[PramaRule("pageindex", "pageindex", 0, 10000, false, "", FilterLevel.None)]
		[PramaRule("where", "where", typeof(JsonObject[]), false, null, FilterLevel.None)]
		[PramaRule("sort", "sort", typeof(JsonObject[]), false, null, FilterLevel.None)]
		public object GetHostList([Service]IJobService jobService, int pageIndex,int pageSize,
		                          JsonObject[] where=null, JsonObject[] sort=null, string suffix = "")
		{
			// Host list: the same paging flow over TimerJobHostModel.
			WhereCondition[] whereConditions = JsonHelper.GetWhereConditions(typeof(TimerJobHostModel), where);
			SortCondition[] orders = JsonHelper.GetOrderConditions(typeof(TimerJobHostModel), sort);
			return GetPaggingJson<TimerJobHostModel>(jobService.DbSession,pageIndex, pageSize,
			                                         whereConditions, orders, suffix, false, new string[0]);
		}

		[ApiService("获取日志列表", true, ServiceAccessLevel.Public, true, false)]
		[PramaRule("suffix", "表名称后缀", 0, 100, false, "", FilterLevel.None)]
		[PramaRule("pagesize", "pagesize", 0, 10000, false, "", FilterLevel.None)]
		[PramaRule("pageindex", "pageindex", 0, 10000, false, "", FilterLevel.None)]
		[PramaRule("where", "where", typeof(JsonObject[]), false, null, FilterLevel.None)]
		[PramaRule("sort", "sort", typeof(JsonObject[]), false, null, FilterLevel.None)]
		public object GetLogList([Service]IJobService jobService, int pageIndex,int pageSize,
		                         JsonObject[] where=null, JsonObject[] sort=null, string suffix = "")
		{
			// Log list: the same paging flow over TimerJobLogModel.
			WhereCondition[] whereConditions = JsonHelper.GetWhereConditions(typeof(TimerJobLogModel), where);
			SortCondition[] orders = JsonHelper.GetOrderConditions(typeof(TimerJobLogModel), sort);
			return GetPaggingJson<TimerJobLogModel>(jobService.DbSession, pageIndex, pageSize,
			                                  whereConditions, orders, suffix, false, new string[0]);
		}
	}
}
