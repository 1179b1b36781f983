using System.ComponentModel;

namespace Torlador.Melbetro.Job
{
    ///<summary>
    ///任务状态
    ///</summary>
    public enum TimerStatus
    {
        ///<summary>
        ///未启动
        ///</summary>
        [Description("已创建")]
        Created,
        ///<summary>
        ///已启动
        ///</summary>
        [Description("已启动")]
        Started,
        ///<summary>
        ///正在运行
        ///</summary>
        [Description("正在运行")]
        Running,
        ///<summary>
        ///已停止
        ///</summary>
        [Description("已停止")]
        Stoped = 4,
        ///<summary>
        ///已关闭
        ///</summary>
        [Description("已关闭")]
        Closed = 8
    }
}
