/*
 * Registers each SDK client type with the management side at startup and logs it in, repeating the
 * whole pass with growing delays while any type fails. ExecuteAsync resolves ISDKClientService
 * from ServicesContainer and runs DoAction on a worker thread. DoAction tries every client type
 * and returns how many failed. Retrying stops once a pass has no failures or after ten retries.
 */
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Config;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.SDK;
using Torlador.Melbetro.SAAS.Entities;
using System;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS.HostedServices
{
    /// <summary>
    /// 启动时，向管理端注册SDK，并在获得完整reference信息后尝试登录，当SDK未注册成功时，自动延时注册
    /// </summary>
    [MyClass("向管理端注册SDK，并在获得完整reference信息后尝试登录，当SDK未注册成功时，自动延时注册", MyClassAttribute.ClassType.Service)]
    public class SDKClientRegisterService : BackgroundService
    {
        public SDKClientRegisterService()
        {
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            await Task.Run(() =>
            {
                // If no ISDKClientService is registered, nothing is registered or logged in and no
                // retry happens.
                var sdkservice = ServicesContainer.GetService<ISDKClientService>(null);
                if (sdkservice != null)
                {
                    var times = 0;
                    // DoAction runs before times is checked, so there are up to 11 passes; the
                    // waits grow as 10s, 20s, … 100s, which is 550s in total.
                    while (this.DoAction(sdkservice) > 0 && times < 10)
                    {
                        times++;
                        Thread.Sleep(10 * 1000 * times);
                    }
                }
            });
        }

        /// <summary>
        /// Counts one failure per type for any of these: a null reference, incomplete login
        /// settings, a rejected login or an exception.
        /// </summary>
        private int DoAction(ISDKClientService service)
        {
            int result = 0;
            var logger = ServicesContainer.GetService<ILogService>(new LogService(LogLevel.INFO, false));
            var sdkTypes = service.GetClientTypes();
            logger.BeginCapture("");
            logger.Info(ResultCode.SDKClientRegisterAndLoginOnStartup, $"开始,共{sdkTypes.Length}个");
            foreach (var type in sdkTypes)
            {
                try
                {
                    //先注册SDK
                    //发送SDK信息到管理端，在方法中获得SDK Reference信息
                    var sdkreference = service.GetSDKReference(type);
                    if (sdkreference == null)
                    {
                        result++;
                        logger.Error(ResultCode.SDKClientGetSDKReferenceIsNull, type.FullName);
                        //如果管理端不存在此SDK类型，则返回空
                        //找不到SDK类型或执行SDKClient.Initialization异常，返回空
                        continue;
                    }

                    // A type with no LoginUrl, ClientId or ClientSecret is skipped but still
                    // counted as failed, so it causes another pass.
                    if (string.IsNullOrEmpty(sdkreference.LoginUrl) || string.IsNullOrEmpty(sdkreference.ClientId) || string.IsNullOrEmpty(sdkreference.ClientSecret))
                    {
                        result++;
                        //如果LoginUrl未配置，则不登录
                        continue;
                    }
                    //执行登录
                    var client = service.SDKClientLogin(type, out var message);
                    // A null client with its message is logged as a login error, and the loop
                    // moves on to the next type.
                    if (client == null)
                    {
                        //登录被拒绝，记为失败，稍后重试
                        result++;
                        logger.Info(ResultCode.SDKClientLoginError, type.FullName, message);
                        continue;
                    }
                    logger.Info(ResultCode.SDKClientLoginOnStartup, type.FullName, message);
                }
                catch (Exception ex)
                {
                    //登录异常，记日志，继续登录后续项
                    result++;
                    // The exception is logged at Info level, and the loop goes on to the remaining
                    // types.
                    logger.Info(ResultCode.SDKClientLoginError, type.FullName, ex.ToString());
                }
            }
            logger.Info(ResultCode.SDKClientRegisterAndLoginOnStartup, $"结束,共{result}/{sdkTypes.Length}个失败");
            logger.CommitCapture("");
            // Zero ends the retry loop in ExecuteAsync.
            return result;
        }
    }
}
