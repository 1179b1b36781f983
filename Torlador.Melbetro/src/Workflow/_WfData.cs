/*
 * Contracts for workflow log entries and for keyed workflow data.
 */
namespace Torlador.Melbetro.Workflow;

public interface ILogData
{
    string StateCode { get; set; }
    string StateText { get; set; }
    string Message { get; set; }
}
public interface IWfData
{
    string Key { get; }
}
