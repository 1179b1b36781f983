namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 业务服务
    /// </summary>
    public interface IBizService : IService
    {
    }
}
