using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Cache
{
    /// <summary>
    /// 扩展功能模式
    /// </summary>
    public enum ExtendAbility
    {
        /// <summary>
        /// These are bit flags, so a channel may enable FIFO, LIFO or both. All equals 3, the two
        /// flags OR-ed together.
        /// </summary>
        None = 0,
        /// <summary>
        /// When this bit is clear, IExtendAbility.FIFOAblitiy is expected to be false;
        /// MetaCodes.CacheFIFODisable describes a FIFO call on such a cache.
        /// </summary>
        FIFO = 1 << 0,
        /// <summary>
        /// When this bit is clear, IExtendAbility.LIFOAblitiy is expected to be false;
        /// MetaCodes.CacheLIFODisable describes a LIFO call on such a cache.
        /// </summary>
        LIFO = 1 << 1,
        All= FIFO | LIFO
    }

    /// <summary>
    /// 缓存服务扩展能力接口
    /// </summary>
    public interface IExtendAbility
    {
        /// <summary>
        /// 是否开启先进先出功能
        /// </summary>
        bool FIFOAblitiy { get; }
        /// <summary>
        /// 以先进先出原则获取
        /// </summary>
        /// <returns></returns>
        ICacheObject GetByFIFO();
        /// <summary>
        /// 以先进先出原则获取数据
        /// </summary>
        /// <typeparam name="TData"></typeparam>
        /// <returns></returns>
        TData GetDataByFIFO<TData>();

        /// <summary>
        /// 是否开启先进后出功能
        /// </summary>
        bool LIFOAblitiy { get; }

        /// <summary>
        /// 以先进后出原则获取
        /// </summary>
        /// <returns></returns>
        ICacheObject GetByLIFO();
        /// <summary>
        /// 以先进后出原则获取数据
        /// </summary>
        /// <typeparam name="TData"></typeparam>
        /// <returns></returns>
        TData GetDataByLIFO<TData>();
    }
}
