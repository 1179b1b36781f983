using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Factory;
using Torlador.Melbetro.Log;
using Xunit;

namespace Tests.P013;

public interface IP013GreetService : IService
{
    string Greet();
}

public class P013GreetService : BaseService, IP013GreetService
{
    private readonly string _name;
    public P013GreetService(string name, ServiceLifeScope scope = ServiceLifeScope.Sington) : base(false)
    {
        _name = name;
        LifeScope = scope;
    }
    public override ServiceLifeScope LifeScope { get; }
    public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);
    public string Greet() => "hello " + _name;
}

public class P013Step : BaseService, IExecutorFactoryInnerService<string>
{
    public P013Step(string key) : base(false) { Key = key; }
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;
    public override IMonitorInfo GetMonitorInfo() => null;
    public string Key { get; }
    public bool IsEnable { get; set; } = true;
    public Task<string> ExecuteAsync(params object[] args) => Task.FromResult(Key);
}

public class P013HangupFactory : ExecutorServicesFactoryBase<P013Step, string>
{
    public int Runs;
    public P013HangupFactory(params P013Step[] steps) : base(steps) { }
    public override ServiceExecutePolicy ExecutePolicy { get; set; } = ServiceExecutePolicy.All;
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;
    public override IMonitorInfo GetMonitorInfo() => null;
    protected override async Task<InnerServiceExecuteResult<string>> OnInnerServiceExecuteAsync(P013Step step, params object[] args)
    {
        Runs++;
        return new InnerServiceExecuteResult<string>(await step.ExecuteAsync(args), true);
    }
    public Task<string> RunAsync() => InnerServiceExecuteAsync();
}

[Collection(P013App.Name)]
public class RegistryTests
{
    [Fact]
    public async Task AFactoryServiceThatHangsUpStopsTheOthersAndKeepsItsResult()
    {
        var factory = new P013HangupFactory(new P013Step("a"), new P013Step("b"), new P013Step("c"));

        Assert.Equal(factory.GetAllInnerServices()[0].Key, await factory.RunAsync());
        Assert.Equal(1, factory.Runs);
    }

    [Fact]
    public void GlobalServicesResolveByInterfaceAndTheLastRegistrationWins()
    {
        // the app registered its own services when it was created
        Assert.IsType<LogService>(ServicesContainer.GetService<ILogService>());

        ServicesContainer.AddServices(new P013GreetService("a"));
        Assert.Equal("hello a", ServicesContainer.GetService<IP013GreetService>().Greet());
        ServicesContainer.AddServices(new P013GreetService("b"));
        Assert.Equal("hello b", ServicesContainer.GetService<IP013GreetService>().Greet());
    }

    [Fact]
    public void SessionServicesResolveInTheSessionOfTheThread()
    {
        var service = new P013GreetService("session", ServiceLifeScope.Session);
        ServicesContainer.AddServices(service);

        ServicesContainer.NewSession("P013-Session");
        Assert.Equal("p013-session", ServicesContainer.GetSessionId());
        Assert.Same(service, ServicesContainer.GetService<IP013GreetService>());
        Assert.Same(service, ServicesContainer.GetService<IP013GreetService>(null, "p013-session"));
        // the session keeps its service when a later one is registered; a new session gets the later one
        var later = new P013GreetService("later", ServiceLifeScope.Session);
        ServicesContainer.AddServices(later);
        Assert.Same(service, ServicesContainer.GetService<IP013GreetService>());
        ServicesContainer.DestroySession();
        ServicesContainer.NewSession("P013-Session");
        Assert.Same(later, ServicesContainer.GetService<IP013GreetService>());
        Assert.Same(later, ServicesContainer.GetService<IP013GreetService>());
        ServicesContainer.DestroySession();
    }

    [Fact]
    public void StreamAndBase64HelpersCopyTheWholeContent()
    {
        var service = new P013GreetService("streams");
        var bytes = Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray();
        var source = new MemoryStream(bytes) { Position = 1500 };
        var clone = Task.Run(() => service.CloneStream(source));
        Assert.True(clone.Wait(5000));
        Assert.Equal(bytes, ((MemoryStream)clone.Result).ToArray());

        // a shorter content replaces a longer file instead of leaving its tail
        var file = Path.GetTempFileName();
        File.WriteAllText(file, "0123456789");
        service.Base64ToFile(Convert.ToBase64String(new byte[] { 65, 66 }), file);
        Assert.Equal("AB", File.ReadAllText(file));
        File.Delete(file);
    }
}
