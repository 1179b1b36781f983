/*
 * Builds a failed DataResult from an error code, optionally turning the code's name into its
 * numeric value and formatting its message, with a logged fallback message if formatting throws.
 */
using System;
using System.Web;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Exception.ErrorCode;

namespace Torlador.Melbetro.Web
{
    public class ErrorResult<T> : DataResult where T : struct
    {
        public ErrorResult(T code, params object[] args) : this(code, null, true, args) { }
        public ErrorResult(T code, object data, object[] args) : this(code, data, true, args) { }
        public ErrorResult(T code, bool codeIsValue = true, params object[] args) : this(code, null, codeIsValue, args) { }
        /// <summary>
        /// The other constructors chain here, and codeIsValue defaults to true.
        /// </summary>
        public ErrorResult(T code, object data, bool codeIsValue = true, params object[] args) : base(code.ToString(), false, "", data)
        {
            if (codeIsValue)
            {
                // When no field matches the code's text, fi is null and Code is left as the base
                // constructor set it.
                System.Reflection.FieldInfo fi = typeof(T).GetField(code.ToString());
                if (fi != null)
                {
                    Code = ((int)fi.GetValue(null)).ToString();
                }
            }
            try
            {
                Msg = ErrorCodesContainer.FormatErrorText<T>(code, args);
            }
            catch (System.Exception e)
            {
                // Reports the failure, then sets a fixed message containing the code, so the
                // constructor does not rethrow.
                ExtendMethods.SubmitError(ErrorCodes.W1010, OperationType.Common, LogSourceType.BLL, new string[] { code.ToString(), e.ToString() });
                Msg = string.Format("发生错误(代码：{0})，错误码解析失败。", code.ToString());
            }
        }
    }
}
