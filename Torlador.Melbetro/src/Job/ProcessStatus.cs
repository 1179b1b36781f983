using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Job
{
    ///<summary>
    ///执行状态
    ///</summary>
    public enum ProcessStatus
    {
        ///<summary>
        ///未执行
        ///</summary>
        [Torlador.Melbetro.Attributes.Text("未执行", LangCode.zh_CN)]
        None,
        ///<summary>
        ///成功
        ///</summary>
        [Torlador.Melbetro.Attributes.Text("成功", LangCode.zh_CN)]
        Success,
        ///<summary>
        ///错误
        ///</summary>
        [Torlador.Melbetro.Attributes.Text("错误", LangCode.zh_CN)]
        Error,
        ///<summary>
        ///失败
        ///</summary>
        [Torlador.Melbetro.Attributes.Text("失败", LangCode.zh_CN)]
        Failure
    }
}
