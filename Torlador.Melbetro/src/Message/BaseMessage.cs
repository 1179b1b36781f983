/*
 * Abstract message base whose text form comes from the subclass's GetText. Key defaults to a fresh
 * GUID string unless the key constructor sets it.
 */
using System;

namespace Torlador.Melbetro.Message
{
    /// <summary>
    /// 消息基类
    /// </summary>
    public abstract class BaseMessage : IMessage
    {
        public string HostKey { get; set; }
        public override string ToString()
        {
            return GetText();
        }

        public string Key { get; set; } = Guid.NewGuid().ToString();

        public abstract bool DefaultReceipt { get; set; }

        public BaseMessage()
        {
        }

        public BaseMessage(string key)
        {
            Key = key;
        }

        public abstract string GetText();
    }
}
