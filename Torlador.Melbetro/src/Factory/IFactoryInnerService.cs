namespace Torlador.Melbetro.Factory
{
    /// <summary>
    /// 执行器服务帮助类
    /// </summary>
    public interface IFactoryInnerService : Core.IService
    {
        /// <summary>
        /// 键
        /// </summary>
        string Key { get; }
        /// <summary>
        /// 是否启用
        /// </summary>
        bool IsEnable { get; set; }
    }
}
