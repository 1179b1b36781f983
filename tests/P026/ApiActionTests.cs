using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Torlador.Melbetro;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Test;
using Torlador.Melbetro.Test.Core;
using Torlador.Melbetro.Test.Models;
using Torlador.Melbetro.WebApi;
using Tests.P009;
using Tests.P013;
using Xunit;

namespace Tests.P026;

/// <summary>a POST action of the tests' plug-in, served by the started program</summary>
[ControllerRoute("P026测试")]
public class P026TestController : Controller
{
    [HttpPostService("问候", ApiLogStatus.Disable, TokenCheckType.NotCheck, AuthorizationCheckType.NotCheck)]
    public object Greet([Microsoft.AspNetCore.Mvc.FromForm] string name) => "hello " + name;
}

/// <summary>
/// TestApplication's API action (026) against the started web program (P009Server), with the TestApplication that P013App builds.
/// </summary>
[Collection(P013App.Name)]
public class ApiActionTests : IClassFixture<P009Server>
{
    private readonly TestApplication _app;
    private readonly string _root;

    public ApiActionTests(P009Server server)
    {
        _root = server.Client.BaseAddress.ToString();
        _app = TestApplication.Instance;
    }

    private static JsonElement Data(Torlador.Melbetro.Test.Models.ActionExecuteResult result)
        => JsonDocument.Parse(((HttpRequestResult)result.ActualOut).Respone).RootElement.GetProperty("data");

    private static ActionCase<ApiActionArgument, HttpRequestResult> Case(string no, string name, ApiActionArgument argument, ExpectOutType expect)
        => new ActionCase<ApiActionArgument, HttpRequestResult>(no, name, "", argument).SetExpectOutData(expect);

    [Fact]
    public void AnApiActionGetsAndPostsToTheProgramsUrlAndEachCaseIsComparedWithItsExpectOut()
    {
        var get = _app.CreateApiAction("count", _root + "P009Test/Count?count=5")
            .AddCaseData(Case("1", "get", new ApiActionArgument(), ExpectOutType.NoReturn),
                Case("2", "an answer is no null", new ApiActionArgument(), ExpectOutType.ReturnNull),
                Case("3", "put is not sent", new ApiActionArgument { Method = "put" }, ExpectOutType.ThrowException))
            .ExecuteAll();
        Assert.Equal(new[] { true, false, true }, get.Select(r => r.Pass));
        Assert.Equal(5, Data(get[0]).GetInt32());

        var post = _app.CreateApiAction("greet", _root + "P026Test/Greet")
            .AddCaseData(Case("1", "post", new ApiActionArgument { Method = "post", Data = new[] { new KeyValuePair<string, object>("name", "Ann") } }, ExpectOutType.NoReturn))
            .ExecuteAll().Single();
        Assert.True(post.Pass);
        Assert.Equal("hello Ann", Data(post).GetString());
    }
}
