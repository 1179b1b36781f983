using System;
using System.Linq;
using System.Reflection;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Log;

namespace Torlador.Melbetro.Exception
{
    /// <summary>
    /// 异常处理方法：处理当前提交的异常列表。
    /// </summary>
    public delegate ExceptionHandleResult ExceptionHandle(ExceptionObject[] list);

    /// <summary>
    /// 异常处理服务：IExceptionService.Handle() 把当前提交的异常交给它，HangUp 时其结果即响应内容。
    /// </summary>
    public interface IExceptionHandleService : Core.IService
    {
        ExceptionHandleResult Do(params ExceptionObject[] list);
    }

    /// <summary>
    /// 抛出的错误：代码与文本。
    /// </summary>
    public class MyException : System.Exception
    {
        public string Code { get; private set; }

        public MyException(string code, string message) : base(message)
        {
            Code = code;
        }
    }

    /// <summary>
    /// 以错误代码枚举提交的错误。
    /// </summary>
    public class MyException<T> where T : struct
    {
        public T Code { get; private set; }

        public MyException(T code)
        {
            Code = code;
        }

        /// <summary>
        /// 按代码文本提交错误（ExceptionService 收集，请求结束前处理）。
        /// </summary>
        public string Submit(params string[] args)
        {
            string text = ErrorCodesContainer.FormatErrorText(Code, args);
            string[] parts = text.Split(new[] { "\r\n" }, 2, StringSplitOptions.None);
            return ServicesContainer.GetService<IExceptionService>().Submit(Code.ToString(), Convert.ToInt32(Code), parts.Length > 1 ? parts[0] : "操作失败", parts[parts.Length - 1], OperationType.Exception, LogSourceType.Local);
        }
    }

    public static class ExceptionServiceExtend
    {
        /// <summary>
        /// 提交一个异常对象（代码、代码值、标题、内容）到当前线程的异常容器。
        /// </summary>
        public static string Submit(this IExceptionService service, string code, int codeValue, string title, string content, OperationType type, LogSourceType sourceType)
        {
            if (service is ExceptionService exceptionService)
            {
                return exceptionService.Submit(code, codeValue, title, content, type, sourceType.ToLogSource());
            }
            var exception = new ExceptionObject(code, codeValue, title, content, type, sourceType.ToLogSource());
            ServicesContainer.GetService<IExceptionObjectContainerService>()?.GetContainer().TryAdd(exception.Id, exception);
            return exception.ToString();
        }

        /// <summary>
        /// 处理当前提交的异常：取出它们交给 IExceptionHandleService。
        /// </summary>
        public static ExceptionHandleResult Handle(this IExceptionService service)
        {
            var list = service.GetExceptions(true);
            var handler = ServicesContainer.GetService<IExceptionHandleService>();
            if (handler == null)
            {
                return service.HandleAsync().Result;
            }
            return handler.Do(list);
        }

        /// <summary>
        /// 以指定的方法处理当前提交的异常。
        /// </summary>
        public static ExceptionHandleResult Handle(this IExceptionService service, ExceptionHandle handler)
        {
            return handler(service.GetExceptions(true));
        }
    }
}

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 错误代码文本：取枚举项的 Text 特性，以参数格式化（参数少于占位符时以空串补足）。
    /// </summary>
    public static class ErrorCodesContainer
    {
        public static string FormatErrorText<T>(T code, params object[] args) where T : struct
        {
            FieldInfo field = typeof(T).GetField(code.ToString());
            TextAttribute text = field?.GetCustomAttributes<TextAttribute>(false).FirstOrDefault();
            if (text == null)
            {
                return code.ToString();
            }
            object[] values = new object[Math.Max(10, args?.Length ?? 0)];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = args != null && i < args.Length ? (args[i] ?? "") : "";
            }
            return string.Format(text.Text, values);
        }
    }
}

namespace Torlador.Melbetro.Exception
{
    /// <summary>
    /// 以错误代码提交错误（Web层的 ExtendMethods.SubmitError）
    /// </summary>
    public static class ExtendMethods
    {
        public static void SubmitError(Web.ErrorCodes code, OperationType type, params string[] args) => Web.ExtendMethods.SubmitError(code, type, args);
    }
}
