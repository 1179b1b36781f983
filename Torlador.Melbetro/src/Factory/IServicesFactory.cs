namespace Torlador.Melbetro.Factory
{
    /// <summary>
    /// 工厂类服务
    /// </summary>
    public interface IServicesFactory<T> : Core.IService where T : IFactoryInnerService
    {
        /// <summary>
        /// 执行策略
        /// </summary>
        ServiceExecutePolicy ExecutePolicy { get; set; }
        /// <summary>
        /// 添加服务
        /// </summary>
        /// <param name="services"></param>
        void AddInnerServices(params T[] services);
        /// <summary>
        /// 获取当前工厂的内部服务
        /// </summary>
        /// <param name="key"></param>
        /// <param name="createNew"></param>
        /// <returns></returns>
        T GetInnerService(string key, bool createNew = false);
        /// <summary>
        /// 获取全部内部服务
        /// </summary>
        /// <returns></returns>
        T[] GetAllInnerServices(params object[] args);

    }
}
