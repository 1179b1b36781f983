using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Core;
using Xunit;

namespace Tests.P013;

public class P013StopAtOnce : BackgroundService
{
    public static bool Ran;
    private readonly IHostApplicationLifetime _lifetime;
    public P013StopAtOnce(IHostApplicationLifetime lifetime) => _lifetime = lifetime;
    protected override Task ExecuteAsync(CancellationToken stoppingToken)
    {
        Ran = true;
        _lifetime.StopApplication();
        return Task.CompletedTask;
    }
}

[Collection(P013App.Name)]
public class ConsoleHostTests
{
    private readonly P013App _app;
    public ConsoleHostTests(P013App app) => _app = app;

    [Fact]
    public void ConsoleApplicationBuildsAndRunsTheHost()
    {
        Assert.Same(_app.App, ConsoleApplication.Instance);
        Assert.Same(_app.App, ConsoleApplication.Create(null));
        Assert.Equal(P013App.ProjectId, _app.App.ProjectId);

        var run = Task.Run(() => _app.App.Build(host => host.ConfigureServices(s => s.AddHostedService<P013StopAtOnce>())).Run());
        Assert.True(run.Wait(TimeSpan.FromSeconds(30)));
        Assert.True(P013StopAtOnce.Ran);
    }

    [Fact]
    public void AppSettingsReadTheJsonFileAndTheEnvironment()
    {
        var file = Path.Combine(Directory.GetCurrentDirectory(), "p013-appsettings.json");
        File.WriteAllText(file, "{\"P013\":{\"Name\":\"from-file\"}}");
        Environment.SetEnvironmentVariable("P013__Env", "from-env");

        var settings = ConsoleApplication.GetAppSettings("p013-appsettings.json");

        Assert.Equal("from-file", settings["P013:Name"]);
        Assert.Equal("from-env", settings["P013:Env"]);
    }
}
