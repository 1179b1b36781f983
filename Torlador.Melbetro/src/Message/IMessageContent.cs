namespace Torlador.Melbetro.Message
{
    /// <summary>
    /// 订阅消息内容
    /// </summary>
    public interface IMessageContent
    {
    }
}
