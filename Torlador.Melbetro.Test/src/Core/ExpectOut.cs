/*
 * Holds what a test case expects from its action: the outcome kind and, in the generic form, the
 * expected value that ActionExecuteResult compares with the real output.
 */
using System;

namespace Torlador.Melbetro.Test.Core
{
    public class ExpectOut
    {
        public ExpectOutType OutType { get; set; }
        public Type ExpectReturnValueType { get; set; }
        public ExpectOut(ExpectOutType outType = ExpectOutType.NoReturn)
        {
            OutType = outType;
        }
    }
    public class ExpectOut<TResult> : ExpectOut
    {
        public TResult ReturnValue { get; set; }
        public ExpectOut(ExpectOutType outType, TResult result = default(TResult)) : base(outType)
        {
            ExpectReturnValueType = typeof(TResult);
            ReturnValue = result;
        }

        /// <summary>
        /// A null value picks ReturnNull, so ExpectOut&lt;string&gt;(null) expects null while
        /// ExpectOut&lt;int&gt;(0) expects 0.
        /// </summary>
        public ExpectOut(TResult result) : base(result == null ? ExpectOutType.ReturnNull : ExpectOutType.ReturnValue)
        {
            ExpectReturnValueType = typeof(TResult);
            ReturnValue = result;
        }
    }
}
