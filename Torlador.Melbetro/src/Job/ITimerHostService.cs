using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Job
{
    ///<summary>
    ///任务节点服务端
    ///</summary>
    public interface ITimerHostService : IService
    {
        /// <summary>
        /// 主机ip
        /// </summary>
        public string HostIp { get; set; }
        /// <summary>
        /// 主机对象KEY
        /// </summary>
        public string HostKey { get; set; }
        /// <summary>
        /// 是否是已注册的主机
        /// </summary>
        public bool IsRegisterHost { get; }
        /// <summary>
        /// 更新任务的时间间隔(秒)
        /// </summary>
        public int IntervalForLoadJob { get; }
        /// <summary>
        /// 更新主机心跳的时间间隔(秒)
        /// </summary>
        public int IntervalForHearting { get; }
        /// <summary>
        /// 注册主机
        /// </summary>
        /// <returns></returns>
        Task<ITimerHost> RegisterHost();
        /// <summary>
        /// 主机对象绑定
        /// </summary>
        /// <param name="host"></param>
        void BindHost(ITimerHost host);
        /// <summary>
        /// 添加类型驱动
        /// </summary>
        /// <typeparam name="T"></typeparam>
        void AddJobProvider<T>() where T : ITimerProvider;
        /// <summary>
        /// 获取所有已添加的任务驱动类
        /// </summary>
        /// <returns></returns>
        Type[] GetAllJobProviders();
        /// <summary>
        /// 添加 JobWorker 类，外部实现JobWorker接口并引用到项目中，启动服务器时会自动识别并加载，为简便同时也支持模板，无需引用本地项目
        /// </summary>
        /// <typeparam name="T"></typeparam>
        void AddJobWorker<T>() where T : IJobWorker, new();
        /// <summary>
        /// 获取全部任务提供者
        /// </summary>
        /// <returns></returns>
        IJobWorker[] GetJobWorkerList();
        /// <summary>
        /// 获取远程任务配置列表
        /// 由客户端自动调用
        /// </summary>
        Task<ITimerJob[]> GetRemoteJobList();
        /// <summary>
        /// 远程重新加载所有的任务配置信息
        /// </summary>
        Task LoadRemoteJobs();
        /// <summary>
        /// 获取当前服务支持的任务驱动类型实例
        /// </summary>
        /// <param name="job">任务配置</param>
        /// <param name="schedule">任务计划</param>
        /// <returns></returns>
        ITimerProvider GetTimerProvider(ITimerJob job, ITimerSchedule schedule);
        /// <summary>
        /// 获取某个时间计划的后续执行时间点
        /// 循环计算直到当前时间的下一个执行时间点
        /// </summary>
        /// <param name="current">指定时间，为0则为当前时间</param>
        /// <param name="schedule"></param>
        /// <returns></returns>
        long GetNextTime(long current, ITimerSchedule schedule);

    }
}
