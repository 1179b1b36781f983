namespace Torlador.Melbetro.Redis
{
    /// <summary>
    /// HyperLogLog client of the store (GetHyperLogLogService); it has no operations of its own yet.
    /// </summary>
    public interface IRedisClientHyperLogLogService : IRedisClientTransaction
    {
    }
}
