using System;
using System.Net.Http;
using System.Text.Json;
using Tests.P009;
using Tests.P013;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.SAAS.Services;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Security;
using Xunit;

namespace Tests.P023;

/// <summary>
/// An action of the tests' plug-in that only 10.0.0.1 may call.
/// </summary>
[ControllerRoute("P023测试")]
public class P023TestController : Controller
{
    [ApiServiceIpBind(true, "10.0.0.1")]
    [HttpGetService("仅限10.0.0.1", ApiLogStatus.Disable)]
    public object FromTen() => "ran";

    [ApiServiceIpBind("p023app", true, "%")]
    [HttpGetService("仅限应用p023app", ApiLogStatus.Disable)]
    public object FromApp() => "ran";
}

[Collection(P013App.Name)]
public class RequestChecksTests : IClassFixture<P009Server>
{
    private readonly P009Server _server;

    public RequestChecksTests(P009Server server) => _server = server;

    [Fact]
    public void TheProgramsCorsAndSourceIpChecksActOnApiRequests()
    {
        Assert.IsType<RequestCorsCheckService>(ServicesContainer.GetService<IRequestCorsCheckService>());
        Assert.IsType<RequestSourceIpCheckService>(ServicesContainer.GetService<IRequestSourceIpCheckService>());

        // the SAAS CORS check lets the pages of every site call the API
        var request = new HttpRequestMessage(HttpMethod.Get, "P009Test/Count?count=3");
        request.Headers.Add("X-Requested-With", "XMLHttpRequest");
        request.Headers.Referrer = new Uri("http://elsewhere.example/page");
        var result = JsonDocument.Parse(_server.Client.Send(request).Content.ReadAsStringAsync().Result).RootElement;
        Assert.Equal(3, result.GetProperty("data").GetInt32());

        // an action bound to another source IP refuses this machine, and does not run
        result = _server.Get("P023Test/FromTen");
        Assert.False(result.GetProperty("success").GetBoolean());
        Assert.Equal("W1006", result.GetProperty("code").GetString());

        // an action bound to an app refuses a caller whose authorization names no app
        request = new HttpRequestMessage(HttpMethod.Get, "P023Test/FromApp");
        request.Headers.Add("X-Requested-With", "XMLHttpRequest");
        request.Headers.TryAddWithoutValidation("Authorization", "p023-code");
        result = JsonDocument.Parse(_server.Client.Send(request).Content.ReadAsStringAsync().Result).RootElement;
        Assert.Equal("W6003", result.GetProperty("code").GetString());
    }
}
