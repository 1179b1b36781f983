using System.Reflection;
using Torlador.Melbetro.Account.Core;
using Torlador.Melbetro.Account.Handlers;
using Torlador.Melbetro.Account.Services;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.WebApi;

namespace Torlador.Melbetro.Account
{
    /// <summary>
    /// 插件配置类
    /// </summary>
    public class Config
    {
        private static ApiMetaPlugin _config;

        /// <summary>
        /// 获取插件配置
        /// </summary>
        public static ApiMetaPlugin GetConfig()
        {
            return _config;
        }

        /// <summary>
        /// 插件初始化(只在第一次调用时注册服务)
        /// </summary>
        /// <param name="dbSession">数据库会话</param>
        /// <param name="adapterService">宿主提供的账户适配服务(应用查找、授权码解密、图形验证码、业务会话)</param>
        public static ApiMetaPlugin InitialConfig(IDBSession dbSession, IAccountAdapterService adapterService)
        {
            if (_config == null)
            {
                MyType.InitialEnum<ChannelType>(LangCode.zh_CN);
                MyType.InitialEnum<CaptchaUsageType>(LangCode.zh_CN);

                ServicesContainer.AddServices(adapterService, new AccountService(), new AccountSessionService(), new ClientKeyPairService(), new UserLoginMessageHandler());

                _config = new ApiMetaPlugin(Assembly.GetExecutingAssembly(), "账户服务", dbSession)
                {
                    ErrorCodeStart = (int)ResultCode.Start,
                    ErrorCodeEnd = (int)ResultCode.End
                };
            }
            return _config;
        }
    }
}
