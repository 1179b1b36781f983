using System.Linq;
using Tests.P009;
using Tests.P013;
using Xunit;

namespace Tests.P014;

/// <summary>
/// 009's Controller&lt;T&gt;.GetDes as the started program serves it for the Developer plug-in's DevopsController (dev/devops).
/// </summary>
[Collection(P013App.Name)]
public class GetDesTests : IClassFixture<P009Server>
{
    private readonly P009Server _server;

    public GetDesTests(P009Server server) => _server = server;

    [Fact]
    public void GetDesListsTheControllersApisWithTheirUrlsAndChecks()
    {
        var result = _server.Get("dev/devops/GetDes");
        Assert.True(result.GetProperty("success").GetBoolean());
        var apis = result.GetProperty("data").EnumerateArray().ToDictionary(a => a.GetProperty("MethodName").GetString());

        // the actions of the controller, its base (BizController) and its base's base (Controller<T>), no deeper ones
        Assert.Equal(new[] { "Delete", "Download", "GetDes", "GetField", "GetList", "GetObject", "Index", "Save", "Update", "Upload" }, apis.Keys.OrderBy(k => k));
        var root = _server.Client.BaseAddress.ToString();
        var getDes = apis["GetDes"];
        Assert.Equal(root + "dev/devops/GetDes?browserId={browserId}&accessToken={accessToken}", getDes.GetProperty("Url").GetString());
        Assert.Equal(("GET", "Admin", "NotCheck", "CheckAll"), (getDes.GetProperty("Method").GetString(), getDes.GetProperty("Level").GetString(),
            getDes.GetProperty("CheckToken").GetString(), getDes.GetProperty("CheckAuthorization").GetString()));
        // an API that takes no authorization check gets no access token
        Assert.Equal((root + "dev/devops/Index", ""), (apis["Index"].GetProperty("Url").GetString(), apis["Index"].GetProperty("AccessToken").GetString()));
        // a route value of the action's template stays a placeholder in the URL
        Assert.Equal("POST", apis["Save"].GetProperty("Method").GetString());
        Assert.StartsWith(root + "dev/devops/Save/{pageno}?", apis["Save"].GetProperty("Url").GetString());
    }
}
