/*
 * Tells where a job's configuration came from, local code or the management side, each with
 * Chinese display text.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// 任务配置来源类型
    /// </summary>
    public enum JobFromType
    {
        [Text("本地任务", LangCode.zh_CN)]
        Local = 0,
        [Text("管理端创建", LangCode.zh_CN)]
        Remote = 1
    }
}
