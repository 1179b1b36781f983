/*
 * Wraps an ITimerJob as a timer-driven provider that checks the job's state, decompresses its
 * stored code and passes it to the executor for its code type, turning any exception into a failed
 * result. Runs arrive either from the timer base class through Run or manually through Execute,
 * which wraps Run in BeginRun and EndRun and rewrites the result message with the run count. All
 * log lines go through the IJobService looked up from the provider's services.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Job.Core;
using System;
using System.Text;

namespace Torlador.Melbetro.Job
{
    using Exception = System.Exception;
    class JobProvider : TimerProvider
    {
        /// <summary>
        /// Job对象
        /// </summary>
        public ITimerJob Job { get; private set; }

        public JobProvider(ITimerJob job, Boolean autoReset = true) : base(job.Key, job.Title, job, autoReset, job.Refers)
        {
            if (job == null)
            {
                throw new ArgumentNullException("job", "job对象不允许为空");
            }
            Job = job;
            AddJobLog($"初始化Job，引用其他资源：{job.Refers.Length}个。");
        }
        protected override TimerResult Run(params string[] referList)
        {
            // Each guard logs its reason and returns null, so there is no result object for a
            // disabled job, a job whose Status is not Runing, or a job meant for a host type other
            // than ComputeServer.
            if (Job.Disabled)
            {
                AddJobLog($"执行Job失败：该Job任务已禁用。");
                return null;
            }

            if (Job.Status != LifeStatus.Runing)
            {
                AddJobLog($"执行Job失败：该Job当前状态不可执行。");
                return null;
            }

            if (Job.RunHostType != RunHostType.ComputeServer)
            {
                AddJobLog($"执行Job失败：该Job任务不在计算服务器上运行。");
                return null;
            }

            TimerResult runResult = null;
            try
            {
                // Code is stored GZip-compressed and decoded as UTF-8 before it runs; only the C#
                // path receives the reference list, and a CodeType not listed here leaves
                // runResult null.
                switch (Job.CodeType)
                {
                    case JobCodeType.Bat:
                        runResult = ExecuteBatCode(StringHelper.GZipDecompress(Job.Code, Encoding.UTF8));
                        break;
                    case JobCodeType.CSharp:
                        runResult = ExecuteCSharpCode(StringHelper.GZipDecompress(Job.Code, Encoding.UTF8), referList);
                        break;
                    case JobCodeType.JavaScript:
                        runResult = ExecuteJavaScriptCode(StringHelper.GZipDecompress(Job.Code, Encoding.UTF8));
                        break;
                    case JobCodeType.Python:
                        runResult = ExecutePythonCode(StringHelper.GZipDecompress(Job.Code, Encoding.UTF8));
                        break;
                    case JobCodeType.Shell:
                        runResult = ExecuteShellCode(StringHelper.GZipDecompress(Job.Code, Encoding.UTF8));
                        break;
                    case JobCodeType.Sql:
                        runResult = ExecuteSqlCode(StringHelper.GZipDecompress(Job.Code, Encoding.UTF8));
                        break;
                }

            }
            catch (Exception ex)
            {
                // Any failure in decompression or execution becomes an unsuccessful result whose
                // message is the full exception text, so Run does not rethrow.
                runResult = new TimerResult(false, ex.ToString(), null);
            }

            return runResult;
        }

        /// <summary>
        /// 执行
        /// </summary>
        /// <returns></returns>
        public TimerResult Execute()
        {
            TimerResult runResult=null;
            // Manual execution requires ManualEnabled; EndRun is called with whatever Run
            // returned, including null.
            if (Job.ManualEnabled)
            {

                BeginRun();

                runResult = Run(Refers);

                EndRun(runResult);

                // A null result means a guard in Run already logged the reason, so nothing more is
                // logged; otherwise a third successful run, for example, gets a message with count
                // 3 and its Data, or the text null when Data is null.
                if (runResult == null)
                    return null;

                // EndRun has already counted this run, so Count is its number.
                if (runResult.Success)
                    runResult.Message = $"第{Job.Count}次执行成功,返回：{runResult.Data ?? "null"}";
                else
                    runResult.Message = $"第{Job.Count}次执行失败：{runResult.Message}";

                AddJobLog(runResult.Message);
            }
            else
            {
                AddJobLog($"该Job【{(string.IsNullOrEmpty(Job.Title) ? "无标题" : Job.Title)}】禁止手动执行");
            }
            return runResult;
        }

        private void AddJobLog(string log){
            // A missing IJobService throws outside the try block, while a failure while writing
            // the log is reported through Error with S6000 instead of propagating.
            var jobService = (IJobService)this.GetService(typeof(IJobService));
            if (jobService == null)
            {
                throw new Exception("服务 Torlador.Melbetro.Job.IJobService不存在。");
            }
            try
            {
                jobService.AddJobLog(Job.Key, Job.Title, log,Job.Status);
            }
            catch (Exception ex)
            {
                Error(ResultCode.S6000, ex.ToString());
            }
        }

        public override void AddTimerLog(string log)
        {
            // Unlike AddJobLog, this logs with the provider's own Key, Title and Status rather
            // than the job's.
            var jobService = (IJobService)this.GetService(typeof(IJobService));
            if (jobService == null)
            {
                throw new Exception("服务 Torlador.Melbetro.Job.IJobService不存在。");
            }
            try
            {
                jobService.AddTimerLog(Key, Title, log,Status);
            }
            catch (Exception ex)
            {
                Error(ResultCode.S6000, ex.ToString());
            }
        }
    }
}
