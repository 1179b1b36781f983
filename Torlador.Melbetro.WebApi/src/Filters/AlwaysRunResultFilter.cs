/*
 * Always-run result filter that shapes object results into the API's DataResult envelope. Before
 * the result executes, it turns a view value into HTML content and picks JSON options from the
 * x-json-formatter header. It then wraps ProblemDetails as a failed DataResult and any other
 * non-IResponseResult value as a successful one, and can encrypt the whole response. After the
 * result executes, it logs the request and response on a background thread when the action's
 * ApiServiceAttribute enables logging.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Formatters;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.WebApi.Security;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Torlador.Melbetro.WebApi.Filters
{
    public class AlwaysRunResultFilter : IAlwaysRunResultFilter
    {
        public void OnResultExecuting( ResultExecutingContext context )
        {
            //100-199 指示信息――表示请求已接收，继续处理。
            //200-299 成功――表示请求已被成功接收、理解、接受。
            //300-399 重定向――要完成请求必须进行更进一步的操作。
            //400-499 客户端错误――请求有语法错误或请求无法实现。
            //500-599 服务器端错误――服务器未能实现合法的请求。

            var _actionDescriptor = context.HttpContext.GetControllerActionDescriptor();
            // Results that did not come from a controller action, and actions declared void, are
            // left exactly as produced.
            if (_actionDescriptor == null)
            {
                return;
            }

            if (_actionDescriptor.MethodInfo.ReturnType == typeof( void ))
            {
                return;
            }

            if (context.Result is ObjectResult)
            {
                var _obj = (ObjectResult)context.Result;

                // A ViewResult value is sent as HTML built from its ToString, which bypasses JSON
                // formatting and encryption.
                if (_obj.Value is ViewResult)
                {
                    context.Result = new ContentResult()
                    {
                        Content = _obj.Value.ToString(),
                        ContentType = "text/html; charset=utf-8"
                    };
                    return;
                }
                var _jsonOption = new JsonSerializerOptions( JsonSerializerDefaults.General );
                if (context.HttpContext.Request.Headers.ContainsKey( "x-json-formatter" ))
                {
                    if (context.HttpContext.Request.Headers["x-json-formatter"].ToString().ToLower() == "web")
                    {
                        _jsonOption = new JsonSerializerOptions( JsonSerializerDefaults.Web );
                    }
                }
                // Enums are written as their names rather than numbers under either option set.
                _jsonOption.Converters.Add( new JsonStringEnumConverter() );
                // the formatter makes the options read-only, which since .NET 8 needs a resolver
                _jsonOption.TypeInfoResolver = new System.Text.Json.Serialization.Metadata.DefaultJsonTypeInfoResolver();

                // This formatter stays on the original result, which is what gets sent when its
                // value is already an IResponseResult.
                _obj.Formatters.Add( new SystemTextJsonOutputFormatter( _jsonOption ) );
                if (_obj.Value is ProblemDetails)
                {
                    // ProblemDetails is wrapped as a failed DataResult with code -1, the request
                    // URL in the message and the details as data. Returning here also skips
                    // encryption.
                    context.Result = new ObjectResult( new DataResult( "-1", false,
                        $"API请求失败，URL:{context.HttpContext.Request.Url()}", _obj.Value ) );
                    return;
                }

                else if (!(_obj.Value is IResponseResult))
                {
                    // Any other plain value is wrapped as a successful DataResult with code 0. The
                    // new result gets its own formatter because it starts with none.
                    var _res = new ObjectResult( new DataResult( "0", true, "", _obj.Value ) );
                    _res.Formatters.Add( new SystemTextJsonOutputFormatter( _jsonOption ) );
                    context.Result = _res;
                }
            }

            //响应数据加密
            if (!(context.Result is ObjectResult)) return;
            var _responeEncrypt = context.ActionDescriptor.EndpointMetadata.OfType<ResponeEncryptAttribute>().FirstOrDefault();

            // Encryption applies only when the action carries a ResponeEncryptAttribute naming a
            // service type, that type resolves from the container, and it implements
            // IResponeEncryptService.
            if (_responeEncrypt == null || _responeEncrypt.ResponeEncryptService == null) return;

            var _service = ServicesContainer.GetService( _responeEncrypt.ResponeEncryptService );
            if (_service == null) return;

            if (_service is IResponeEncryptService)
            {
                if (_responeEncrypt.EncryptedFields.Length == 0)
                {
                    // With no fields listed, the value's ToString output is encrypted and the
                    // encrypted string becomes the new result value. The async call is blocked on
                    // with Result because this filter is synchronous.
                    var _objectStr = ((ObjectResult)context.Result).Value.ToString();
                    var _encryptStr = ((IResponeEncryptService)_service).ResponeEncryptAsync( context.HttpContext, _objectStr ).Result;
                    context.Result = new ObjectResult( _encryptStr );
                }
                else
                {
                    foreach (var _ in _responeEncrypt.EncryptedFields)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Logs the request only when LogStatus is Enable.
        /// </summary>
        public void OnResultExecuted( ResultExecutedContext context )
        {
            var _apiService = context.ActionDescriptor.EndpointMetadata.OfType<ApiServiceAttribute>().FirstOrDefault();
            if (_apiService == null) return;
            if (_apiService.LogStatus == ApiLogStatus.Enable)
            {
                object _obj = 0L;
                long _requestTime = 0;
                var _responseTime = DateTime.Now.ToLongTimeStamp();
                // If the begin timestamp was never stored, TryGetValue sets _obj to null and the
                // request time falls back to 0. A stored value must be a boxed long for the cast
                // to succeed.
                context.HttpContext.Items.TryGetValue( "request_timing_begin", out _obj );
                _requestTime = _obj == null ? 0 : (long)_obj;
                var logSvr = ServicesContainer.GetService<IApiLogService>();
                if (logSvr != null)
                {
                    var _info = context.HttpContext.Request.GetClientInfo( context.HttpContext.GetRequestToken() );
                    var _requestData = context.HttpContext.Request.GetRequestData();
                    var _responseData = "";
                    // The response text depends on the result type: an ObjectResult gives its
                    // value as a string, a ContentResult gives its content, and EmptyResult gives
                    // a fixed note. Any other result falls back to its own ToString.
                    if (context.Result is ObjectResult)
                    {
                        _responseData = ((ObjectResult)context.Result).Value.ToString();
                    }
                    if (context.Result is ContentResult)
                    {
                        _responseData = ((ContentResult)context.Result).Content;
                    }
                    if (context.Result is EmptyResult)
                    {
                        _responseData = "返回空内容";
                    }
                    if (string.IsNullOrEmpty( _responseData ) && context.Result != null) _responseData = context.Result.ToString();
                    if (string.IsNullOrEmpty( _responseData ))
                    {
                        _responseData = $"不可序列化返回内容,返回类型为:{context.Result.GetType().FullName}";
                    }

                    // Client info, request data and response text are captured on the request
                    // thread, because the HttpContext is not meant to be used once the request
                    // ends. Being a background thread, it does not keep the process alive.
                    new Thread( async () =>
                    {
                        var _exService = ServicesContainer.GetService<Torlador.Melbetro.Exception.IExceptionService>();
                        try
                        {
                            // BeginCapture, LogRequest and CommitCapture run in this order. A
                            // failure in any of them is reported as a W2008 exception hook with
                            // CommitAndError.
                            logSvr.BeginCapture( null );
                            logSvr.LogRequest( _apiService.Description, _requestTime, _responseTime,
                                _requestData.ToString( true ), _responseData, _info );
                            logSvr.CommitCapture( 1000, null );
                        }
                        catch (System.Exception exp)
                        {
                            new Hook.ExceptionHook<MetaCodes>( MetaCodes.W2008, exp.Message ).Submit(
                                Torlador.Melbetro.Exception.OperationType.CommitAndError );
                        }
                        try
                        {
                            // Pending exceptions are then handled through the exception service,
                            // and any error from that step is discarded so the thread does not
                            // throw.
                            if (_exService != null) await _exService.HandleAsync();
                        }
                        catch (System.Exception)
                        {
                        }
                    } )
                    { IsBackground = true }.Start();
                }
            }
        }
    }
}
