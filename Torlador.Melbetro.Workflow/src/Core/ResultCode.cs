/*
 * Marks the result code bounds 0 and 999, the same range that Config sets for error codes.
 */
namespace Torlador.Melbetro.Workflow.Core
{
    enum ResultCode
    {
        Start = 0,
        End = 999
    }
}
