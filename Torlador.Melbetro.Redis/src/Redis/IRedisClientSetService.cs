namespace Torlador.Melbetro.Redis
{
    /// <summary>
    /// Set client of the store (GetSetService); it has no operations of its own yet.
    /// </summary>
    public interface IRedisClientSetService : IRedisClientTransaction
    {
    }
}
