/*
 * Restricts API controller requests by caller IP and by client application authorization. After
 * the HasStarted exit, the pass-through for requests that are not API controller requests and the
 * HandleExceptionAsync exit, Invoke first enforces the controller's access scope. It then builds a
 * list of IApiSourceIpBind rules: ApiServiceIpBindAttribute entries on the action method first,
 * then entries from the IRequestSourceIpCheckService in ServicesContainer. Each rule is checked in
 * list order, authorization before IP, and the first failing rule writes an error response and
 * ends the request. ValidateIPBlackList is a standalone check of the client IP against a list of
 * addresses.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Controllers;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.WebApi.Security;
using Torlador.Melbetro.WebApi.Session;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torlador.Melbetro.WebApi.MiddleWares
{
    /// <summary>
    /// 请求Ip验证中间件扩展
    /// </summary>
    public static class RequestSourceIpAppBuilderExtensions
    {
        /// <summary>
        /// 使用请求Ip验证中间件
        /// </summary>
        /// <param name="app">应用生成器</param>
        /// <param name="requestSourceIpService">请求授权验证服务接口</param>
        /// <returns></returns>
        public static IApplicationBuilder UseRequestSourceIp(this IApplicationBuilder app, IRequestSourceIpCheckService requestSourceIpService)
        {
            return app.UseMiddleware<RequestSourceIpMiddleWare>();
        }
    }

    /// <summary>
    /// 填加请求Ip数据验证到请求数据上下文项
    /// 服务层级:5
    /// </summary>
    public class RequestSourceIpMiddleWare
    {
        private readonly RequestDelegate _next;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="next">请求处理代理</param>
        public RequestSourceIpMiddleWare(RequestDelegate next)
        {
            this._next = next;
        }

        /// <summary>
        /// 中间件执行
        /// </summary>
        /// <param name="context">Http请求上下文</param>
        /// <returns></returns>
        public async Task Invoke(HttpContext context)
        {
            if (context.Response.HasStarted)
            {
                return;
            }

            //如果请求的不是API类接口，则验证将直接通过。
            if (!context.IsApiControllerRequest())
            {
                //执行下级中间件
                await this._next(context);
                return;
            }

            string sessionId = context.GetRequestToken("token", false);

            //处理异常
            var resp = await context.HandleExceptionAsync(sessionId);
            if (resp != null)
            {
                await context.ResponseDataAsync(resp);
                return;
            }

            //按控制器访问范围验证访问IP
            bool _rs_ip = true;
            // _rs_ip starts true, so a controller with no setting, or a scope other than Internal,
            // passes this first stage.
            string remoteIp = context.GetRemoteIp();

            //获取控制器配置
            IControllerSetting? controllerSetting = context.GetControllerSetting();
            if (controllerSetting != null)
            {
                switch (controllerSetting.AccessScope)
                {
                    //内部接口只允许内网IP访问
                    case ApiAccessScope.Internal:
                        // Only the Internal scope restricts the caller, and only to addresses
                        // IpHelper.IsPrivateIp accepts; a rejected caller gets W1006 with its IP.
                        _rs_ip = IpHelper.IsPrivateIp(remoteIp);
                        break;
                }
            }

            if (!_rs_ip)
            {
                await context.ResponseDataAsync(
                       new ErrorResult<MetaCodes>(
                           MetaCodes.W1006,
                           remoteIp)
                );
                return;
            }

            // Order in this list is the checking order, so attribute rules are always evaluated
            // before service rules.
            var ipBinds = new List<IApiSourceIpBind>();

            //获取请求类中的特性IP数据(优先级)
            var controllerActionDescriptor = context.GetControllerActionDescriptor();
            if (controllerActionDescriptor != null)
            {
                // Attributes are read from the action's MethodInfo with inheritance included.
                ApiServiceIpBindAttribute[] ipBinds1 = controllerActionDescriptor.MethodInfo.GetCustomAttributes<ApiServiceIpBindAttribute>(true);
                if (ipBinds1.Length > 0)
                {
                    ipBinds.AddRange(ipBinds1);
                }
            }

            //获取数据库中的IP数据(次优先级)
            IRequestSourceIpCheckService? impl = ServicesContainer.GetService<IRequestSourceIpCheckService>();
            if (impl != null)
            {
                // A null list from the service is replaced by an empty array, so AddRange does not
                // receive null.
                ipBinds.AddRange(impl.GetIpList(context)??new IApiSourceIpBind[0]);
            }

            //获取来自客户端的应用授权
            string authorization = context.GetRequestAuthorization();

            // With an empty list the loop does nothing and the request continues. Example: rules A
            // and B, where A passes both checks and B rejects the IP. B answers W1006 and the loop
            // stops. If B instead rejected the authorization, W6003 with the request URL is sent
            // and B's IP is never checked.
            foreach (var ipBind in ipBinds)
            {
                //验证是授权允许外部域名：如果授权结果为false时
                _rs_ip = ipBind.ValidateUnionApp(authorization);
                if (!_rs_ip)
                {
                    await context.ResponseDataAsync(
                        new ErrorResult<MetaCodes>(
                            MetaCodes.W6003,
                            context.Request.Url())
                    );
                    break;
                }

                //验证ip:如果授权结果为false时
                _rs_ip = ipBind.ValidateIp(remoteIp);
                if (!_rs_ip)
                {
                    await context.ResponseDataAsync(
                        new ErrorResult<MetaCodes>(
                            MetaCodes.W1006,
                            remoteIp)
                    );
                    break;
                }
            }

            //结果为false时，直接拒绝访问
            if (!_rs_ip)
            {
                // The error response was already written inside the loop; only the pipeline is cut
                // short here.
                return;
            }

            //执行下级中间件
            await this._next(context);
        }

        /// <summary>
        /// IP黑名单验证处理
        /// </summary>
        /// <param name="context">请求上下文</param>
        /// <param name="blackList">IP黑名单</param>
        /// <returns></returns>
        public bool ValidateIPBlackList(HttpContext context, params string[] blackList)
        {
            // Returns true unless the client IP equals an entry ignoring case, so an empty list
            // always yields true and the first match stops the scan.
            bool res = true;
            var reqIp = context.Request.GetClientIp();
            foreach (var item in blackList)
            {
                if (reqIp.ToLower() == item.ToLower())
                {
                    res = false;
                    break;
                }
            }

            return res;
        }
    }
}
