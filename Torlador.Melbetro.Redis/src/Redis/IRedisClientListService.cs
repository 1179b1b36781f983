/*
 * Declares generic list operations on string keys: push or pop at either end, and pop from one key
 * while pushing to another.
 */
using ServiceStack.Redis;

namespace Torlador.Melbetro.Redis
{
    public interface IRedisClientListService : IRedisClientTransaction
    {
        T PopFromBeginning<T>(string key);

        void PushToBeginning<T>(string key, params T[] values);
        T PopFromEnd<T>(string key);
        T PopAndPush<T>(string source, string destination);

        void PushToEnd<T>(string key, params T[] values);
    }
}
