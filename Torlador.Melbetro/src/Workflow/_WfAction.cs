/*
 * A named action that Execute runs on a workflow entity with name-value arguments; its before and
 * after hooks are named by service and action.
 */
namespace Torlador.Melbetro.Workflow;

public interface IWfAction
{
    string Name { get; }
    string BeforeActionService { get; }
    string BeforeActionName { get; }
    string AfterActionService { get; }
    string AfterActionName { get; }
    ActionInvokeReturn Execute(IWfEntity obj, params KeyValuePair<string, object>[] args);
}
public delegate ActionInvokeReturn ActionEventHandler(object sender, ActionEventArgs e);
