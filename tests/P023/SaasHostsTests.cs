using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using Tests.P009;
using Tests.P013;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Hosts;
using Torlador.Melbetro.SAAS.Hosts;
using Xunit;

namespace Tests.P023;

/// <summary>
/// The program started from its build in a process of its own, with its message client host: the tests' program
/// (P009Server) leaves that host off, as 017's tests start the message HostedApp of the test process on their own channel.
/// Its HTTP channel's server is the program's own message endpoint.
/// </summary>
public sealed class P023Program : IDisposable
{
    private readonly Process _process;

    public P023Program()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var start = new ProcessStartInfo("dotnet") { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var arg in new[] { "Server.dll", $"--Urls=http://127.0.0.1:{port}",
            $"--MessageClient:ServerEndpoint=http://127.0.0.1:{port}/message/{{channel}}", $"--MessageClient:ClientCallbackUrl=http://127.0.0.1:{port}/notifymessage/{{channel}}" })
        {
            start.ArgumentList.Add(arg);
        }
        _process = Process.Start(start);
        _process.OutputDataReceived += (_, _) => { };
        _process.ErrorDataReceived += (_, _) => { };
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();
    }

    public void Dispose() => _process.Kill(true);
}

/// <summary>
/// 023's hosts in the started program: the SDK clients logged in to the SAAS platform stand-in, the workflow host, and
/// the message client host registering its job action subscription and publisher with the platform.
/// </summary>
[Collection(P013App.Name)]
public class SaasHostsTests : IClassFixture<P009Server>, IClassFixture<P023Program>
{
    [Fact]
    public async Task TheProgramLogsItsSdkClientsInToThePlatform()
    {
        var app = Assembly.GetEntryAssembly().GetName().Name;
        foreach (var client in new[] { "Torlador.SDK.Job.Client", "Torlador.SDK.Message.Client" })
        {
            await SaasPlatform.WaitAsync("logins", login => string.Equals(login.Get("app"), app, StringComparison.OrdinalIgnoreCase) && login.Get("client") == client);
        }
    }

    [Fact]
    public void TheWorkflowHostStarts()
    {
        Assert.IsType<WorkflowClientHostService>(ServicesContainer.GetService<IWorkflowClientHostService>());
        Assert.True(Torlador.Melbetro.Workflow.HostedApp.Instance.IsStarted);
    }

    [Fact]
    public async Task TheMessageHostStartsAndRegistersTheJobActionMessageTypeWithThePlatform()
    {
        // 017's HostedApp registers message types only through its adapter's SDK fallback, whatever its server answers;
        // the tests' program has no message host, so the registration is the started program's
        await SaasPlatform.WaitAsync("messages", m => m.Get("kind") == "type" && m.Get("messageType") == typeof(Torlador.Melbetro.Job.Messages.IJobActionMessage).FullName, 90);
    }
}
