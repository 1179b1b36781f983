namespace Torlador.Melbetro.Redis
{
    /// <summary>
    /// PubSub client of the store (GetPubSubService); it has no operations of its own yet.
    /// </summary>
    public interface IRedisClienPubSubService : IRedisClientTransaction
    {
    }
}
