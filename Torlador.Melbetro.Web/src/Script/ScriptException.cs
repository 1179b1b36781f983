/*
 * Exception raised for script errors, with the standard constructor set plus description, line,
 * column, error number and text properties that only code in the same assembly can set.
 */
using System;
using System.Runtime.Serialization;

namespace Torlador.Melbetro.Web.Script
{
    /// <summary>
    /// 脚本异常类型
    /// </summary>
    [Serializable]
    public class ScriptException : Exception
    {
        /// <summary>
        /// Without arguments the message is "Script Exception".
        /// </summary>
        public ScriptException()
            : base("Script Exception")
        {

        }

        /// <summary>
        /// 自定义脚本异常
        /// </summary>
        public ScriptException(string message)
            : base(message)
        {

        }

        /// <summary>
        /// 自定义脚本异常
        /// </summary>
        public ScriptException(Exception innerException)
            : base(null, innerException)
        {

        }

        /// <summary>
        /// 自定义脚本异常
        /// </summary>
        public ScriptException(string message, Exception innerException)
            : base(message, innerException)
        {

        }

        /// <summary>
        /// Restores only the base Exception state; the extra properties are not read from the
        /// serialization data here.
        /// </summary>
        protected ScriptException(SerializationInfo info, StreamingContext context)
         : base(info, context) { }

        /// <summary>
        /// 脚本文件描述
        /// </summary>
        public string Description { get; internal set; }

        /// <summary>
        /// 行数
        /// </summary>
        public int Line { get; internal set; }

        /// <summary>
        /// 列数
        /// </summary>
        public int Column { get; internal set; }

        /// <summary>
        /// 错误编号
        /// </summary>
        public int Number { get; internal set; }

        /// <summary>
        /// Like the other properties, Text keeps its default until set inside the assembly.
        /// </summary>
        public string Text { get; internal set; }
    }
}
