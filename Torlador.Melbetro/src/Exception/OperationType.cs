using System;

namespace Torlador.Melbetro.Exception
{
    /// <summary>
    /// Throw is zero, so an unset or default OperationType means throw.
    /// </summary>
    public enum OperationType
    {
        Throw =0,
        CommitAndError = 1,
        CommitAndWarn = 2,
        CommitAndInfo = 3,
        HiddenAndError = 4,
        HiddenAndWarn = 5,
        HiddenAndInfo = 6,
        HiddenAndDebug = 7,
        // the name the Logger plug-in (016) gives the handling of its own insert errors: kept hidden, no error raised
        None = HiddenAndDebug,
        // the older operations the System.Web layer (001) submits and its ExceptionHandleService handles: how the error is
        // answered (Log, Code, Warn, Info, Debug, Continue, Break, Exception) and what was being done when it arose
        Log = 20, Code, Warn, Info, Debug, Continue, Break, Exception,
        Unknown = 40, Common, Read, ReadWrite, 写, ModifyData, Parser, DBConnect, SystemLaunch, SystemError, Desabled, Hander
    }
}
