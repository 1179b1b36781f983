/*
 * Wraps API action results before they execute and logs them afterwards. Beforehand, a ViewResult
 * value becomes HTML content, ProblemDetails become a failure DataResult and other plain values a
 * success DataResult. These are serialized with System.Text.Json options picked from the
 * x-json-formatter header, and actions marked for encryption may have their result replaced by the
 * encryption service's output. Afterwards, for API-service actions with logging enabled, it sets
 * x-timing-ms and logs the request on a background thread.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Controllers;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.WebApi.Security;
using System.Text.Json;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc.Formatters;
using System.Text.Json.Serialization;
using System;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Exception;
using System.Threading;
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.WebApi.Filters
{
    public class ResultFilter : IResultFilter
    {
        public void OnResultExecuting(ResultExecutingContext context)
        {
            //找到经过path变量后的实际执行的接口函数
            var descriptor = context.HttpContext.GetControllerActionDescriptor();
            // Non-controller endpoints (null descriptor) and void actions keep their result
            // untouched.
            if (descriptor == null) return;
            //无返回结果函数
            if (descriptor.MethodInfo.ReturnType == typeof(void)) return;

            //普通网页页面
            if (context.Result is ObjectResult)
            {
                ObjectResult uoriginRes = (ObjectResult)context.Result;
                // A ViewResult inside an ObjectResult becomes HTML from its ToString text and
                // skips both wrapping and encryption.
                if (uoriginRes.Value is ViewResult)
                {
                    context.Result = new ContentResult()
                    {
                        Content = uoriginRes.Value.ToString(),
                        ContentType = "text/html; charset=utf-8"
                    };
                    return;
                }


                //申请并设置Json格式化属性，原理是通过管道方式订阅序列化类型
                JsonSerializerOptions options = new JsonSerializerOptions(JsonSerializerDefaults.General);
                //判断请求头中是否存在序列化类型
                if (context.HttpContext.Request.Headers.ContainsKey("x-json-formatter"))
                {
                    // The header is lowercased, so the match ignores case; only "web" selects the
                    // web defaults (camelCase names, case-insensitive reading).
                    if (context.HttpContext.Request.Headers["x-json-formatter"]
                        .ToString().ToLower()=="web")
                    {
                        //存在按照web标准重新设置序列化类型
                        options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
                    }
                }
                //设置枚举为字符类型
                options.Converters.Add(new JsonStringEnumConverter(null, true));
                // the formatter makes the options read-only, which since .NET 8 needs a resolver
                options.TypeInfoResolver = new System.Text.Json.Serialization.Metadata.DefaultJsonTypeInfoResolver();

                // The formatter is kept on the original result, which matters for values already
                // implementing IResponseResult, since they keep this result.
                uoriginRes.Formatters.Add(new SystemTextJsonOutputFormatter(options));


                if (uoriginRes.Value is ProblemDetails)//请求问题返回结果
                {
                    // Failure envelope: code "-1", success false, a message with the request URL
                    // and the ProblemDetails as data; returning here skips encryption.
                    var reqFailRes = new DataResult(
                        "-1",
                            false, 
                            $"API请求失败，URL:{context.HttpContext.Request.Url()}",
                            uoriginRes.Value
                        );
                    context.Result = new ObjectResult(reqFailRes);
                    return;
                }
                else if (!(uoriginRes.Value is IResponseResult))//数据数据返回
                {
                    // Success envelope: for example, an action returning 42 yields DataResult("0",
                    // true, "", 42).
                    var originRes = new DataResult(0.ToString(System.Globalization.CultureInfo.InvariantCulture), true, "", uoriginRes.Value);
                    var dataRes = new ObjectResult(originRes);
                    dataRes.Formatters.Add(new SystemTextJsonOutputFormatter(options));

                    context.Result = dataRes;
                }

            }

            #region 下载加密
            //获取接口服务Attribute对象
            var tag = context.ActionDescriptor.EndpointMetadata.OfType<ApiServiceAttribute>().FirstOrDefault();
            // Encryption needs ApiServiceAttribute, a result that is still an ObjectResult, and an
            // encryption service type that resolves from the container.
            if (tag == null) return;


            if (!(context.Result is ObjectResult)) return;

            //接口响应加密Attribute
            var attribute = context.ActionDescriptor.EndpointMetadata.OfType<ResponeEncryptAttribute>().FirstOrDefault();
            if (attribute == null || attribute.ResponeEncryptService == null) return;

            var svr = ServicesContainer.GetService(attribute.ResponeEncryptService);
            if (svr == null) return;

            #region 请求加密

            if (svr is IResponeEncryptService)
            {

                // Runs only when at least one encrypted field is named. The whole value's ToString
                // text goes to the service, and the task's Result, read synchronously, replaces
                // the result.
                if (attribute.EncryptedFields.Length > 0)
                {
                    //指定参数加密,由实现类解析参数
                    var data = ((ObjectResult)context.Result).Value.ToString();
                    var encryptedData = ((IResponeEncryptService)svr).ResponeEncryptAsync(context.HttpContext, data);
                    
                    context.Result = new ObjectResult(encryptedData.Result);
                }

            }
            #endregion
            #endregion

        }

        public void OnResultExecuted(ResultExecutedContext context)
        {
            //获取接口服务Attribute对象
            ApiServiceAttribute apiService = context.ActionDescriptor
                .EndpointMetadata.OfType<ApiServiceAttribute>().FirstOrDefault();

            if (apiService == null) return;
            // Timing and logging apply only to API-service actions whose LogStatus is Enable.
            if (apiService.LogStatus != ApiLogStatus.Enable) return;

            //写入接口日志
            object _requestTimeObj = (long)0;
            long _reponseTime = DateTime.Now.ToLongTimeStamp();
            context.HttpContext.Items.TryGetValue("request_timing_begin", out _requestTimeObj);
            // A missing or non-long start timestamp gives 0, which skips the header and is logged
            // as the request time.
            var _requestTime = _requestTimeObj is long _beginTime ? _beginTime : 0L;
            
            // For example, start 1000 and end 1250 give x-timing-ms 250, in ToLongTimeStamp units;
            // the header is only set while the response has not started.
            if (_requestTime>0&&!context.HttpContext.Response.HasStarted)
            {
                long _executingTime = _reponseTime - _requestTime;
                context.HttpContext.Response.Headers["x-timing-ms"] = _executingTime.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }


            var logSvr = ServicesContainer.GetService<IApiLogService>();
            if (logSvr != null)
            {
                var _info = context.HttpContext.Request.GetClientInfo(context.HttpContext.GetRequestToken());
                var _requestData = context.HttpContext.Request.GetRequestData();
                // Response text is chosen by result type: ObjectResult value text, ContentResult
                // content, a fixed note for EmptyResult, else the result's ToString, and finally a
                // note naming the type.
                string _responseData = "";
                if(context.Result is ObjectResult)
                    _responseData = ((ObjectResult)context.Result).Value.ToString();
                if (context.Result is ContentResult)
                    _responseData = ((ContentResult)context.Result).Content;
                if (context.Result is EmptyResult)
                    _responseData = "返回空内容";
                if (string.IsNullOrEmpty(_responseData) && context.Result != null)
                    _responseData = context.Result.ToString();
            
                if (string.IsNullOrEmpty(_responseData))
                    _responseData = "不可序列化返回内容,返回类型为:" + context.Result.GetType().FullName;

                

                // All data is captured on the request thread; the background worker only calls the
                // log service, so the response is not delayed and the thread does not keep the
                // process alive.
                Thread thd = new Thread(() => {
                    var excepSvr = ServicesContainer.GetService<IExceptionService>();
                    try
                    {
                        logSvr.BeginCapture();
                        logSvr.LogRequest(apiService.Description, _requestTime, _reponseTime,
                            _requestData.ToString(true),
                            _responseData,
                            _info);

                        // Any failure in capture, logging or commit becomes a warning hook instead
                        // of escaping the thread, where an unhandled exception would end the
                        // process.
                        logSvr.CommitCapture(1000);
                    }
                    catch (System.Exception ex)
                    {
                        new ExceptionHook<MetaCodes>(MetaCodes.W2008, ex.Message)
                            .Submit(OperationType.CommitAndWarn);
                    }

                    // Started after logging, whether or not logging failed; the returned task is
                    // not awaited.
                    excepSvr?.HandleAsync();

                });
                thd.IsBackground = true;
                thd.Start();
            }



        }
    }
}
