using System;

namespace Torlador.Melbetro.Test.Models
{
    /// <summary>
    /// Outcome of one case run, holding the case, its output or exception, and a flag for which of
    /// the two it is.
    /// </summary>
    public class ActionExecuteResult
    {
        public ActionCase TestCase { get; private set; }
        public bool Pass { get; private set; }
        public bool HasException { get; private set; }

        /// <summary>
        /// Holds the Exception itself when HasException is true.
        /// </summary>
        public Object ActualOut { get; set; }

        public ActionExecuteResult(ActionCase actionCase)
        {
            TestCase = actionCase;
        }

        public ActionExecuteResult(ActionCase actionCase, Exception exception) : this(actionCase)
        {
            this.HasException = true;
            this.ActualOut = exception;
        }

        public ActionExecuteResult(ActionCase actionCase, Object outData) : this(actionCase)
        {
            this.HasException = false;
            this.ActualOut = outData;
        }
    }
}
