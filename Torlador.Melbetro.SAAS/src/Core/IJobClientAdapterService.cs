using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.Entities;
using Torlador.Melbetro.SAAS.HostedServices;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    ///  任务调度客户端服务器用适配服务
    /// </summary>
    public interface IJobClientAdapterService : IService
    {
        /// <summary>
        ///  获取客户端配置
        /// </summary>
        /// <returns></returns>
        JobClientConfig GetJobClientConfig();
    }
}
