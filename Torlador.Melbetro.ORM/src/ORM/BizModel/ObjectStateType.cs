using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.ORM.BizModel;

//有效标识：正常，新建，更新，删除
public enum ObjectStateType
{
    /// <summary>
    /// Flag values are powers of two so states can be combined, e.g. New | WaitingCommit = 17.
    /// </summary>
    [Text("正常", LangCode.zh_CN)]
    Normal         =  0,
    [Text("新数据", LangCode.zh_CN)]
    New            =  1,
    /// <summary>
    /// Exist has no display text, unlike the other states.
    /// </summary>
    Exist          =  2,
    [Text("更新", LangCode.zh_CN)]
    Update         =  4,
    [Text("删除", LangCode.zh_CN)]
    Delete         =  8,
    [Text("待提交", LangCode.zh_CN)]
    WaitingCommit  = 16,
    // the names the other parts use for the same states
    Added = New,
    Create = New,
    Changed = Update,
    Modified = Update,
    None = Normal,
    // Admin (011) and Logger (016: a log row handed on to be inserted)
    Modify = Update,
    Submitted = New,
    // Account (010)
    Add = New,
    // ClientLogger (012: a log marked for insert before it is captured)
    Insert = New,
}
