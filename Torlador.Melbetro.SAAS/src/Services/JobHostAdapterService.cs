using Torlador.Melbetro.Core;
using Torlador.Melbetro.Job;
using Torlador.Melbetro.Log;
using System;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS.Services
{
	/// <summary>
	/// 作业主机适配器服务
	/// </summary>
	public class JobHostAdapterService : BaseService, IJobHostAdapterService
	{
		#region 私有变量
		/// <summary>
		/// Taken once from the service container in the constructor and shared by every call on
		/// this singleton.
		/// </summary>
		IJobSDKClientService _client;
		#endregion

		#region 公共属性
		/// <summary>
		/// 服务生命类型
		/// </summary>
		public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

		/// <summary>
		/// 作业服务器的唯一识别码
		/// </summary>
		public string HostKey { get; private set; } = "";

		#endregion

		/// <summary>
		/// 构造方法
		/// </summary>
		public JobHostAdapterService(string hostKey) : base(false)
		{
			// Every remote call below is scoped by this key, so it must be set before any of them
			// run.
			this.HostKey = hostKey;
			// The client is resolved during construction, so the job SDK service must already be
			// registered.
			this._client = GetService<IJobSDKClientService>();
		}


		/// <summary>
		/// 主机上线注册
		/// </summary>
		/// <returns></returns>
		public async Task<ITimerHost> HostRegister()
		{
			// Registers this host under HostKey and returns the host record from the job server.
			return await _client.HostRegisterAsync(HostKey);
		}

		/// <summary>
		/// 主机作业项注册
		/// </summary>
		/// <param name="jobList"></param>
		/// <returns></returns>
		public async Task HostJobsRegister(params ITimerJob[] jobList)
		{
			// Jobs register one at a time; a failure is logged against that job and the loop goes
			// on, so one bad job does not stop the rest.
			foreach (var job in jobList)
			{
				// A null reply counts as a failed registration.
				if (await _client.HostJobsRegisterAsync(HostKey, job) == null)
				{
					await _client.AddJobLogAsync(job.JobKey, "主机(" + HostKey + ")注册job失败");
				}
			}
		}

		/// <summary>
		/// 获取远程Job
		/// </summary>
		/// <returns></returns>
		public async Task<ITimerJob[]> GetRemoteJobs()
		{
			// The zero is passed through unchanged to the job-list call.
			return await _client.GetJobListAsync(HostKey, 0);
		}

		/// <summary>
		/// 发送作业消息
		/// </summary>
		/// <param name="key"></param>
		/// <param name="messageType"></param>
		/// <param name="text"></param>
		/// <returns></returns>
		public async Task SendJobNotice(string key, JobClientNoticeType messageType, string text)
		{
			// The notice type goes out as its enum name, so renaming an enum member changes what
			// the server receives.
			await _client.SendJobNoticeAsync(key, messageType.ToString(), text);
		}

		/// <summary>
		/// 获取指定作业信息
		/// </summary>
		/// <param name="key">作业键值</param>
		/// <returns></returns>
		public async Task<ITimerJob> GetJob(string key)
		{
			return await _client.GetJobAsync(HostKey, key);
		}

		/// <summary>
		/// 获取作业定义契约数据
		/// </summary>
		/// <typeparam name="TJobContent"></typeparam>
		/// <param name="key"></param>
		/// <returns></returns>
		public async Task<TJobContent> GetJobContent<TJobContent>(string key) where TJobContent : IJobContent
		{
			// A null or empty reply gives default, which is null for reference content types.
			var str = await _client.GetJobContentAsync(HostKey, key);
			if (!string.IsNullOrEmpty(str))
			{
				// Only a non-empty string is deserialized.
				return Utilty.DeserializeContent<TJobContent>(str);
			}
			return default(TJobContent);
		}

		/// <summary>
		/// 添加到指定作业的日志
		/// </summary>
		/// <param name="job"></param>
		/// <param name="logMsg"></param>
		/// <returns></returns>
		public async Task AddJobLog(IJob job, string logMsg)
		{
			// Job log entries are dropped silently until the hosted app reports itself registered.
			if (HostedApp.Instance.IsRegister)
			{
				await _client.AddJobLogAsync(job.JobKey, logMsg);
			}
		}

		/// <summary>
		/// 添加到指定作业定时器日志
		/// </summary>
		/// <param name="job"></param>
		/// <param name="logMsg"></param>
		/// <param name="timerStatus"></param>
		/// <returns></returns>
		public async Task AddTimerLog(IJob job, string logMsg, string timerStatus)
		{
			// Timer log entries are dropped silently until the hosted app reports itself
			// registered.
			if (HostedApp.Instance.IsRegister)
			{
				await _client.AddTimerLogAsync(job.JobKey, logMsg, timerStatus);
			}
		}

		/// <summary>
		/// 添加作业服务器的日志
		/// </summary>
		/// <param name="level"></param>
		/// <param name="logMsg"></param>
		/// <returns></returns>
		public async Task AddHostLog(LogLevel level, string logMsg)
		{
			// Host log entries are also dropped before registration, and the level goes out as its
			// enum name.
			if (HostedApp.Instance.IsRegister)
			{
				await _client.AddHostLogAsync(HostKey, level.ToString(), logMsg);
			}
		}

		/// <summary>
		/// 获取监视信息
		/// </summary>
		/// <returns></returns>
		public override IMonitorInfo GetMonitorInfo()
		{
			// Monitoring through this service throws.
			throw new NotImplementedException();
		}
	}
}
