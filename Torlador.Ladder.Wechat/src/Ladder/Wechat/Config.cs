/*
 * Builds the plugin's PluginConfig and registers its services with ServicesContainer. The services
 * are added on every call, but the config itself is built once and cached in a static field, so
 * later calls return the same object. That object holds the executing assembly, the error code
 * range, the model types and the controller types.
 */
using System;
using Torlador.Ladder.Wechat.Models;
using Torlador.Melbetro;
using Torlador.Melbetro.Interface;
using System.Reflection;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Ladder;
using Torlador.Hermes.Wechat.Services;
using Torlador.Melbetro.Web;
using Torlador.Melbetro.Web.Core;
using Torlador.Melbetro.Utility;
using Torlador.Melbetro.ModelProvider;
using Torlador.Melbetro.Controller;
using Torlador.Ladder.Wechat.Controllers;
namespace Torlador.Ladder.Wechat
{
    public class Config
    {
        /// <summary>
        /// Holds the config built on the first call and shared by all later calls.
        /// </summary>
        static PluginConfig _config;

        /// <summary>
        /// 初始化信息
        /// </summary>
        /// <param name="dbSession"></param>
        /// <returns></returns>
        public static PluginConfig GetConfig(IDBSession dbSession, string path = null)
        {
            //添加服务
            ServicesContainer.AddService(new DataStorage(dbSession), new WxAuthService(), new WxAppService());
            //提供本地加密服务
            ServicesContainer.AddService(new WxPayService());
            // Only the first call's path reaches the PluginConfig constructor; later calls return
            // the cached config and ignore their path argument. The AddService calls above still
            // run every time.
            if (_config == null)
            {
                //系统配置信息
                _config = new PluginConfig(Assembly.GetExecutingAssembly(), path, "Ladder");
                //错误代码区段，手机端展示
                _config.ErrorCodeStart = 10000;
                // The plugin's error codes occupy the range 10000 to 10999, inclusive of both
                // ends.
                _config.ErrorCodeEnd = 10999;
                //注册模型类型
                _config.ModelTypes = new Type[]
                {
                    typeof(VxPayInfo),
                    typeof(VxRefundInfo),
                    typeof(VxTMessage),
                    typeof(VxConfig),
                    typeof(VxAppPoster),
                    typeof(VxUserInfo)
                };
                //注册控制器
                _config.Controllers = new Type[]
                {
                    typeof(WxApiController),
                    typeof(WxAppController),
                    typeof(WxPayController)
                };
            }
            return _config;
        }
    }
}
