namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 服务的监控信息
    /// </summary>
    public interface IMonitorInfo
    {
    }
}
