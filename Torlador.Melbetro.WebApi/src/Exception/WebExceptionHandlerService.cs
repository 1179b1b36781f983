/*
 * Turns an exception object into a failed DataResult whose text is a header line followed by the
 * message. Commit, Hide and Throw build identical text and differ only in the boolean given to
 * ExceptionHandleResult: false for Hide, true for Commit and Throw. A system exception outside
 * debug mode gets a fixed pointer to the logs in place of its own message.
 */
using System;
using System.Threading.Tasks;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Exception;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.WebApi.Exception
{
    /// <summary>
    /// 全局异常处理服务
    /// </summary>
    public class WebExceptionHandlerService : BaseService, Torlador.Melbetro.Exception.IExceptionHandlerService
    {
        /// <inheritdoc />
        public string Key => typeof(WebExceptionHandlerService).GUID.ToString();

        /// <inheritdoc />
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        /// <inheritdoc />
        public bool IsEnable { get; set; } = true;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="isDebug"></param>
        public WebExceptionHandlerService(bool isDebug = false) : base(isDebug) {
            Priority = 10;
        }

        /// <inheritdoc />
        public ExceptionHandleResult Commit(ExceptionObject exception)
        {
            bool is_debug=IsDebug;
            // Example: ErrorTimeString "12:00:01", Title "Save" and Code "E1" on a system
            // exception outside debug mode give "[12:00:01]-Save(E1):\r\n查看日志详情\r\n". In debug
            // mode, or for a non-system exception, the second line is the exception's Message
            // instead.
            string msg= $"[{exception.ErrorTimeString}]-{exception.Title}({exception.Code}):\r\n{(exception.IsSystem && !is_debug?"查看日志详情":exception.Message)}"+"\r\n";
            return new ExceptionHandleResult( true,new DataResult(false, msg) );
        }

        /// <inheritdoc />
        public ExceptionHandleResult Hide(ExceptionObject exception)
        {
            bool is_debug=IsDebug;
            string msg = $"[{exception.ErrorTimeString}]-{exception.Title}({exception.Code}):\r\n{(exception.IsSystem && !is_debug?"查看日志详情":exception.Message)}"+"\r\n";
            // Same text as Commit; only the first argument of ExceptionHandleResult is false here.
            return new ExceptionHandleResult( false,new DataResult(false, msg ) );
        }

        /// <inheritdoc />
        public ExceptionHandleResult Throw(ExceptionObject exception)
        {
            
            bool is_debug=IsDebug;
            string msg = $"[{exception.ErrorTimeString}]-{exception.Title}({exception.Code}):\r\n{(exception.IsSystem && !is_debug?"查看日志详情":exception.Message)}"+"\r\n";

            return new ExceptionHandleResult( true,new DataResult(false, msg) );

        }

        /// <inheritdoc />
        public Task<ExceptionHandleResult> ExecuteAsync(params object[] args)
        {
            throw new System.NotImplementedException();
        }

        /// <inheritdoc />
        public override IMonitorInfo GetMonitorInfo()
        {
            throw new System.NotImplementedException();
        }
    }
}
