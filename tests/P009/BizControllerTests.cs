using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using Tests.P013;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.WebApi.Core;
using Xunit;

namespace Tests.P009;

/// <summary>
/// The CRUD routes of BizController (009) as the program serves them at dev/Devops (014), on the page the Developer
/// plug-in's start job writes for its model pages (dev_page_m; the page number is the model's type code).
/// </summary>
[Collection(P013App.Name)]
public class BizControllerTests : IClassFixture<P009Server>
{
    private readonly P009Server _server;
    private readonly string _token;

    public BizControllerTests(P009Server server)
    {
        _server = server;
        _token = server.Get("P009Test/Login?name=p009biz").GetProperty("data").GetString();
    }

    /// <summary>the page number of the ModelPage model's page, once the start job has written its row</summary>
    internal static string ModelPagesPageNo()
    {
        var pageNo = MyType.GetType("Torlador.Melbetro.Developer.Models.ModelPage").Code;
        var db = Torlador.Melbetro.Developer.Config.GetConfig().DbSession.DbService;
        for (var i = 0; i < 100 && Convert.ToInt64(db.GetScalar(m => { }, "select count(*) from dev_page_m where page_no = @n", System.Data.CommandType.Text, db.CreateParameter("@n", pageNo))) == 0; i++) Thread.Sleep(200);
        return pageNo;
    }

    internal static JsonElement Send(P009Server server, string token, HttpMethod method, string url, HttpContent content = null, string clientId = null)
    {
        var request = new HttpRequestMessage(method, url) { Content = content };
        request.Headers.Add("X-Requested-With", "XMLHttpRequest");
        request.Headers.Add("token", token);
        if (clientId != null) request.Headers.Add("clientId", clientId);
        return JsonDocument.Parse(server.Client.Send(request).Content.ReadAsStringAsync().Result).RootElement;
    }

    /// <summary>dev/Devops/Save of a model page (record[...] form fields)</summary>
    internal static JsonElement SavePage(P009Server server, string token, params (string Name, string Value)[] record)
        => Send(server, token, HttpMethod.Post, "dev/Devops/Save/" + ModelPagesPageNo(),
            new FormUrlEncodedContent(record.Select(f => new KeyValuePair<string, string>($"record[{f.Name}]", f.Value))));

    private string NewPage(string description = "p009") => SavePage(_server, _token, ("pageNO", "b" + Random.Shared.Next(100000000, 999999999)), ("pageClassName", "P009"),
        ("name", "p009"), ("description", description), ("modelType", "Torlador.Melbetro.Admin.Models.Page"), ("enable", "true")).GetProperty("data").GetProperty("Key").GetString();

    [Fact]
    public void TheSchemaInfoWithoutObfuscationGivesTheFormFieldsWithoutTheirCodes()
    {
        var schema = ServicesContainer.GetService<IModelSchemaCacheServcie>().GetSchemaInfo(MyType.GetType("Torlador.Melbetro.Developer.Models.ModelPage").Owner, NameObfuscateType.None);

        Assert.DoesNotContain(schema.Get<JsonObject[]>("formFields"), f => f.ContainsKey("hashcode"));
    }

    [Fact]
    public void TheSchemaInfoWithIndexCodesNamesTheFormFieldsByThem()
    {
        var type = MyType.GetType("Torlador.Melbetro.Developer.Models.ModelPage");
        var schema = ServicesContainer.GetService<IModelSchemaCacheServcie>().GetSchemaInfo(type.Owner, NameObfuscateType.IndexCode);

        Assert.Equal(type.GetTableField("PageNO").IndexCode, schema.Get<JsonObject[]>("formFields")[0].Get("name"));
    }

    [Fact]
    public void GetObjectAnswersTheObjectOfThePagesModel()
    {
        var key = NewPage();

        var result = Send(_server, _token, HttpMethod.Get, $"dev/Devops/GetObject/{ModelPagesPageNo()}/{key}");

        Assert.True(result.GetProperty("success").GetBoolean(), result.ToString());
        Assert.Equal("Torlador.Melbetro.Admin.Models.Page", result.GetProperty("data").GetProperty("ModelType").GetString());
    }

    [Fact]
    public void UploadWritesTheFileIntoTheField()
    {
        var key = NewPage();
        var form = new MultipartFormDataContent { { new ByteArrayContent(Encoding.UTF8.GetBytes("uploaded text")), "file", "desc.txt" } };

        var result = Send(_server, _token, HttpMethod.Post, $"dev/Devops/Upload/{ModelPagesPageNo()}/Description/{key}", form);

        Assert.Equal(1, result.GetProperty("data").GetInt32());
        Assert.Equal("uploaded text", Send(_server, _token, HttpMethod.Get, $"dev/Devops/GetObject/{ModelPagesPageNo()}/{key}").GetProperty("data").GetProperty("Description").GetString());
    }

    [Fact]
    public void AModelThatOnlyAnyControllerMayReadIsNotSaved()
    {
        var pageNo = "v" + Random.Shared.Next(100000000, 999999999);
        SavePage(_server, _token, ("pageNO", pageNo), ("pageClassName", "P009"), ("name", "p009"), ("modelType", "Torlador.Melbetro.ClientLogger.Models.PageViewLog"), ("enable", "true"));

        var result = Send(_server, _token, HttpMethod.Post, "dev/Devops/Save/" + pageNo, new FormUrlEncodedContent(new Dictionary<string, string> { ["record[page]"] = "/p009" }));

        Assert.Equal("W2007", result.GetProperty("code").GetString());
    }

    [Fact]
    public void DeleteOfAnUnknownKeyAnswersItsErrorCode()
    {
        var result = Send(_server, _token, HttpMethod.Delete, $"dev/Devops/Delete/{ModelPagesPageNo()}/{Guid.NewGuid()}");

        Assert.False(result.GetProperty("success").GetBoolean());
        Assert.Contains("(S0210)", result.GetProperty("msg").GetString());
    }

    /// <summary>
    /// The ORM leaves an empty value out of the INSERT and the server fills the NOT NULL column; a value that is no member
    /// of its enum is reported (S402) and the row committed with the enum's default, as CommitAndError asks.
    /// </summary>
    [Fact]
    public void SaveWritesARowWithAnEmptyNotNullFieldAndCommitsAnInvalidEnumWithItsError()
    {
        var db = Torlador.Melbetro.Developer.Config.GetConfig().DbSession.DbService;
        var key = NewPage(description: "");
        Assert.Equal("", db.GetScalar(m => { }, "select `desc` from dev_page_m where `key` = @k", System.Data.CommandType.Text, db.CreateParameter("@k", key)));

        var pageNo = "e" + Random.Shared.Next(100000000, 999999999);
        var result = SavePage(_server, _token, ("pageNO", pageNo), ("pageClassName", "P009"), ("name", "p009"), ("modelType", "Torlador.Melbetro.Admin.Models.Page"), ("env", "NoSuchEnv"));
        Assert.Contains("(S402)", result.GetProperty("msg").GetString());
        Assert.Equal("None", db.GetScalar(m => { }, "select env from dev_page_m where page_no = @n", System.Data.CommandType.Text, db.CreateParameter("@n", pageNo)));
    }
}
