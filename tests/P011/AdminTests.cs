using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Tests.P009;
using Tests.P013;
using Torlador.Melbetro.Admin.Models;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using Xunit;

namespace Tests.P011;

/// <summary>
/// An SDK client for TestSDKClient: the reference names this type, the admin API makes it and calls ConnectAsync.
/// </summary>
public class P011SdkClient
{
    public Task<object> ConnectAsync(string loginUrl, string authorization) => Task.FromResult<object>(loginUrl + "|" + authorization);
}

/// <summary>
/// The Admin plug-in (011) in the started program: the page configuration API (pages, form fields, grid and search
/// columns) and the system API (sessions, SDK references), both for signed-in users.
/// </summary>
[Collection(P013App.Name)]
public class AdminTests : IClassFixture<P009Server>
{
    // the front-end app the requests carry as their clientId: the page configuration API looks its pages up by it
    private const string AppId = "a1b2c3d4e5f60718293a4b5c6d7e8f90";
    private readonly P009Server _server;
    private readonly string _token;

    public AdminTests(P009Server server)
    {
        _server = server;
        _token = server.Get("P009Test/Login?name=p011").GetProperty("data").GetString();
    }

    private static IDBSession Session => Torlador.Melbetro.Admin.Config.GetConfig().DbSession;

    private JsonElement Get(string url) => BizControllerTests.Send(_server, _token, HttpMethod.Get, url, clientId: AppId).GetProperty("data");

    private JsonElement Post(string url, params (string Name, string Value)[] form) => BizControllerTests.Send(_server, _token, HttpMethod.Post, url,
        new FormUrlEncodedContent(form.Select(f => new KeyValuePair<string, string>(f.Name, f.Value))), AppId);

    /// <summary>
    /// A page of the app made through the program: a model page of Admin's Page model for account/Admin (saved at
    /// dev/Devops), then the page saved at account/Admin.
    /// </summary>
    private Page NewPage()
    {
        var modelPageNo = "a" + Random.Shared.Next(100000000, 999999999);
        BizControllerTests.SavePage(_server, _token, ("pageNO", modelPageNo), ("pageClassName", "P011"), ("name", "p011"), ("modelType", "Torlador.Melbetro.Admin.Models.Page"),
            ("controllerType", "Torlador.Melbetro.Account.Controllers.AdminController"), ("enable", "true"));
        var pageNo = Guid.NewGuid().ToString("N").Substring(0, 10);
        var record = new FormUrlEncodedContent(new Dictionary<string, string> { ["record[pageNO]"] = pageNo, ["record[name]"] = "p011-" + Guid.NewGuid().ToString("N"), ["record[unionAppId]"] = AppId, ["record[enable]"] = "true" });
        Assert.True(BizControllerTests.Send(_server, _token, HttpMethod.Post, "account/Admin/Save/" + modelPageNo, record).GetProperty("success").GetBoolean());
        return MyType.GetObjects<Page>(Session, null, p => p.PageNO == pageNo).Single();
    }

    [Fact]
    public void ANewPageIsListedAndGetsItsPageConfig()
    {
        var page = NewPage();

        Assert.Contains(Get($"Page/GetPageList?keyword={page.Name}").EnumerateArray(), p => p.GetProperty("PageNO").GetString() == page.PageNO);
        // the page's AOP made its config when it was saved
        Assert.Equal(page.Id, Get($"Page/AddPageConfig?pageNo={page.PageNO}").GetProperty("PageId").GetInt64());
    }

    [Fact]
    public void FieldsAndColumnsOfAPageAreAddedAndThenUpdatedByName()
    {
        var page = NewPage();
        var field = Post($"Page/AddFormField?pageNo={page.PageNO}", ("name", "title"), ("text", "标题"), ("dataIndex", "Title"), ("xtype", "textfield"), ("require", "true"), ("length", "50"), ("sortIndex", "1")).GetProperty("data");
        var again = Post($"Page/AddFormField?pageNo={page.PageNO}", ("name", "title"), ("text", "名称"), ("dataIndex", "Title"), ("xtype", "textfield"), ("require", "true"), ("length", "50"), ("sortIndex", "1")).GetProperty("data");
        Assert.Equal(field.GetProperty("Key").GetString(), again.GetProperty("Key").GetString());
        Assert.Equal("名称", MyType.GetObjects<PageFormField>(Session, null, p => p.PageId == page.Id).Single().LabelContent);

        Assert.Equal(page.Id, Post($"Page/AddGridColumn?pageNo={page.PageNO}", ("name", "title"), ("text", "标题"), ("dataIndex", "Title"), ("sortIndex", "1")).GetProperty("data").GetProperty("PageId").GetInt64());
        Assert.Equal(page.Id, Post($"Page/AddSearchColumn?pageNo={page.PageNO}", ("name", "title"), ("text", "标题"), ("dataIndexList", "Title"), ("sortIndex", "1")).GetProperty("data").GetProperty("PageId").GetInt64());
        Assert.Single(MyType.GetObjects<PageSearchColumn>(Session, null, p => p.PageId == page.Id && p.Name == "title"));
    }

    [Fact]
    public void AFieldForAnUnknownPageAnswersObjectNotExists()
    {
        Assert.Equal("ObjectNotExists", Post("Page/AddFormField?pageNo=no-such-page", ("name", "title"), ("text", "标题"), ("sortIndex", "1")).GetProperty("code").GetString());
    }

    [Fact]
    public void TheSessionListAnswersAPage()
    {
        // the in-memory session provider of the program lists no sessions (009 MemoryCacheProvider.GetList)
        var list = Get("Sys/GetSessionList?pageIndex=0&pageSize=100");
        Assert.Equal(list.GetProperty("rows").GetArrayLength(), list.GetProperty("total").GetInt32());
        Assert.Equal(1, list.GetProperty("pagecount").GetInt32());
    }

    [Fact]
    public void AnSdkClientIsTestedWithItsReferencesLoginUrlAndAuthorization()
    {
        var reference = new SDKReference { AssemblyName = "Tests", SDKClientType = typeof(P011SdkClient).FullName, LoginUrl = "http://127.0.0.1:1/login?app={appname}", Authorization = "p011-auth" };
        reference.SetState(ObjectStateType.New);
        reference = MyType.SaveObject(Session, null, reference);

        var result = _server.Get($"Sys/TestSDKClient?key={reference.Key}", _token);
        Assert.True(result.GetProperty("success").GetBoolean());
        Assert.Matches(@"^http://127\.0\.0\.1:1/login\?app=[^{}]+\|p011-auth$", result.GetProperty("data").GetString());

        Assert.False(_server.Get("Sys/TestSDKClient?key=no-such-key", _token).GetProperty("success").GetBoolean());
        Assert.Equal("ObjectNotExists", Post("Sys/SetSDKReference?key=no-such-key", ("loginUrl", "x")).GetProperty("code").GetString());
    }
}
