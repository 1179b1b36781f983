/*
 * Records the outcome of one run of a test case and decides whether it passed by comparing the
 * thrown exception or returned value with the case's ExpectOut.
 */
using System;

namespace Torlador.Melbetro.Test.Models
{
    using Exception = System.Exception;
    public class ActionExecuteResult
    {
        public ActionCase TestCase { get; private set; }
        public bool Pass { get; private set; }
        public bool HasException { get; private set; }

        public Object ActualOut { get; set; }

        public ActionExecuteResult(ActionCase actionCase)
        {
            TestCase = actionCase;
        }

        public ActionExecuteResult(ActionCase actionCase, Exception exception) : this(actionCase)
        {
            this.HasException = true;
            this.ActualOut = exception;
            // the case passes when its ExpectOut expects the exception
            this.Pass = actionCase.ExpectOutData?.OutType == Core.ExpectOutType.ThrowException;
        }

        public ActionExecuteResult(ActionCase actionCase, Object outData) : this(actionCase)
        {
            this.HasException = false;
            this.ActualOut = outData;
            // the case passes when the value is what its ExpectOut says; with none it need return nothing
            var expect = actionCase.ExpectOutData ?? new Core.ExpectOut();
            // ReturnValue is read by reflection because ExpectOut is not generic here; the plain
            // ExpectOut has no such property, giving null. Example: ExpectOut<int>(5) and output 5
            // compare equal as boxed values and pass; output 6 fails.
            this.Pass = expect.OutType == Core.ExpectOutType.NoReturn
                || expect.OutType == Core.ExpectOutType.ReturnNull && outData == null
                || expect.OutType == Core.ExpectOutType.ReturnValue && Equals(expect.GetType().GetProperty("ReturnValue")?.GetValue(expect), outData);
        }
    }
}
