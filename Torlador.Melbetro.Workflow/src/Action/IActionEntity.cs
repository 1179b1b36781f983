/*
 * Declares what an action-bearing entity exposes: a flag for actions on itself, a service flag,
 * the action class, and its actions, inherited ones included by default.
 */
using System;

using Torlador.Melbetro.BizModel;

namespace Torlador.Melbetro.Workflow.Action
{
    public interface IActionEntity<T>
    {
        bool ActionInSelf { get; }
        bool IsService { set; get; }
        Type ActionClass { get; }
        IWfAction<T, object[]>[] GetAllActions(bool inherit = true);
    }
}
