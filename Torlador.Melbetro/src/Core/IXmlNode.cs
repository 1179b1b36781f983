namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// Xml节点对象
    /// </summary>
    public interface IXmlNode
    {
        /// <summary>
        /// 原始字符串
        /// </summary>
        string Text { get; }

        /// <summary>
        /// 数据的键值
        /// </summary>
        string Key { get; }

    }
}
