namespace Torlador.Melbetro.Redis
{
    /// <summary>
    /// LuaScript client of the store (GetLuaScriptService, GetTransactionService); it has no operations of its own yet.
    /// </summary>
    public interface IRedisClientLuaScriptService : IRedisClientTransaction
    {
    }
}
