namespace Torlador.Melbetro.Redis
{
    /// <summary>
    /// Hash client of the store (GetHashService); it has no operations of its own yet.
    /// </summary>
    public interface IRedisClientHashService : IRedisClientTransaction
    {
    }
}
