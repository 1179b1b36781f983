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
        None = HiddenAndDebug
    }
}
