namespace Torlador.Melbetro.Redis
{
    /// <summary>
    /// ZSet client of the store (GetZSetService); it has no operations of its own yet.
    /// </summary>
    public interface IRedisClientZSetService : IRedisClientTransaction
    {
    }
}
