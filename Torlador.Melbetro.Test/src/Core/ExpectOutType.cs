/*
 * Outcome kinds a test case can expect; ActionExecuteResult's pass check reads them.
 */
namespace Torlador.Melbetro.Test.Core
{
    public enum ExpectOutType
    {
        ReturnValue = 0,
        NoReturn = 1,
        ReturnNull = 2,
        ThrowException = 3,
    }
}
