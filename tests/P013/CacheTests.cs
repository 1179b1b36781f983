using System;
using System.Threading;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Provider;
using Xunit;

namespace Tests.P013;

public class P013Compensator : BaseService, ICacheCompensatorService
{
    public P013Compensator() : base(false) { }
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;
    public override IMonitorInfo GetMonitorInfo() => null;
    public string ChannelName => "p013-comp";
    public object GetData(string key) => key == "known" ? "from source" : null;
}

public class P013CacheService : BaseCacheService<CacheObject>
{
    public P013CacheService(string channelName) : base(channelName) { }
    public override IMonitorInfo GetMonitorInfo() => null;
}

[Collection(P013App.Name)]
public class CacheTests
{
    private static ICacheChannelService NewChannel(string name, ExtendAbility ability = ExtendAbility.None)
    {
        var hub = ServicesContainer.GetService<ICacheChannelHubService>();
        hub.AddCacheChannel(name, new MemoryCacheProvider<CacheObject>(ability), "P013 test channel");
        return hub.GetCacheChannel(name);
    }

    [Fact]
    public void AMemoryChannelPutsGetsExpiresAndRemoves()
    {
        var channel = NewChannel("p013-memory");

        channel.PutData("Short", "v1", DateTime.Now.AddMilliseconds(400));
        channel.PutData("long", 42, TimeSpan.FromMinutes(5));
        Assert.Equal("v1", channel.GetData<string>("short"));
        Assert.Equal(42, channel.GetData<int>("long"));
        Assert.Equal(2, channel.GetList().Length);

        Thread.Sleep(600);
        Assert.Null(channel.Get("short"));
        Assert.True(channel.Contains("long"));
        channel.Remove("long");
        Assert.False(channel.Contains("long"));
    }

    [Fact]
    public void ACompensatorRefillsAMissingKey()
    {
        var channel = NewChannel("p013-comp");
        ServicesContainer.GetService<ICacheChannelHubService>().SetCompensator("p013-comp", new P013Compensator());

        Assert.Equal("from source", channel.Get("known").GetData<string>());
        Assert.True(channel.Contains("known"));
        Assert.Null(channel.Get("unknown"));
    }

    [Fact]
    public void ATypedCacheServiceAsksTheChannelsCompensatorToo()
    {
        NewChannel("p013-comp-typed");
        ServicesContainer.GetService<ICacheChannelHubService>().SetCompensator("p013-comp-typed", new P013Compensator());
        var service = new P013CacheService("p013-comp-typed");

        Assert.Equal("from source", service.Get("known").GetData<string>());
        Assert.Null(service.Get("unknown"));
    }

    [Fact]
    public void FifoAndLifoReadsNeedTheAbilityAndTakeTheEntryOut()
    {
        var fifo = NewChannel("p013-fifo", ExtendAbility.FIFO);
        fifo.PutData("a", "A", TimeSpan.FromMinutes(1));
        fifo.PutData("b", "B", TimeSpan.FromMinutes(1));
        Assert.True(fifo.FIFOAblitiy);
        Assert.False(fifo.LIFOAblitiy);
        Assert.Equal("A", fifo.GetDataByFIFO<string>());
        Assert.False(fifo.Contains("a"));
        Assert.Null(fifo.GetDataByLIFO<string>());
        Assert.Equal("B", fifo.GetDataByFIFO<string>());
        Assert.Null(fifo.GetDataByFIFO<string>());
    }
}
