using System;
using System.Linq;
using Tests.P013;
using Torlador.Melbetro.Redis;
using Xunit;

namespace Tests.P021;

public class P021Entity
{
    public int Id { get; set; }
    public string Name { get; set; }
}

[Collection(P013App.Name)]
public class RedisClientServiceTests
{
    private readonly RedisClientService _redis = new RedisClientService("127.0.0.1", 6379);

    [Fact]
    public void StringsAreSetReadAndExpire()
    {
        var strings = _redis.GetStringService();
        strings.Set("p021:str:a", "hello", TimeSpan.Zero);
        strings.Set("p021:str:b", "soon", TimeSpan.FromSeconds(30));

        Assert.Equal("hello", strings.Get("p021:str:a"));
        Assert.Null(_redis.GetCacheService().GetTimeToLive("p021:str:a"));
        Assert.InRange(_redis.GetCacheService().GetTimeToLive("p021:str:b").Value.TotalSeconds, 1, 30);
        Assert.Equal(new[] { "p021:str:a", "p021:str:b" }, strings.GetKeys("p021:str:*").OrderBy(k => k));
        _redis.Delete("p021:str:a");
        Assert.Null(strings.Get("p021:str:a"));
    }

    [Fact]
    public void ListsPushAndPopAtBothEnds()
    {
        var lists = _redis.GetListService();
        _redis.Delete("p021:list:src");
        _redis.Delete("p021:list:dst");

        lists.PushToEnd("p021:list:src", 1, 2, 3);
        lists.PushToBeginning("p021:list:src", 0);
        Assert.Equal(0, lists.PopFromBeginning<int>("p021:list:src"));
        Assert.Equal(3, lists.PopFromEnd<int>("p021:list:src"));
        Assert.Equal(2, lists.PopAndPush<int>("p021:list:src", "p021:list:dst"));
        Assert.Equal(2, lists.PopFromBeginning<int>("p021:list:dst"));
        Assert.Equal(1, lists.PopFromEnd<int>("p021:list:src"));
        Assert.Null(lists.PopFromEnd<string>("p021:list:src"));
    }

    [Fact]
    public void EntitiesAreStoredByIdAndDeleted()
    {
        var entity = new P021Entity { Id = 21, Name = "redis" };
        _redis.Store(entity, TimeSpan.Zero);

        Assert.Equal("redis", _redis.Get<P021Entity>(21).Name);
        Assert.Contains(_redis.GetAll<P021Entity>(), e => e.Id == 21);
        Assert.Equal(new[] { _redis.UnrKey(entity) }, _redis.GetKeys(_redis.UnrKey(entity)));
        _redis.Delete(entity);
        Assert.Null(_redis.Get<P021Entity>(21));
    }
}
