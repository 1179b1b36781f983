/*
 * Declares a group-keyed list cache: it writes objects under a prefixed group and reads up to a
 * count back.
 */
using ServiceStack.Redis;

namespace Torlador.Melbetro.Redis
{
    public interface IRedisListCacheService<T>
    {
        string KeyPrefix { get; }

        IRedisClientListService RedisListCache { get; }

        void Write(string groupId, params T[] objs);

        T[] Read(string groupId, int count);
    }
}
