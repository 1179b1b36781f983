/*
 * Enumerates the kinds of state log entry: enter, execute and exit.
 */
namespace Torlador.Melbetro.Workflow.Model
{
    public enum StateLogType
    {
        Enter=0,
        Exectue=1,
        Exit=2
    }
}
