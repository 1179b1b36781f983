namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 传值对象
    /// </summary>
    public interface IExtraValue
    {
        /// <summary>
        /// 成员名称
        /// </summary>
        string MemberName { get; }

        /// <summary>
        /// 数据值
        /// </summary>
        object Data { get; }

    }
}
