using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.ORM.BizModel;

//有效标识：正常，新建，更新，删除
public enum ObjectStateType
{
    /// <summary>
    /// Flag values are powers of two so states can be combined, e.g. New | WaitingCommit = 17.
    /// </summary>
    [Text("正常", LangCode.ZH_CHS)]
    Normal         =  0,
    [Text("新数据", LangCode.ZH_CHS)]
    New            =  1,
    /// <summary>
    /// Exist has no display text, unlike the other states.
    /// </summary>
    Exist          =  2,
    [Text("更新", LangCode.ZH_CHS)]
    Update         =  4,
    [Text("删除", LangCode.ZH_CHS)]
    Delete         =  8,
    [Text("待提交", LangCode.ZH_CHS)]
    WaitingCommit  = 16,
}
