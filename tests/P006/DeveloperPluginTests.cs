using System;
using System.Linq;
using Tests.P001;
using Xunit;

namespace Tests.P006;

/// <summary>
/// 006's Developer plug-in as the System.Web site loads it (Web.config's Plugins, under dev/): its Dev, Perm and Test
/// controllers (014's System.Web files) over HTTP, each call with a signed-in session of the site.
/// </summary>
[Collection("P001 sites")]
public class DeveloperPluginTests : IClassFixture<P001RuntimeSite>
{
    private readonly P001RuntimeSite _site;
    private readonly string _token;

    public DeveloperPluginTests(P001RuntimeSite site)
    {
        _site = site;
        _token = site.Login("p006");
    }

    private System.Text.Json.JsonElement Data(string url) =>
        _site.Get(url + (url.Contains('?') ? "&" : "?") + "___key=" + _token).GetProperty("data");

    private static string Unique() => "p006" + Guid.NewGuid().ToString("N").Substring(0, 8);

    // Dev

    [Fact]
    public void TheStartupPageShowsTheTitleAndTheLicenceState()
    {
        var page = _site.Text($"dev/Dev/Startup?___key={_token}");
        Assert.Contains("Torlador Melbetro Web", page);
        Assert.Contains("License Expire At", page);
    }

    [Fact]
    public void TheSchemaOfAModelListsItsFields()
    {
        var schema = Data("dev/Dev/GetSchema?modelType=Torlador.Melbetro.Permission.Role");
        Assert.Contains(schema.GetProperty("fields").EnumerateArray(), f => f.GetProperty("Name").GetString() == "Name");
        Assert.Contains(Data("dev/Dev/GetAllMyTypes").EnumerateArray(), t => t.GetString() == "Torlador.Melbetro.Permission.Role");
        Assert.Contains(Data("dev/Dev/GetSchemaList?pageSize=1000").GetProperty("rows").EnumerateArray(),
            t => t.GetProperty("typeFullName").GetString() == "Torlador.Melbetro.Permission.Role");
    }

    [Fact]
    public void AnEnumIsListedWithItsItems()
    {
        const string name = "Torlador.Melbetro.Web.Service.ServiceAccessLevel";
        Assert.Contains(Data("dev/Dev/GetEnumList").EnumerateArray(), e => e.GetProperty("TypeName").GetString() == name);
        var items = Data($"dev/Dev/GetEnum?enumType={name}").GetProperty("items").EnumerateArray();
        Assert.Contains(items, i => i.GetProperty("code").GetString() == "NeedPermssion" && i.GetProperty("value").GetInt32() == 1);
    }

    [Fact]
    public void ClearingTheCachesEndsTheSessions()
    {
        Assert.True(_site.Get($"dev/Dev/ClearCache?___key={_token}").GetProperty("success").GetBoolean());
        Assert.False(_site.Get($"dev/Dev/GetSessionList?___key={_token}").GetProperty("success").GetBoolean());
    }

    [Fact]
    public void TheRouteTableListsThePluginsControllers()
    {
        var routes = Data("dev/Dev/GetRouteTable").EnumerateArray().ToList();
        Assert.Contains(routes, r => r.GetProperty("route").GetString() == "dev/Perm/{action}"
            && r.GetProperty("handler").GetString() == "Torlador.Melbetro.Developer.Controllers.PermController");
    }

    [Fact]
    public void TheSessionMonitorShowsTheSignedInUser()
    {
        var rows = Data("dev/Dev/GetSysMonitor?type=Session").GetProperty("rows").EnumerateArray();
        Assert.Contains(rows, r => r.GetProperty("key").GetString() == _token && r.GetProperty("userId").GetString() == "p006");
    }

    // Perm

    [Fact]
    public void APageIsAddedAndListed()
    {
        var name = Unique();
        Assert.Equal(name, Data($"dev/Perm/AddPage?name={name}&text=P006&code=006&icon=i").GetProperty("Name").GetString());
        Assert.Single(Data($"dev/Perm/GetPageList?keyword={name}").EnumerateArray());
    }

    [Fact]
    public void ARoleIsAddedAndListed()
    {
        var name = Unique();
        Data($"dev/Perm/AddRole?name={name}&desc=p006");
        Assert.Equal("p006", Data($"dev/Perm/GetRoleList?keyword={name}").EnumerateArray().Single().GetProperty("Description").GetString());
    }

    [Fact]
    public void AnApiIsAddedAndListed()
    {
        var path = Unique() + "/api";
        Data($"dev/Perm/AddApi?path={path}&text=P006&level=Public&session=true&log=false&thread=false&block=false&enable=true");
        var api = Data($"dev/Perm/GetApiList?keyword={path}").EnumerateArray().Single();
        Assert.Equal("1.0", api.GetProperty("Version").GetString());
        Assert.True(api.GetProperty("CheckSession").GetBoolean());
    }

    // Test

    [Fact]
    public void TheNullAndEmptyRunsSaveARowIntoEveryModelTable()
    {
        var before = P001Site.Scalar<long>("select count(*) from web_sys_p_api");
        Assert.True(_site.Get($"dev/Test/TestAllNullValue?___key={_token}").GetProperty("success").GetBoolean());
        Assert.True(_site.Get($"dev/Test/TestAllEmptyValue?___key={_token}").GetProperty("success").GetBoolean());
        Assert.Equal(before + 2, P001Site.Scalar<long>("select count(*) from web_sys_p_api"));
    }
}
