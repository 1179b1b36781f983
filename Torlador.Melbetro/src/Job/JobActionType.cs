using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// 任务执行动作定义
    /// </summary>
    public enum JobActionType
    {
        /// <summary>
        /// 空动作
        /// </summary>
        [Torlador.Melbetro.Attributes.Text("无", LangCode.zh_CN)]
        None = 0,
        /// <summary>
        /// 立即载入指定的任务项
        /// </summary>
        [Torlador.Melbetro.Attributes.Text("请求执行节点加载", LangCode.zh_CN)]
        Load = 1,
        /// <summary>
        /// 立即卸载执行节点中指定的任务项
        /// </summary>
        [Torlador.Melbetro.Attributes.Text("请求执行节点卸载", LangCode.zh_CN)]
        Unload = 2,
        /// <summary>
        /// 立即执行指定任务项
        /// </summary>
        Execution =3,
        // the names the Job part (015) uses: Execute for Execution, Unknow for an action that does not convert
        Execute = Execution, Unknow = None
    }
}
