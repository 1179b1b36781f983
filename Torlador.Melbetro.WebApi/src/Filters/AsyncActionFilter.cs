/*
 * Asynchronous action filter that wraps the action call in a single method. Before calling next,
 * it awaits the exception check, requires ApiServiceAttribute, runs the executing AOP functions,
 * decrypts a marked argument, validates arguments and initialises a BaseController. If any of
 * these steps sets a result, the method returns without calling next and the action never runs.
 * After the action it checks for an exception result again, and otherwise awaits the executed AOP
 * functions in order.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.WebApi.Security;

namespace Torlador.Melbetro.WebApi.Filters
{
    public class AsyncActionFilter : IAsyncActionFilter
    {
        public async Task OnActionExecutionAsync( ActionExecutingContext context, ActionExecutionDelegate next )
        {
            var _handleResult = await context.HttpContext.HandleExceptionAsync( context.HttpContext.GetRequestToken() );

            // A non-null result from the exception check becomes the response, and next is never
            // called.
            if (_handleResult != null)
            {
                context.Result = new ObjectResult( _handleResult );
                return;
            }

            var _actionDescriptor = context.HttpContext.GetControllerActionDescriptor();
            var _apiServiceNotation = context.HttpContext.GetActionMethodAttribute<ApiServiceAttribute>();
            var _apiControllerSetting = context.HttpContext.GetControllerSetting();
            if (_apiServiceNotation == null)
            {
                context.Result = new ObjectResult( new ErrorResult<MetaCodes>( MetaCodes.W0003, _actionDescriptor.ActionName ) );
                return;
            }

            var aopFactoryService = ServicesContainer.GetService<IApiActionAopFactoryService>();

            var _executingAopFuncList = aopFactoryService.GetActionExecutingAsyncAopList( context );
            // Every function is invoked, and a later non-null response overwrites an earlier one.
            // Values that are not IResponseResult are wrapped in SuccessResult.
            foreach (var _func in _executingAopFuncList)
            {
                var _response = _func.Invoke( context );

                if (_response != null)
                {
                    if (_response is IResponseResult) context.Result = new ObjectResult( _response );
                    else context.Result = new ObjectResult( new SuccessResult( _response ) );
                }
            }

            if (context.Result != null) return;

            //请求数据解密
            var _requestDecrypt = context.ActionDescriptor.EndpointMetadata.OfType<RequestEncryptAttribute>().FirstOrDefault();
            if (_requestDecrypt != null)
            {
                var _service = ServicesContainer.GetService( _requestDecrypt.RequestDecryptService );
                if (_service is IRequestDecryptService)
                {
                    var _rsaKey = "";
                    var _encryptStr = "";
                    if (context.ActionArguments.ContainsKey( _requestDecrypt.RsaKeyMemberName ) && context.ActionArguments[_requestDecrypt.RsaKeyMemberName] != null)
                    {
                        _rsaKey = context.ActionArguments[_requestDecrypt.RsaKeyMemberName].ToString();
                    }

                    if (context.ActionArguments.ContainsKey( _requestDecrypt.EncryptMemberName ) && context.ActionArguments[_requestDecrypt.EncryptMemberName] != null)
                    {
                        _encryptStr = context.ActionArguments[_requestDecrypt.EncryptMemberName].ToString();
                    }
                    // Decryption needs both the key and the encrypted argument to be non-empty.
                    // The URL-decoded ciphertext is decrypted with the referrer host, and the
                    // result replaces the argument before validation sees it.
                    if (!string.IsNullOrEmpty( _rsaKey ) && !string.IsNullOrEmpty( _encryptStr ))
                    {
                        var _requestDecryptService = (IRequestDecryptService)_service;
                        _encryptStr = _encryptStr.UrlDecode();
                        context.ActionArguments[_requestDecrypt.EncryptMemberName] = _requestDecryptService.RequestDecrypt( context.HttpContext.Request.GetUrlReferrerHost(), _encryptStr, _rsaKey );
                    }
                }
            }

            var _argumentArgs = context.ActionDescriptor.EndpointMetadata.OfType<ArgumentRuleAttribute>();
            var _checkResult = context.HttpContext.Request.CheckArguments( context.ActionDescriptor.Parameters.ToArray(), context.ActionArguments, _argumentArgs.ToArray() );
            // All rule failures are merged into one W3099 error, with one message per line.
            if (_checkResult.Length > 0)
            {
                var _errorMsgs = _checkResult.Select( item => item.Msg ).ToArray();
                context.Result = new ObjectResult( new ErrorResult<MetaCodes>( MetaCodes.W3099, string.Join( Environment.NewLine, _errorMsgs ) ) );
            }
            if (context.Result != null) return;
            if (context.Controller is BaseController baseController)
            {
                baseController.InitialAsync( _apiServiceNotation, _apiServiceNotation.IsCheckToken( _apiControllerSetting ), _apiServiceNotation.IsCheckAppAuthorization( _apiControllerSetting ) );
            }
            // next runs the action and the rest of the pipeline. From here on, any replacement
            // result must go on the executed context.
            var _executedContext = await next();

            var _token = context.HttpContext.GetRequestToken();
            // The exception check runs again after the action, so an exception result found now
            // replaces the action's result and skips the executed AOP functions.
            var _executedHandleResult = await context.HttpContext.HandleExceptionAsync( _token );
            if (_executedHandleResult != null)
            {
                _executedContext.Result = new ObjectResult( _executedHandleResult );
                return;
            }
            // The factory resolved before the action supplies the executed list. Each function
            // receives the executing context and is awaited before the next one starts.
            var _executedAopFuncList = aopFactoryService.GetActionExecutedAsyncAopList( context );
            foreach (var _func in _executedAopFuncList)
            {
                await _func.Invoke( context );
            }
        }
    }
}
