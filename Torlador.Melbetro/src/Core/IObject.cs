namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 对象（带键值与文本的节点对象）
    /// </summary>
    public interface IObject : IXmlNode
    {
    }
}
