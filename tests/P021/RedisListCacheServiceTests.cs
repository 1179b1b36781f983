using Tests.P013;
using Torlador.Melbetro.Redis;
using Xunit;

namespace Tests.P021;

[Collection(P013App.Name)]
public class RedisListCacheServiceTests
{
    [Fact]
    public void ItemsAreReadOldestFirstAndNoneIsLostPastTheCount()
    {
        var redis = new RedisClientService("127.0.0.1", 6379);
        redis.Delete("P021_LIST_g1");
        var cache = new RedisListCacheService<string>(redis.GetListService(), "P021_LIST_");

        cache.Write("g1", "a", "b", "c");
        Assert.Equal(new[] { "a", "b" }, cache.Read("g1", 2));
        Assert.Equal(new[] { "c" }, cache.Read("g1", 2));
        Assert.Empty(cache.Read("g1", 2));
    }
}
