using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// 任务驱动接口
    /// 任务调度器负责任务调度，完成调度准备工作，将任务计划与任务项绑定，并于指定触发后调用关联的驱动器，
    /// 驱动可执行消息发布、轮询其他消息服务器数据等
    /// </summary>
    public interface ITimerProvider
    {
        /// <summary>
        /// 任务驱动实例关闭后的事件处理方法
        /// </summary>
        event EventHandler OnAfterClosed;
        /// <summary>
        /// 运行前通知事件
        /// </summary>
        event EventHandler OnBeforeRun;
        /// <summary>
        /// 执行任务后通知事件
        /// </summary>
        event EventHandler<JobResult> OnAfterRun;
        /// <summary>
        /// 任务键名
        /// </summary>
        string Key { get; }
        /// <summary>
        /// 任务标题
        /// </summary>
        string Title { get; }
        /// <summary>
        /// 调度计划描述
        /// </summary>
        string ScheduleDes { get; }
        /// <summary>
        /// 最大执行次数
        /// </summary>
        int MaxCount { get; set; }
        /// <summary>
        /// 执行器数量
        /// </summary>
        int RunnerCount { get; }
        /// <summary>
        /// 当前实例是否为自动重置，自动重置即时间过期后的提供者会被重新加入使用队列
        /// </summary>
        bool AutoReset { get; }
        /// <summary>
        /// 实例状态
        /// </summary>
        TimerStatus Status { get; }
        /// <summary>
        /// 绑定任务到驱动
        /// </summary>
        /// <param name="job">任务项对象</param>
        /// <param name="schedule">时间调度对象</param>
        void Bind(ITimerJob job, ITimerSchedule schedule);
        /// <summary>
        /// 启动任务
        /// </summary>
        /// <param name="atOnce">是否立即执行</param>
        Task StartAsync(bool atOnce = false);
        /// <summary>
        /// 停止
        /// </summary>
        void Stop(string reason);
        /// <summary>
        /// 关闭
        /// </summary>
        void Close(string reason);
        /// <summary>
        /// 执行任务
        /// </summary>
        /// <param name="owner">会话对象，传入Null则为系统默认</param>
        Task<JobResult> ExecuteAsync(IOwner owner);
        /// <summary>
        /// 获取调度列表
        /// </summary>
        /// <param name="count">获取总数</param>
        /// <returns></returns>
        long[] GetScheduleList(int count = 5);
        /// <summary>
        /// 添加任务执行日志
        /// </summary>
        /// <param name="logMsg"></param>
        /// <returns></returns>
        void AddJobLog(string logMsg);
        /// <summary>
        /// 添加任务服务器运行时日志
        /// </summary>
        /// <param name="log"></param>
        void AddTimerLog(string log);
        /// <summary>
        /// 释放自身资源
        /// </summary>
        void Dispose();
    }
}
