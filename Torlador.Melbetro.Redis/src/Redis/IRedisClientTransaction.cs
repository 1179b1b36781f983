/*
 * Base contract shared by the narrower services: key lookup by pattern, plus disposal.
 */
namespace Torlador.Melbetro.Redis
{
    public interface IRedisClientTransaction : System.IDisposable
    {
        string[] GetKeys(string pattern);
    }
}
