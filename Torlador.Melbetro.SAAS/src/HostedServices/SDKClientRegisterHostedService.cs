/*
 * Registers and logs in SDK client types at startup in the background, repeating the whole pass
 * with growing delays while any client fails. ExecuteAsync drives the repeats. DoAction makes one
 * pass over the types from ISDKClientService, logs inside one capture and returns the number of
 * failures.
 */
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.SDK;

namespace Torlador.Melbetro.SAAS.HostedServices;
using Exception = System.Exception;

/// <summary>
/// 向管理端注册SDK
/// </summary>
[MyClass("向管理端注册SDK，并在获得完整reference信息后尝试登录，当SDK未注册成功时，自动延时注册", MyClassAttribute.ClassType.HostedService, MyClassAttribute.UsingMode.Manual)]
public class SDKClientRegisterHostedService : BackgroundService, IHostedService
{
    public SDKClientRegisterHostedService()
    {
    }
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        await Task.Run(() =>
        {
            ISDKClientService? sdkService = ServicesContainer.GetService<ISDKClientService>();
            if (sdkService != null)
            {
                int times=0;
                // DoAction runs before the count check, so there are at most 11 passes: after each
                // failing pass the wait grows by 10 s (10 s, 20 s … 100 s, 550 s in all). Nothing
                // runs if ISDKClientService is not registered.
                while (DoAction(sdkService) > 0 && times < 10)
                {
                    ++times;
                    Thread.Sleep(10000 * times);
                }
            }
        });
    }
    private int DoAction(ISDKClientService sdkService)
    {
        int errCount = 0;
        ILogService logger = ServicesContainer.GetService<ILogService>(LogService.Default);
        Type[] types = sdkService.GetClientTypes();
        // A pass's entries are written between BeginCapture and CommitCapture, framed by a start
        // line and a summary with the failure count.
        logger.BeginCapture("");
        logger.Info(ResultCode.SDKClientRegisterAndLoginOnStartup, $"开始,共{types.Length}个");
        foreach (var type in types)
        {
            try
            {
                //注：要求重新获取，不要重用GetClientTypes的值
                var refer = sdkService.GetSDKReference(type);
                if (refer == null)
                {
                    errCount++;
                    logger.Error(ResultCode.SDKClientGetSDKReferenceIsNull, type.FullName);
                    continue;
                }
                //这几个值不是注解中的，如果不为空，表示自动登录，如果为空，ISDKClientService.SDKClientLogin中会获取最新值
                if (string.IsNullOrEmpty(refer.LoginUrl) || string.IsNullOrEmpty(refer.ClientId) || string.IsNullOrEmpty(refer.Authorization))
                {
                    // A reference lacking any of LoginUrl, ClientId or Authorization is counted as
                    // a failure without a log entry, so it alone can cause another pass.
                    errCount++;
                    continue;
                }
                string msg = "";
                var token = sdkService.SDKClientLogin(type, out msg);
                if (token == null)
                {
                    errCount++;
                    logger.Info(ResultCode.SDKClientLoginError, type.FullName, msg);
                    continue;
                }
                logger.Info(ResultCode.SDKClientLoginOnStartup, type.FullName, msg);
            }
            catch (Exception ex)
            {
                // An exception for one type is counted and logged, so the loop still reaches the
                // remaining types.
                errCount++;
                logger.Info(ResultCode.SDKClientLoginError,  type.FullName,ex.ToString());
            }
        }
        logger.Info(ResultCode.SDKClientRegisterAndLoginOnStartup, $"结束,{errCount}个失败(共{types.Length}个)");
        logger.CommitCapture();
        return errCount;
    }
}
