using System;
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Job.Core;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// Lifecycle of a timer job. Apart from None and Created, values are powers of two (1, 2, 4, 8,
    /// 16), which allows them to be combined as flags, although each job holds a single Status.
    /// </summary>
    public enum LifeStatus
    {
        /// <summary>
        /// 未设置
        /// </summary>
        [Description("未设置")]
        None = -1,
        /// <summary>
        /// 已创建
        /// </summary>
        [Description("已创建")]
        Created = 0,
        /// <summary>
        /// 已加载到内存 
        /// </summary>
        [Description("已加载/等待执行")]
        Loaded = 1,
        /// <summary>
        /// 正在执行
        /// </summary>
        [Description("正在运行")]
        Runing = 2,
        /// <summary>
        /// Set through ITimerJob.SetCompleted together with a ProcessStatus.
        /// </summary>
        [Description("已完成")]
        Completed = 4,
        /// <summary>
        /// 被休眠
        /// </summary>
        [Description("已休眠")]
        Sleep = 8,
        /// <summary>
        /// 已关闭
        /// </summary>
        [Description("已关闭")]
        Closed = 16
    }

    /// <summary>
    /// 任务代码类型
    /// </summary>
    public enum JobCodeType
    {
        /// <summary>
        /// C#代码
        /// </summary>
        CSharp =0,
        /// <summary>
        /// Sql语言
        /// </summary>
        Sql =1,
        /// <summary>
        /// JavaScript语言
        /// </summary>
        JavaScript=2,
        /// <summary>
        /// shell脚本
        /// </summary>
        Shell=3,
        /// <summary>
        /// bat脚本
        /// </summary>
        Bat=4,
        /// <summary>
        /// python代码
        /// </summary>
        Python=5
    }

    /// <summary>
    /// 任务执行主机类型
    /// </summary>
    public enum RunHostType
    {
        /// <summary>
        /// 数据库服务器
        /// </summary>
        DBServer =0,
        /// <summary>
        /// 应用服务器
        /// </summary>
        ComputeServer=1
    }

    /// <summary>
    /// Result of the last run, stored in ITimerJob.ResultStatus. None (0) means the job has not run
    /// yet.
    /// </summary>
    public enum ProcessStatus
    {
        [Description("未执行")]
        None = 0,
        [Description("成功")]
        Success = 1,
        [Description("错误")]
        Error = 2,
        [Description("失败")]
        Failure = 3
    }
    
    /// <summary>
    /// 日志类型
    /// </summary>
    public enum LogType
    {
        /// <summary>
        /// 任务日志
        /// </summary>
        [Description("任务")]
        Job =0,
        /// <summary>
        /// 计时器日志
        /// </summary>
        [Description("驱动")]
        Provider =1
    }

    /// <summary>
    /// 任务处理动作
    /// </summary>
    public enum JobActionType
    {
        /// <summary>
        /// 加载任务
        /// </summary>
        Load = 0,
        /// <summary>
        /// 卸载任务
        /// </summary>
        UnLoad = 1
    }

    /// <summary>
    /// 任务执行主机
    /// </summary>
    public interface IJobHost : IJob
    {
        /// <summary>
        /// 通知URL的格式
        /// </summary>
        string NotifyFormatUrl { get; set; }

        /// <summary>
        /// 过期的时间戳
        /// </summary>
        long ExpireTime { get; set; }

        /// <summary>
        /// 最后心跳时间戳
        /// </summary>
        long LastHeartTime { get; set; }

        /// <summary>
        /// 主机Id
        /// </summary>
        string HostId { get; set; }

        /// <summary>
        /// IP地址
        /// </summary>
        string HostIP { get; set; }

        /// <summary>
        /// 可以加载的任务数量
        /// </summary>
        int LoadedWeight { get; set; }

        /// <summary>
        /// 是否可用
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// 是否管理节点
        /// </summary>
        bool IsManager { get; set; }
    }
    
    /// <summary>
    /// Contract for creating, placing, loading and running timer jobs and for recording their logs.
    /// </summary>
    public interface IJobService : IService
    {
        /// <summary>
        /// The session the controller hands to its paging queries; all list actions read through
        /// it.
        /// </summary>
        IDBSession DbSession { get; }

        /// <summary>
        /// Id of the host this service acts as; compare with IJobHost.HostId and
        /// ITimerJob.RunHostId.
        /// </summary>
        string HostId { get; set; }
        
        /// <summary>
        /// The registered host record for this node; see RegisterHost.
        /// </summary>
        IJobHost Host { get; }

        /// <summary>
        /// Period between host heartbeats; IJobHost.LastHeartTime records the most recent beat.
        /// </summary>
        int HeartingInterval { get; }

        /// <summary>
        /// 创建新的任务
        /// </summary>
        /// <param name="key">任务唯一键</param>
        /// <param name="title">任务别名</param>
        /// <param name="group">任务分组</param>
        /// <param name="schedule">任务信息（Cron表达式）</param>
        /// <param name="codeType">任务执行代码类型</param>
        /// <param name="code">任务执行代码</param>
        /// <param name="manualEnabled">是否允许手动执行</param>
        /// <param name="hostType">任务执行主机类型</param>
        /// <returns>任务信息</returns>
        ITimerJob NewJob(string key, string title,string group, ITimerSchedule schedule , JobCodeType codeType, string code, bool manualEnabled = false, RunHostType hostType= RunHostType.ComputeServer);

        /// <summary>
        /// 创建新的服务任务
        /// </summary>
        /// <typeparam name="T">服务类型</typeparam>
        /// <param name="key">任务唯一键</param>
        /// <param name="title">任务别名</param>
        /// <param name="group">任务分组</param>
        /// <param name="schedule">任务信息（Cron表达式）</param>
        /// <param name="methodName">方法名称</param>
        /// <param name="manualEnabled">是否允许手动执行</param>
        /// <param name="args">参数列表[参数名称,参数值]</param>
        /// <returns>任务信息</returns>
        ITimerJob NewServiceJob<T>(string key, string title,string group, ITimerSchedule schedule ,string methodName, bool manualEnabled =false, params object[] args) where T: IService;

        /// <summary>
        /// 创建新的服务任务
        /// </summary>
        /// <typeparam name="T">服务类型</typeparam>
        /// <param name="key">任务唯一键</param>
        /// <param name="title">任务别名</param>
        /// <param name="group">任务分组</param>
        /// <param name="schedule">任务信息（Cron表达式）</param>
        /// <param name="methodName">方法名称</param>
        /// <param name="args">参数列表</param>
        /// <returns>任务信息</returns>
        ITimerJob NewServiceJob<T>(string key, string title, string group, ITimerSchedule schedule,  string methodName, params object[] args) where T : IService;

        /// <summary>
        /// 创建新的服务Job
        /// </summary>
        /// <param name="key">任务唯一键</param>
        /// <param name="title">任务别名</param>
        /// <param name="group">任务分组</param>
        /// <param name="schedule">任务信息（Cron表达式）</param>
        /// <param name="serviceType">服务类型</param>
        /// <param name="methodName">方法名称</param>
        /// <param name="manualEnabled">是否允许手动执行</param>
        /// <param name="args">参数列表[参数名称,参数值]</param>
        /// <returns>任务信息</returns>
        ITimerJob NewServiceJob(string key, string title, string group, ITimerSchedule schedule,  Type serviceType, string methodName, bool manualEnabled = false, params object[] args);

        /// <summary>
        /// 创建新的API任务
        /// </summary>
        /// <param name="key">任务唯一键</param>
        /// <param name="title">任务别名</param>
        /// <param name="group">任务分组</param>
        /// <param name="schedule">任务信息（Cron表达式）</param>
        /// <param name="url">访问URL</param>
        /// <param name="method">访问方式</param>
        /// <param name="formData">表单数据</param>
        /// <param name="manualEnabled">是否允许手动执行</param>
        /// <returns>任务信息</returns>
        ITimerJob NewApiJob(string key, string title, string group, ITimerSchedule schedule, string url, string method, JsonObject formData, bool manualEnabled = false);

        /// <summary>
        /// 创建新的Sql语句任务
        /// </summary>
        /// <param name="key">任务唯一键</param>
        /// <param name="title">任务别名</param>
        /// <param name="group">任务分组</param>
        /// <param name="schedule">任务信息（Cron表达式）</param>
        /// <param name="dBOperator">数据库操作对象</param>
        /// <param name="manualEnabled">是否允许手动执行</param>
        /// <returns>任务信息</returns>
        ITimerJob NewSqlJob(string key, string title, string group, ITimerSchedule schedule, IDBOperator dBOperator, bool manualEnabled = false);

        /// <summary>
        /// 新建与任务相关的数据库操作对象
        /// </summary>
        /// <param name="modelType">数据类型</param>
        /// <returns>数据库操作对象</returns>
        IDBOperator NewDbJobOperator(Type modelType);
        
        /// <summary>
        /// 新建与任务相关的数据库操作对象
        /// </summary>
        /// <typeparam name="T">数据类型</typeparam>
        /// <returns>数据库操作对象</returns>
        IDBOperator<T> NewDbJobOperator<T>() where T : IOperation, new();

        /// <summary>
        /// 新建与任务相关的数据库操作对象
        /// </summary>
        /// <param name="dbSession">数据库交互对象</param>
        /// <param name="modelType">数据类型</param>
        /// <returns>数据库操作对象</returns>
        IDBOperator NewDbJobOperator(IDBSession dbSession, Type modelType);
        
        /// <summary>
        /// 新建与任务相关的数据库操作对象
        /// </summary>
        /// <typeparam name="T">数据类型</typeparam>
        /// <param name="dbSession">数据库交互对象</param>
        /// <returns>数据库操作对象</returns>
        IDBOperator<T> NewDbJobOperator<T>(IDBSession dbSession) where T : IOperation, new();

        
        /// <summary>
        /// 为任务分配执行节点
        /// </summary>
        void AllocateJobs();
        /// <summary>
        /// 为任务分配执行节点
        /// </summary>
        /// <param name="key">任务唯一键</param>
        /// <param name="hostId">主机Id</param>
        /// <param name="isFixed">是否为固定任务</param>
        void AllocateJob(string key,string hostId, bool isFixed = true);
        /// <summary>
        /// 设置任务计划
        /// </summary>
        /// <param name="key">任务唯一键</param>
        /// <param name="schedule">任务计划类</param>
        void SetJobSchedule(string key, ITimerSchedule schedule);

        /// <summary>
        /// 加载任务的方式
        /// </summary>
        /// <param name="key">任务Key</param>
        void LoadJob(string key);
        /// <summary>
        /// 卸除Key为【key】的任务
        /// </summary>
        /// <param name="key">任务Key</param>
        /// <param name="reason">卸载原因</param>
        void UnloadJob(string key,string reason);
        
        /// <summary>
        /// 卸除Key为【key】的任务
        /// </summary>
        /// <param name="dbSession">数据库交互对象</param>
        /// <param name="key">任务Key</param>
        /// <param name="reason">卸载原因</param>
        void UnloadJob(IDBSession dbSession, string key,string reason);
        /// <summary>
        /// 设置Key为【key】的任务为可用
        /// </summary>
        /// <param name="key">任务Key</param>
        void EnableJob(string key);

        /// <summary>
        /// 设置Key为【key】的任务为可用
        /// </summary>
        /// <param name="dbSession">数据库交互对象</param>
        /// <param name="key">任务Key</param>
        void EnableJob(IDBSession dbSession, string key);

        /// <summary>
        /// 设置Key为【key】的任务为不可用
        /// </summary>
        /// <param name="key">任务Key</param>
        void DisableJob(string key);

        /// <summary>
        /// 设置Key为【key】的任务为不可用
        /// </summary>
        /// <param name="dbSession">数据库交互对象</param>
        /// <param name="key">任务Key</param>
        void DisableJob(IDBSession dbSession, string key);

        /// <summary>
        /// 设置Key为【key】的任务的关联任务
        /// </summary>
        /// <param name="key">任务Key</param>
        /// <param name="refers">关联任务类</param>
        void SetJobRefers(string key,params string[] refers);


        /// <summary>
        /// 执行任务(会将关联的任务加入执行信息)
        /// </summary>
        /// <param name="key">任务Key</param>
        object ExecuteJob(string key);
        
        /// <summary>
        /// 主机进行注册
        /// </summary>
        /// <param name="notifyFormatUrl">通知URL的格式,{0}:主机IP</param>
        /// <param name="isManager">是否为管理节点</param>
        void RegisterHost(string notifyFormatUrl = "", bool isManager = false);

        /// <summary>
        /// 通知任务对应的主机执行操作
        /// </summary>
        /// <param name="key">任务唯一键</param>
        /// <param name="action">操作类型</param>
        void SendJobNotify(string key, JobActionType action);

        /// <summary>
        /// 增加任务LOG到数据库中
        /// </summary>
        /// <param name="jobKey">任务唯一键</param>
        /// <param name="jobTitle">任务别名</param>
        /// <param name="log">日志信息</param>
        /// <param name="status">任务状态</param>
        /// <param name="time">用时(毫秒)</param>
        void AddJobLog(string jobKey, string jobTitle, string log, LifeStatus status, long time = 0);

        /// <summary>
        /// 增加任务LOG到数据库中
        /// </summary>
        /// <param name="jobKey">任务唯一键</param>
        /// <param name="jobTitle">任务别名</param>
        /// <param name="log">日志信息</param>
        /// <param name="status">任务状态</param>
        /// <param name="time">用时(毫秒)</param>
        void AddTimerLog(string jobKey, string jobTitle, string log, TimerStatus status, long time = 0);

        /// <summary>
        /// 获取对象列表
        /// </summary>
        T[] GetObjects<T>(Expression<Func<T, bool>> expression) where T : IJob , IOperation, new();
        /// <summary>
        /// 获取对象
        /// </summary>
        T GetObject<T>(Expression<Func<T, bool>> expression) where T : IJob, IOperation, new();
        /// <summary>
        /// Looks a job object up by its unique key. The controller treats a null result as "not
        /// found".
        /// </summary>
        T GetObject<T>(string key) where T : IJob, IOperation, new();


        /// <summary>
        /// 初始化数据表
        /// </summary>
        /// <param name="drop">操作类型</param>
        void InitialTable(TableExistOperationType drop = TableExistOperationType.Drop);


        /// <summary>
        /// 初始化数据表
        /// </summary>
        /// <typeparam name="T">数据类型</typeparam>
        /// <param name="drop">操作类型</param>
        void InitialTable<T>(TableExistOperationType drop = TableExistOperationType.Drop) where T:IOperation,IJob,new();


    }

    /// <summary>
    /// 定时任务
    /// </summary>
    public interface ITimerJob : ITimerSchedule, IJob
    {
        /// <summary>
        /// Unique key used by every service and controller call to address the job.
        /// </summary>
        string Key { get; }
        string Title { get; set; }
        /// <summary>
        /// Read-only here; it changes only through the Set* transition methods below.
        /// </summary>
        LifeStatus Status { get; }
        bool Disabled { get; }
        /// <summary>
        /// Timestamp after which the job's claim on its host lapses, set by SetLoaded.
        /// </summary>
        long HostExpireTime { get; set; }
        string RunHostId { get; set; }
        /// <summary>
        /// When true, the job stays bound to its host (BindHost defaults to fixed).
        /// </summary>
        bool IsFixed { get; set; }
        /// <summary>
        /// Read-only; filled when the job starts running, through SetRunning's hostIp.
        /// </summary>
        string RunHostIP { get; }
        RunHostType RunHostType { get; set; }
        /// <summary>
        /// Whether an operator may start the job by hand, set at creation through manualEnabled.
        /// </summary>
        bool ManualEnabled { get; }

        JobCodeType CodeType { get; set; }
        /// <summary>
        /// Source in the language given by CodeType; it is stored compressed (see GetCodeView).
        /// </summary>
        string Code { get; set; }

        /// <summary>
        /// Keys of related jobs that are added to the run when the job is executed (see
        /// SetJobRefers and ExecuteJob).
        /// </summary>
        string[] Refers { get; }

        /// <summary>
        /// Number of runs.
        /// </summary>
        int Count { get; }
        string LastResult { get; set; }
        ProcessStatus ResultStatus { get; set; }
        /// <summary>
        /// 将Job分配到某个节点
        /// </summary>
        void BindHost(string hostId, bool isFixed =true);
        /// <summary>
        /// Marks the job Loaded and records when its host binding expires.
        /// </summary>
        void SetLoaded( long hostExpireAt);
        void SetRunning(string hostIp);
        /// <summary>
        /// The reason is kept with the transition, as the reason is on unload.
        /// </summary>
        void SetSleep(string reason);
        void SetCompleted(string result, ProcessStatus status);
        /// <summary>
        /// Closed is the last value in LifeStatus.
        /// </summary>
        void SetClosed(string reason);
    }
    
    /// <summary>
    /// Job日志
    /// </summary>
    public interface ITimerJobLog : IJob
    {
        /// <summary>
        /// 类型
        /// </summary>
        LogType Type { get; set; }
        /// <summary>
        /// 时间戳
        /// </summary>
        long LogTime { get; set; }
        /// <summary>
        /// 任务键值
        /// </summary>
        string JobId { get; set; }
        /// <summary>
        /// 任务名称
        /// </summary>
        string JobTitle { get; set; }
        /// <summary>
        /// 主机Id
        /// </summary>
        string HostId { get; set; }
        /// <summary>
        /// 日志状态
        /// </summary>
        string Status { get; set; }
        /// <summary>
        /// 日志内容
        /// </summary>
        string Log { get; set; }
    }
}
