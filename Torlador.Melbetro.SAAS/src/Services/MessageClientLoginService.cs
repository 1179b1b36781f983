using Torlador.Melbetro.Core;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.SAAS.Core;
using Torlador.Melbetro.SAAS.Entities;

namespace Torlador.Melbetro.SAAS.Services
{
    /// <summary>
    /// 消息客户端登录服务
    /// </summary>
    public class MessageClientLoginService : BaseService, IMessageClientLoginService
    {
        #region 生命周期

        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        public MessageClientLoginService() : base(false)
        {
        }

        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);

        #endregion

        #region 公共方法

        /// <summary>
        /// 检查客户端配置
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="hostKey"></param>
        /// <param name="authorizationCode"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        public bool CheckClientHost(IOwner owner, string hostKey, string authorizationCode, string description)
        {
            return true;
        }

        /// <summary>
        /// 注册客户端端点配置
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="hostKey"></param>
        /// <param name="authorizationCode"></param>
        /// <param name="interval"></param>
        /// <param name="hostProgram"></param>
        /// <param name="fromIp"></param>
        public IMessageClientApplication RegisterClientHost(IOwner owner, string hostKey, string authorizationCode, int interval, string hostProgram, string fromIp)
        {
            return null;
        }

        /// <summary>
        /// 更新端点状态
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="clientId"></param>
        /// <param name="hostKey"></param>
        /// <param name="status"></param>
        public void UpdateClientHostStatus(IOwner owner, string clientId, string hostKey, string status)
        {
        }

        #endregion
    }
}
