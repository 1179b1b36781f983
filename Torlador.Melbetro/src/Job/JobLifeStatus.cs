using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// 任务调度实例状态
    /// </summary>
    public enum JobLifeStatus
    {
        /// <summary>
        /// 未设置
        /// </summary>
        [Text("未设置", LangCode.zh_CN)]
        None = -1,
        /// <summary>
        /// 已创建
        /// </summary>
        [Text("已创建", LangCode.zh_CN)]
        Created = 0,
        /// <summary>
        /// 已分配
        /// </summary>
        [Text("已分配", LangCode.zh_CN)]
        Allocated = 1,
        /// <summary>
        /// 已载入/等待执行
        /// </summary>
        [Text("已加载/等待执行", LangCode.zh_CN)]
        Loaded = 2,
        /// <summary>
        /// 已卸载
        /// </summary>
        [Text("卸载", LangCode.zh_CN)]
        Unloaded = 3,
        /// <summary>
        /// 正在执行
        /// </summary>
        [Text("正在执行", LangCode.zh_CN)]
        Executing = 4,
        /// <summary>
        /// 已完成
        /// </summary>
        [Text("已完成", LangCode.zh_CN)]
        Completed = 8,
        /// <summary>
        /// 已休眠
        /// </summary>
        [Text("已休眠", LangCode.zh_CN)]
        Sleep =0b_1000_0,

        /// <summary>
        /// 已关闭
        /// </summary>
        [Text("已关闭", LangCode.zh_CN)]
        Closed = 0b_1000_00,
        // the names the Job part (015) uses: running is executing, a stopped job sleeps until its next load,
        // ready is loaded; Unknown stands for a status that does not convert (not set)
        Running = Executing, Stop = Sleep, Ready = Loaded, Unknown = None
    }
}
