/*
 * Exposes job-scheduling operations as API actions. Each action receives an IJobService injected
 * through ServiceAttribute and forwards to it. Notify is the entry a manager node calls to make
 * this host load or unload a job. EnableJob, DisableJob, ExecuteJob and SendJobNotify perform
 * their action and then re-read the TimerJobModel by key, so the response shows the job after the
 * call. GetCodeView returns a job's stored code as text, and the list actions turn JSON where and
 * sort arrays into conditions for a model type and return one page from the service's DbSession.
 */
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Web;
using Torlador.Melbetro.Web.Controllers;
using Torlador.Melbetro.Web.Prama;
using Torlador.Melbetro.Web.Service;
using Torlador.Melbetro.Job.Core;
using Torlador.Melbetro.Configuration;
using System.Text;
using Torlador.Melbetro.Helpers;

namespace Torlador.Melbetro.Job.Controllers
{
    public class JobController : BaseController
    {
        /// <summary>
        /// 接受管理节点发来的Job处理通知
        /// </summary>
        /// <param name="jobService">任务服务</param>
        /// <param name="key">任务唯一键值</param>
        /// <param name="action">处理方式：load,unload</param>
        [PramaRule("key", "任务唯一键值", typeof(string), true)]
        [PramaRule("action", "处理方式", typeof(string), true)]
        [ServiceBindIP(true, "127.0.0.1", "192.168.0.0", "172.16.0.0", "10.0.0.0")]
        [ApiService("接受管理节点发来的Job处理通知", false)]
        public void Notify([ServiceAttribute]IJobService jobService, string key, string action)
        {
            // The action string is converted to JobActionType; a value other than Load or UnLoad
            // matches no case, so the notification has no effect.
            var type = action.ConvertTo<JobActionType>();
            switch (type)
            {
                case JobActionType.Load:
                    jobService.LoadJob(key);
                    break;

                case JobActionType.UnLoad:
                    // Unloading passes a fixed reason stating that the job received an unload
                    // notice.
                    jobService.UnloadJob(key,"任务收到卸载通知。");
                    break;
            }
        }

        [PramaRule("key", "任务唯一键值", typeof(string), true)]
        [ApiService("将Job设置为可用，并尝试加载(1个小时之内即将执行的Job 将会被加载)", true)]
        public object EnableJob([ServiceAttribute]IJobService jobService, string key)
        {
            // The job is read again after enabling, so the reply carries the model as it stands
            // after the change rather than before it.
            jobService.EnableJob(key);
            return jobService.GetObject<TimerJobModel>(key);
        }

        [PramaRule("key", "任务唯一键值", typeof(string), true)]
        [ApiService("将Job设置为不可用，并将其卸载", true)]
        public object DisableJob([ServiceAttribute]IJobService jobService, string key)
        {
            jobService.DisableJob(key);
            return jobService.GetObject<TimerJobModel>(key);
        }

        [PramaRule("key", "任务唯一键值", typeof(string), true)]
        [ApiService("用于手动执行Job", true)]
        public object ExecuteJob([ServiceAttribute]IJobService jobService, string key)
        {
            // The object returned by ExecuteJob is not passed back; the caller gets the job model
            // read after the run instead.
            jobService.ExecuteJob(key);
            return jobService.GetObject<TimerJobModel>(key);
        }

        [PramaRule("key", "任务唯一键值", typeof(string), true)]
        [PramaRule("action", "执行动作", typeof(string), true)]
        [ApiService(" 通知Job所在主机", true)]
        public object SendJobNotify([ServiceAttribute]IJobService jobService, string key,JobActionType action)
        {
            // Here the action arrives already bound as JobActionType, unlike Notify, which
            // converts it from a string.
            jobService.SendJobNotify(key, action);
            return jobService.GetObject<TimerJobModel>(key);
        }

        [PramaRule("key", "任务唯一键值", typeof(string), true)]
        [ApiService("获取执行代码", true)]
        public object GetCodeView([ServiceAttribute]IJobService jobService, string key)
        {
            var job = jobService.GetObject<TimerJobModel>(key);
            // An unknown key yields W0002, whose message template is filled with the model label
            // passed here.
            if (job == null)
            {
                return new ErrorResult<ResultCode>(ResultCode.W0002, "定时任务（TimerJobModel）");
            }
            // Code is held GZip-compressed and is decompressed as UTF-8 so the caller receives
            // readable source text.
            return job.Code.GZipDecompress(Encoding.UTF8);
        }


        [PramaRule("modeltype", "modeltype", 0, 1000, true, "")]
        [PramaRule("pagesize", "pagesize", 0, 10000, false, "")]
        [PramaRule("pageindex", "pageindex", 0, 10000, false, "")]
        [PramaRule("where", "where", typeof(JsonObject[]), false)]
        [PramaRule("sort", "sort", typeof(JsonObject[]), false)]
        [ApiService("获取列表数据", true, Level = ServiceAccessLevel.WebSite | ServiceAccessLevel.AppClient)]
        public object GetList([Prama.ServiceAttribute]IJobService jobService)
        {
            // These defaults apply only when pagesize or pageindex is absent: 1000 rows, starting
            // at page 0.
            var pageSize = 1000;
            var pageIndex = 0;
            string modelType = this["modelType"].ToString();
            var pagesize = this["pagesize"];
            if (pagesize.Exist)
            {
                // int.TryParse writes 0 when parsing fails, so a present but non-numeric pagesize
                // such as "abc" gives pageSize 0, not 1000; pageindex behaves the same way.
                int.TryParse(pagesize.ToString(), out pageSize);
            }
            var pageindex = this["pageindex"];
            if (pageindex.Exist)
            {
                int.TryParse(pageindex.ToString(), out pageIndex);
            }
            IMyType type = null;
            type = MyType.GetType(modelType, true);
            // An unresolvable model type name returns W1002 carrying that name, before any query
            // is built.
            if (type == null)
            {
                return new ErrorResult<ResultCode>(ResultCode.W1002, modelType);
            }
            // where and sort are read straight from the request and mapped against the resolved
            // type, so their field names must belong to that model.
            var whereCondition = Context.Request.GetPramaValue<JsonObject[]>("where");
            var orderCondition = Context.Request.GetPramaValue<JsonObject[]>("sort");
            var wheres = JsonHelper.GetWhereConditions(type, whereCondition);
            return GetPaggingJson(jobService.DbSession, type, pageIndex, pageSize, wheres, JsonHelper.GetOrderConditions(type, orderCondition), "",false);

        }

        [PramaRule("suffix", "表名称后缀", 0,100, false, "")]
        [PramaRule("pagesize", "pagesize", 0, 10000, false, "")]
        [PramaRule("pageindex", "pageindex", 0, 10000, false, "")]
        [PramaRule("where", "where", typeof(JsonObject[]), false)]
        [PramaRule("sort", "sort", typeof(JsonObject[]), false)]
        [ApiService("获取任务列表", true)]
        public object GetJobList([ServiceAttribute]IJobService jobService, int pageIndex, int pageSize, JsonObject[] where=null, JsonObject[] sort=null, string suffix = "")
        {
            // Where and sort entries are resolved against TimerJobModel, and suffix is passed to
            // the paging query as the table name suffix.
            var wheres = JsonHelper.GetWhereConditions(typeof(TimerJobModel), where);
            var orders = JsonHelper.GetOrderConditions(typeof(TimerJobModel), sort);
            return GetPaggingJson<TimerJobModel>(jobService.DbSession, pageIndex, pageSize, wheres, orders, suffix, false);
        }

        [PramaRule("suffix", "表名称后缀", 0, 100, false, "")]
        [PramaRule("pagesize", "pagesize", 0, 10000, false, "")]
        [PramaRule("pageindex", "pageindex", 0, 10000, false, "")]
        [PramaRule("where", "where", typeof(JsonObject[]), false)]
        [PramaRule("sort", "sort", typeof(JsonObject[]), false)]
        [ApiService("获取主机列表", true)]
        public object GetHostList([ServiceAttribute]IJobService jobService, int pageIndex, int pageSize, JsonObject[] where = null, JsonObject[] sort = null, string suffix = "")
        {
            // Same paging flow as GetJobList, with conditions resolved against TimerJobHostModel.
            var wheres = JsonHelper.GetWhereConditions(typeof(TimerJobHostModel), where);
            var orders = JsonHelper.GetOrderConditions(typeof(TimerJobHostModel), sort);
            return GetPaggingJson<TimerJobHostModel>(jobService.DbSession, pageIndex, pageSize, wheres, orders, suffix, false);
        }

        [PramaRule("suffix", "表名称后缀", 0, 100, false, "")]
        [PramaRule("pagesize", "pagesize", 0, 10000, false, "")]
        [PramaRule("pageindex", "pageindex", 0, 10000, false, "")]
        [PramaRule("where", "where", typeof(JsonObject[]), false)]
        [PramaRule("sort", "sort", typeof(JsonObject[]), false)]
        [ApiService("获取日志列表", true)]
        public object GetLogList([ServiceAttribute]IJobService jobService, int pageIndex, int pageSize, JsonObject[] where = null, JsonObject[] sort = null, string suffix = "")
        {
            // Same paging flow as GetJobList, with conditions resolved against TimerJobLogModel.
            var wheres = JsonHelper.GetWhereConditions(typeof(TimerJobLogModel), where);
            var orders = JsonHelper.GetOrderConditions(typeof(TimerJobLogModel), sort);
            return GetPaggingJson<TimerJobLogModel>(jobService.DbSession, pageIndex, pageSize, wheres, orders, suffix, false);
        }

    

    }
}
