using System;
using System.Linq;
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
/// 023's hosts in the started program: the SDK clients logged in to the SAAS platform stand-in, the workflow host, and
/// the message client host registering its job action subscription and publisher with the platform.
/// </summary>
[Collection(P013App.Name)]
public class SaasHostsTests : IClassFixture<P009Server>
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
        // 017's HostedApp registers message types only through its adapter's SDK fallback, whatever its server answers
        await SaasPlatform.WaitAsync("messages", m => m.Get("kind") == "type" && m.Get("messageType") == typeof(Torlador.Melbetro.Job.Messages.IJobActionMessage).FullName, 90);
    }
}
