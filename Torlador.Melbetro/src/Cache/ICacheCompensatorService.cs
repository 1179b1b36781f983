using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Cache
{
    /// <summary>
    /// 缓存补偿器服务接口
    /// </summary>
    public interface ICacheCompensatorService:IService
    {
        /// <summary>
        /// 缓存通道名称
        /// </summary>
        string ChannelName { get; }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        object GetData(string key);
    }
}
