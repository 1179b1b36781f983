using System;
using System.Linq;
using System.Threading;
using Tests.P013;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Redis;
using Xunit;

namespace Tests.P021;

[Collection(P013App.Name)]
public class RedisCacheProviderTests
{
    private static ICacheChannelService NewChannel(string name)
    {
        var redis = new RedisClientService("127.0.0.1", 6379);
        var hub = ServicesContainer.GetService<ICacheChannelHubService>();
        hub.AddCacheChannel(name, new RedisCacheProvider<CacheObject>(redis.GetCacheService()), "P021 test channel");
        var channel = hub.GetCacheChannel(name);
        channel.Clear();
        return channel;
    }

    [Fact]
    public void ARedisChannelPutsGetsExpiresListsAndRemoves()
    {
        var channel = NewChannel("p021-redis:");

        channel.PutData("short", "v1", DateTime.Now.AddMilliseconds(400));
        channel.PutData("long", 42, TimeSpan.FromMinutes(5));
        Assert.Equal("v1", channel.GetData<string>("short"));
        Assert.Equal(42, channel.Get("long").GetData<int>());
        Assert.Equal(new[] { "long", "short" }, channel.GetList().Select(o => o.ObjectKey).OrderBy(k => k));

        Thread.Sleep(600);
        Assert.Null(channel.Get("short"));
        Assert.True(channel.Contains("long"));
        channel.Remove("long");
        Assert.False(channel.Contains("long"));
    }

    [Fact]
    public void APutOfAKeyThereAlreadyReplacesItsValue()
    {
        var channel = NewChannel("p021-replace:");

        channel.PutData("k", "old", TimeSpan.FromMinutes(1));
        channel.PutData("k", "new", DateTime.Now.AddMinutes(1));
        Assert.Equal("new", channel.GetData<string>("k"));
    }

    [Fact]
    public void AGroupWhoseNameBeginsAnotherIsListedAndClearedAlone()
    {
        var shorter = NewChannel("p021-pre:");
        var longer = NewChannel("p021-pre:2");

        shorter.PutData("a", 1, TimeSpan.FromMinutes(1));
        longer.PutData("b", 2, TimeSpan.FromMinutes(1));
        Assert.Equal(new[] { "a" }, shorter.GetList().Select(o => o.ObjectKey));
        shorter.Clear();
        Assert.Equal(2, longer.GetData<int>("b"));
    }
}
