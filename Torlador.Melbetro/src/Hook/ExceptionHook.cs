using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Log;

namespace Torlador.Melbetro.Hook
{
    /// <summary>
    /// 异常钩子：把结果代码提交给异常服务（IExceptionService）
    /// </summary>
    /// <typeparam name="T">结果代码枚举</typeparam>
    public class ExceptionHook<T> where T : Enum
    {
        private readonly IExceptionService? _exceptionService;

        /// <summary>
        /// 结果代码
        /// </summary>
        protected T Code { get; }

        /// <summary>
        /// 文本格式化参数
        /// </summary>
        protected string[] Args { get; }

        /// <summary>
        /// 使用已注册的异常服务
        /// </summary>
        public ExceptionHook(T code, params string[] args) : this(null, code, args)
        {
        }

        /// <summary>
        /// 使用指定的异常服务
        /// </summary>
        public ExceptionHook(IExceptionService? exceptionService, T code, params string[] args)
        {
            _exceptionService = exceptionService;
            Code = code;
            Args = args ?? Array.Empty<string>();
        }

        /// <summary>
        /// 提交异常（CommitAndError，来源System）
        /// </summary>
        /// <returns>异常记录</returns>
        public string Submit()
        {
            return Submit(OperationType.CommitAndError, LogSource.System);
        }

        /// <summary>
        /// 提交异常（来源Operation）
        /// </summary>
        public string Submit(OperationType exceptionType)
        {
            return Submit(exceptionType, LogSource.Operation);
        }

        /// <summary>
        /// 提交异常
        /// </summary>
        /// <param name="exceptionType">操作类型，Throw时直接抛出异常</param>
        /// <param name="source">来源类型</param>
        /// <returns>异常记录</returns>
        public string Submit(OperationType exceptionType, LogSource source)
        {
            var service = GetExceptionService();
            if (service != null)
            {
                return SubmitTo(service, exceptionType, source);
            }
            // No exception service resolves (before Regist, or after the licence window): the text
            // goes to the console, and Throw still throws.
            var text = $"({Code}){EnumsContainer.FormatResultCodeText(Code.GetType(), Code.ToString(), LangCode.zh_CN, Args)}";
            if (exceptionType == OperationType.Throw)
            {
                throw new System.Exception(text);
            }
            Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss fff} [{exceptionType}] {text}");
            return text;
        }

        /// <summary>
        /// 抛出异常
        /// </summary>
        public string Throw()
        {
            return Submit(OperationType.Throw, LogSource.System);
        }

        /// <summary>
        /// 抛出异常
        /// </summary>
        public string Throw(LogSource source)
        {
            return Submit(OperationType.Throw, source);
        }

        /// <summary>
        /// 交给异常服务
        /// </summary>
        protected virtual string SubmitTo(IExceptionService service, OperationType exceptionType, LogSource source)
        {
            return service.Submit(Code, exceptionType, source, Args);
        }

        private IExceptionService? GetExceptionService()
        {
            if (_exceptionService != null)
            {
                return _exceptionService;
            }
            return ServicesContainer.GetService<IExceptionService>();
        }
    }

    /// <summary>
    /// 异常钩子（结果代码类型在运行时确定）
    /// </summary>
    public class ExceptionHook : ExceptionHook<Enum>
    {
        /// <summary>
        /// 使用已注册的异常服务
        /// </summary>
        public ExceptionHook(Enum code, params string[] args) : base(code, args)
        {
        }

        /// <summary>
        /// 按代码的实际枚举类型提交
        /// </summary>
        /// <remarks>Not through dynamic: it binds an enum internal to another assembly as System.Enum.</remarks>
        protected override string SubmitTo(IExceptionService service, OperationType exceptionType, LogSource source)
        {
            var submit = typeof(IExceptionService).GetMethods().Single(m => m.Name == nameof(IExceptionService.Submit) && m.GetParameters().Length == 4);
            return (string)submit.MakeGenericMethod(Code.GetType()).Invoke(service, System.Reflection.BindingFlags.DoNotWrapExceptions, null, new object[] { Code, exceptionType, source, Args }, null);
        }
    }
}
