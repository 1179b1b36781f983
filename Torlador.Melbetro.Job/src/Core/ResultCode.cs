using System.ComponentModel;


namespace Torlador.Melbetro.Job.Core
{
    /// <summary>
    /// 返回结果错误代码列表
    /// </summary>
    enum ResultCode
    {
        /// <summary>
        /// Start and End bracket the code range; they are bounds, not results.
        /// </summary>
        Start = 0,

        /// <summary>
        /// {0} is replaced with the name of the missing object type.
        /// </summary>
        [Description("{0}数据对象不存在。")]
        W0002 = 2,

        /// <summary>
        /// {0} is the type name that could not be resolved.
        /// </summary>
        [Description("配置错误\r\n类型【{0}】不存在。\r\n")]
        W1002 =1002,


        //---------------------------
        //
        // Job异常 6000 ~ 6100
        //
        //---------------------------


        /// <summary>
        /// 任务日志记录异常
        /// Job  LogProvider 
        /// 任务提供者 任务日志
        /// </summary>
        [Description("JobProvider写日志失败:{0}。")]
        S6000 = 6000,

        /// <summary>
        /// 任务通知异常
        /// Job NotifyThread 
        /// 作业 通知线程
        /// </summary>
        [Description("JobProvider发送通知失败:{0}。")]
        S6001 = 6001,
                
        /// <summary>
        /// Upper bound; new codes belong below 9999.
        /// </summary>
        End = 9999
        
    }
}
