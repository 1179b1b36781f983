using System.Collections.Concurrent;
namespace Torlador.Melbetro.Exception
{
    /// <summary>
    /// 异常对象容器服务
    /// </summary>
    public interface IExceptionObjectContainerService:Core.IService
    {
        /// <summary>
        /// 获取容器
        /// </summary>
        /// <returns></returns>
        ConcurrentDictionary<string, ExceptionObject> GetContainer();
    }
}
