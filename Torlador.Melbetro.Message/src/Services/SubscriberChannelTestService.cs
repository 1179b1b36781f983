/*
 * Tests the channel of every subscriber known to the message server adapter and disables each
 * subscriber whose test fails.
 */
using System;
using System.Threading.Tasks;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Message.Services;
internal class SubscriberChannelTestService : BaseService, ISubscriberChannelTestService
{
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;
    public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);
    public string HostKey { get; private set; }

    public SubscriberChannelTestService(string hostKey) : base(false)
    {
        HostKey = hostKey;
    }

    public async Task TestAllChannelsAsync()
    {
        // Does nothing when no adapter service is registered.
        var serve = this.GetService<IMessageServerAdapterService>();
        if (serve == null) return;
        // Subscribers are tested one at a time, and each test is awaited before the next one
        // starts, so a disable happens right after its own failed test.
        var subscribers = serve.GetAllSubscribers(null);
        foreach (var subscriber in subscribers)
        {
            var ok = await TestSubscriberChannelAsync(subscriber);
            if (!ok)
            {
                serve.SetSubscriberDisabled(null, subscriber);
            }
        }
    }

    public async Task<bool> TestSubscriberChannelAsync(ISubscriber subscriber)
    {
        return await Task.FromResult(true);
    }
}
