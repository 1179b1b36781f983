/*
 * Synchronous MVC action filter that guards each action call and post-processes its result. Before
 * the action it checks for a pending exception result, requires an ApiServiceAttribute, runs the
 * registered executing AOP functions, decrypts a marked argument, validates arguments against
 * ArgumentRuleAttribute rules and then initialises a BaseController. Setting context.Result at any
 * of these steps stops the action from running. After the action it checks for an exception result
 * again and runs the executed AOP functions in order. For GET services marked for response
 * caching, it stores successful results through IApiCacheService.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.WebApi.Security;
using System.Runtime.CompilerServices;

namespace Torlador.Melbetro.WebApi.Filters
{
    public class ActionFilter : IActionFilter
    {
        public void OnActionExecuting( ActionExecutingContext context )
        {
            var _handleResult = context.HttpContext.HandleExceptionAsync( context.HttpContext.GetRequestToken() );
            // IActionFilter is synchronous, so the exception check is waited on here. A non-null
            // result becomes the response and the action is skipped.
            _handleResult.Wait();
            var _vaildResult = _handleResult.Result;
            if (_vaildResult != null)
            {
                context.Result = new ObjectResult( _vaildResult );
                return;
            }

            var _actionDescriptor = context.HttpContext.GetControllerActionDescriptor();
            var _apiServiceNotation = context.HttpContext.GetActionMethodAttribute<ApiServiceAttribute>();
            var _apiControllerSetting = context.HttpContext.GetControllerSetting();
            // Every action reached through this filter must carry ApiServiceAttribute. Without it
            // the request ends with a W0003 error that names the action.
            if (_apiServiceNotation == null)
            {
                context.Result = new ObjectResult( new ErrorResult<MetaCodes>( MetaCodes.W0003, _actionDescriptor.ActionName ) );
                return;
            }

            var aopFactoryService = ServicesContainer.GetService<IApiActionAopFactoryService>();
            var _executingAopFuncList = aopFactoryService.GetExecutingActionAopList( context );
            // All functions run even after one returns a value, so when several return non-null
            // the last response is kept. An IResponseResult is passed through as is, and anything
            // else is wrapped in a SuccessResult.
            foreach (var _func in _executingAopFuncList)
            {
                var _response = _func.Invoke( context );
                if (_response != null)
                {
                    if (_response is IResponseResult) context.Result = new ObjectResult( _response );
                    else context.Result = new ObjectResult( new SuccessResult( _response ) );
                }
            }

            // Any result set so far short-circuits, so decryption and validation never run for a
            // request that already has a response.
            if (context.Result != null) return;

            //请求数据解密
            var _requestDecrypt = context.ActionDescriptor.EndpointMetadata.OfType<RequestEncryptAttribute>().FirstOrDefault();
            // Decryption happens before the argument check so that the rules see the plaintext
            // value rather than the encrypted string.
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
                    // The key argument and the encrypted argument must both be present and
                    // non-empty, or the argument is left as received. Example: if the key member
                    // is missing, the encrypted argument reaches validation unchanged.
                    if (!string.IsNullOrEmpty( _rsaKey ) && !string.IsNullOrEmpty( _encryptStr ))
                    {
                        var _requestDecryptService = (IRequestDecryptService)_service;
                        // The ciphertext is URL-decoded first, then decrypted with the referrer
                        // host and the key. The plaintext replaces the encrypted entry in
                        // ActionArguments, which is what the action receives.
                        _encryptStr = _encryptStr.UrlDecode();
                        context.ActionArguments[_requestDecrypt.EncryptMemberName] = _requestDecryptService.RequestDecrypt( context.HttpContext.Request.GetUrlReferrerHost(), _encryptStr, _rsaKey );
                    }
                }
            }

            var _argumentArgs = context.ActionDescriptor.EndpointMetadata.OfType<ArgumentRuleAttribute>();
            var _checkResult = context.HttpContext.Request.CheckArguments( context.ActionDescriptor.Parameters.ToArray(), context.ActionArguments, _argumentArgs.ToArray() );
            // Each failed rule contributes its Msg, and these are joined with newlines into one
            // W3099 error. Two failures give a two-line message.
            if (_checkResult.Length > 0)
            {
                var _errorMsgs = _checkResult.Select( item => item.Msg ).ToArray();
                context.Result = new ObjectResult( new ErrorResult<MetaCodes>( MetaCodes.W3099, string.Join( Environment.NewLine, _errorMsgs ) ) );
            }
            if (context.Result != null) return;
            // Initialisation runs only after all checks pass. It receives whether token and app
            // authorization checks apply, as decided from the attribute together with the
            // controller setting.
            if (context.Controller is BaseController baseController)
            {
                baseController.InitialAsync( _apiServiceNotation, _apiServiceNotation.IsCheckToken( _apiControllerSetting ), _apiServiceNotation.IsCheckAppAuthorization( _apiControllerSetting ) );
            }
        }

        public void OnActionExecuted( ActionExecutedContext context )
        {
            var _handleResult = context.HttpContext.HandleExceptionAsync( context.HttpContext.GetRequestToken() );
            _handleResult.Wait();
            var _vaildResult = _handleResult.Result;
            if (_vaildResult != null)
            {
                context.Result = new ObjectResult( _vaildResult );
                return;
            }
            // An exception the action threw that nothing handled is left to MVC, and AOP functions
            // and caching are skipped.
            if (context.Exception != null && !context.ExceptionHandled)
            {
                return;
            }

            var aopFactoryService = ServicesContainer.GetService<IApiActionAopFactoryService>();

            var _executedAopFuncList = aopFactoryService.GetExecutedActionAopList( context );
            foreach (var _func in _executedAopFuncList)
            {
                // Executed AOP functions run one at a time in list order, and each is waited on
                // before the next starts.
                _func.Invoke( context ).Wait();
            }
            // Caching needs all three of these: an HttpGetServiceAttribute on the action, a
            // ResponeCacheAttribute giving expiry minutes and channel, and a registered
            // IApiCacheService. If any one is missing, the method ends without caching.
            var _serviceNotation = context.HttpContext.GetActionMethodAttribute<HttpGetServiceAttribute>();
            if (_serviceNotation == null) return;

            var _cacheService = context.HttpContext.GetActionMethodAttribute<ResponeCacheAttribute>();
            if (_cacheService == null) return;

            var _cacheOperationService = ServicesContainer.GetService<IApiCacheService>();
            if (_cacheOperationService == null) return;

            if (context.Result is ObjectResult objResult)
            {
                if (objResult.Value is DataResult result)
                {
                    // Only successful DataResults are cached, so a failure response is never
                    // stored.
                    if (!result.Success) return;

                    _cacheOperationService.PutCacheData( context.HttpContext.Request, result, _cacheService.ExpireMinutes, _cacheService.CacheChannelName );
                }
                if (objResult.Value is JsonResult json)
                {
                    _cacheOperationService.PutCacheData( context.HttpContext.Request, json, _cacheService.ExpireMinutes, _cacheService.CacheChannelName );
                }
                if (objResult.Value is ViewResult view)
                {
                    _cacheOperationService.PutCacheData( context.HttpContext.Request, view, _cacheService.ExpireMinutes, _cacheService.CacheChannelName );
                }
            }
        }
    }
}
