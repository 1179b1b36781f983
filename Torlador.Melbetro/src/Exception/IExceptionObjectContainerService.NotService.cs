using System.Collections.Concurrent;

namespace Torlador.Melbetro.Exception;

/// <summary>
/// 异常对象容器提供程序
/// </summary>
public interface IExceptionObjectContainerService
{
    /// <summary>
    /// 获取容器对象
    /// </summary>
    /// <returns>容器对象</returns>
    ConcurrentDictionary<string, ExceptionObject> GetContainer();

}
