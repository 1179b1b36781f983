/*
 * Contract for an object that supplies the workflow actions bound to T, optionally including
 * inherited ones, and flags describing where they come from.
 */
using System;

namespace Torlador.Melbetro.Workflow.Core
{
    public interface IActionEntity<T>
    {
        bool ActionInSelf { get; }
        bool IsService { get; set; }
        Type ActionClass { get; }

        IWfAction<T, object[]>[] GetAllActions(bool inherit = true);
    }
}
