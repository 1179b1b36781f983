namespace Torlador.Melbetro.Workflow;
using Torlador.Melbetro.Core;

/// <summary>
/// One transition condition. Conditions sharing a Group combine with LogicOp, so (a&gt;b) And
/// (b==c) Or (a&gt;b) Or (b==c) can be expressed.
/// </summary>
public interface IWfStateCondition : IExpression, ICondition
{
    /// <summary>
    /// 逻辑分组（通过状态约束分组和连接符 And / Or 组合流转条件，如：(a>b) And (b==c) Or (a>b) Or (b==c)）
    /// </summary>
    string Group { get; }

    /// <summary>
    /// 逻辑连接符（值类型）：And、Or、Not
    /// </summary>
    LogicType LogicOp { get; }

    /// <summary>
    /// 验证状态约束
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    bool Validate(object data);
}
