using System;
using Torlador.Melbetro;
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.ModelProvider;

namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// 执行主机{ 定时任务注册的主机, timer_job_host, id }
    /// </summary>
    [Serializable]
    [Table("定时任务注册的主机", "timer_job_host", "id")]
    public class TimerJobHostModel : BizObjectBase, IJobHost
    {
        #region GeneratedCode

        /// <summary>
        /// 主机标识{ hostid, hostid}
        /// </summary>
        [StringType("hostid", "hostid", "主机标识", 22, 256)]
        public string HostId
        {
            // HostId is the key that jobs record in RunHostId when BindHost ties them to this
            // host, so changing it orphans those bindings.
            get;
            set;
        }

        /// <summary>
        /// 通讯URL{ notifyformaturl, notifyformaturl}
        /// </summary>
        [StringType("notifyformaturl", "notifyformaturl", "通讯URL", 24, 256)]
        public string NotifyFormatUrl
        {
            get;
            set;
        }

        /// <summary>
        /// 管理节点{ ismanager, ismanager}
        /// </summary>
        [IntegerType("ismanager", "ismanager", "管理节点", 26, 10)]
        public bool IsManager
        {
            // IsManager is a bool stored through an integer column, so it persists as a number
            // rather than as text.
            get;
            set;
        }

        /// <summary>
        /// 失效时间{ expiretime, expiretime}
        /// </summary>
        [NumericType("expiretime", "expiretime", "失效时间", 28, 13)]
        public long ExpireTime
        {
            // ExpireTime uses the same 13-digit timestamp scale as LastHeartTime and is passed
            // into a job's HostExpireTime through SetLoaded.
            get;
            set;
        }

        /// <summary>
        /// 最后一次心跳{ lasthearttime, lasthearttime}
        /// </summary>
        [NumericType("lasthearttime", "lasthearttime", "最后一次心跳", 30, 13)]
        public long LastHeartTime
        {
            get;
            set;
        }

        /// <summary>
        /// 负载{ loadedweight, loadedweight}
        /// </summary>
        [IntegerType("loadedweight", "loadedweight", "负载", 32, 10)]
        public int LoadedWeight
        {
            // LoadedWeight is an int; it is the natural place to sum job weights from GetWeight,
            // which can reach one million per job.
            get;
            set;
        }

        /// <summary>
        /// 可用{ enabled, enabled}
        /// </summary>
        [IntegerType("enabled", "enabled", "可用", 34, 10)]
        public bool Enabled
        {
            get;
            set;
        }

        /// <summary>
        /// 主机IP{ hostip, hostip}
        /// </summary>
        [StringType("hostip", "hostip", "主机IP", 36, 256)]
        public string HostIP
        {
            get;
            set;
        }

        #endregion
    }
}
