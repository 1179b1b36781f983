using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Web
{
    /// <summary>
    /// CGI成功时返回的数据结果对像
    /// </summary>
    public class SuccessResult : DataResult
    {
        /// <summary>
        /// 初始化Web成功返回数据实例
        /// </summary>
        /// <param name="data">数据对像</param>
        /// <param name="msg">描述消息</param>
        /// <param name="code">处理结果代码</param>
        public SuccessResult(object data,string msg = "操作成功",int code = 0) : base(code.ToString(),true,msg,data)
        {

        }

        /// <summary>
        /// 初始化Web成功返回数据实例
        /// </summary>
        /// <param name="data">数据对像</param>
        /// <param name="msg">描述消息</param>
        /// <param name="code">处理结果代码</param>
        public SuccessResult(object data, string msg, string code) : base(code, true, msg, data)
        {

        }
    }

    /// <summary>
    /// CGI成功时返回的数据结果对像
    /// </summary>
    /// <typeparam name="T">附加描述使用的错误码检查，必须在ErrorCode.cs中事先定义</typeparam>
    public class SuccessResult<T> : DataResult
        where T : struct
    {
        /// <summary>
        /// 初始化Web成功返回数据实例
        /// </summary>
        /// <param name="data">数据对像</param>
        public SuccessResult(object data) : this(default(T),data)
        {
        }

        /// <summary>
        /// 初始化Web成功返回数据实例
        /// </summary>
        /// <param name="code">结果状态错误码</param>
        /// <param name="data">数据对像</param>
        /// <param name="codeIsValue">错误码是否为错误值，否则错误描述</param>
        public SuccessResult(T code, object data,bool codeIsValue = true) : base(code.ToString(), true, "", data)
        {
            // With codeIsValue set, the code's name is looked up as a static field of T, and that
            // field's value, cast to int, becomes Code. For example, a member named X with value 5
            // turns Code from "X" into "5". The cast throws if the field is not int-typed.
            if (codeIsValue)
            {
                var fd = typeof(T).GetField(code.ToString());
                // If no field has that name, Code keeps the name text set in the base call.
                if (fd != null)
                {
                    this.Code = ((int) fd.GetValue(null)).ToString();
                }
            }
            try
            {
                // If formatting the message throws, a generic completion message containing the
                // code name is used instead, so the constructor never fails on the message.
                this.Msg = ErrorCodesContainer.FormatErrorText(code);
            }
            catch
            {
                this.Msg = $"操作完成({code.ToString()})。";
            }
        }
    }
}
