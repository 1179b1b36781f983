using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Job
{
    ///<summary>
    ///调度类型
    ///</summary>
    public enum ScheduleType
    {
        ///<summary>
        ///未设置
        ///</summary>
        [Torlador.Melbetro.Attributes.Text("未设置", LangCode.zh_CN)]
        None = 0,
        ///<summary>
        ///按固定间隔时间执行
        ///</summary>
        [Torlador.Melbetro.Attributes.Text("固定间隔执行", LangCode.zh_CN)]
        Interval,
        ///<summary>
        ///间隔天数
        ///</summary>
        [Torlador.Melbetro.Attributes.Text("按天执行", LangCode.zh_CN)]
        Day,
        ///<summary>
        ///间隔周数
        ///</summary>
        [Torlador.Melbetro.Attributes.Text("按周执行", LangCode.zh_CN)]
        Week
    }
}
