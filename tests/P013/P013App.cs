using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using System.Net.Sockets;
using Torlador.Melbetro;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Log;
using Xunit;

namespace Tests.P013;

/// <summary>
/// One ConsoleApplication per test process (ApplicationBase and ServicesContainer are
/// process-wide). The licence URL points at a port on 127.0.0.1 that nothing listens on, so
/// registration is refused and the 20-minute window of ServicesContainer applies.
/// Use it with [Collection(P013App.Name)].
/// </summary>
public sealed class P013App
{
    public const string Name = "P013 app";
    public const string ProjectId = "p013-test-project-0000000000001";
    public const string ProjectKey = "0a1b2c3d-4e5f-6a7b-8c9d-0e1f2a3b4c5d";

    public ConsoleApplication App { get; }

    public P013App()
    {
        var port = FreePort();
        var option = new ApplicationOption(ProjectId, ProjectKey, $"http://127.0.0.1:{port}/project/regist",
            RegistMethodType.RemoteHost, SystemEnvironment.Development, LogLevel.ALL);
        App = ConsoleApplication.Create(option);
        // 026's harness is an application too: built here, before P009Server's web program, so the program's
        // requests keep its exception service (one container a request), not a console one that a thread shares
        Torlador.Melbetro.Test.TestApplication.Create(option, new Tests.P026.P026Calculator());
    }

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}

[CollectionDefinition(P013App.Name)]
public class P013AppCollection : ICollectionFixture<P013App>
{
}
