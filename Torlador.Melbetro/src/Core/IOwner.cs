namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 属主对象
    /// </summary>
    public interface IOwner
    {
        /// <summary>
        /// 标识
        /// </summary>
        long Id { get; }

        /// <summary>
        /// 键值（唯一标识）
        /// </summary>
        string Key { get; }

        /// <summary>
        /// 名称
        /// </summary>
        string Name { get; }

    }
}
