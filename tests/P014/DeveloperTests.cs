using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Tests.P009;
using Tests.P013;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.DBServices;
using Xunit;

namespace Tests.P014;

/// <summary>
/// The Developer plug-in (014) as the start program serves it (its own routes), over the program's MariaDB session.
/// Rows a job reads (pages, controllers, a captcha) are written with SQL; the Obroren template host of the settings
/// (Developer:ObrorenHost, on 127.0.0.1) is a small listener here serving the templates the pages render.
/// </summary>
[Collection(P013App.Name)]
public class DeveloperTests : IClassFixture<P009Server>
{
    private const string BrowserId = "p014-browser-00000000001";
    private readonly P009Server _server;

    public DeveloperTests(P009Server server) => _server = server;

    private static IDatabaseService Db => Torlador.Melbetro.Developer.Config.GetConfig().DbSession.DbService;

    private static string Unique() => Guid.NewGuid().ToString("N");

    private static void Sql(string sql, params (string, object)[] values)
    {
        DbExceptionMessage error = null;
        Db.ExecuteByTransaction(m => error = m, sql, values.Select(v => Db.CreateParameter(v.Item1, v.Item2)).ToArray());
        Assert.True(error == null, error?.Message);
    }

    private static object Scalar(string sql, params (string, object)[] values)
        => Db.GetScalar(m => { }, sql, CommandType.Text, values.Select(v => Db.CreateParameter(v.Item1, v.Item2)).ToArray());

    // a client of its own, without cookies: a session reaches the server only where a test hands over its token
    private static HttpClient _client;

    private HttpResponseMessage Send(HttpMethod method, string url, string token = null, HttpContent content = null, string referer = null, bool ajax = false)
    {
        _client ??= new HttpClient(new HttpClientHandler { UseCookies = false }) { BaseAddress = _server.Client.BaseAddress };
        var request = new HttpRequestMessage(method, url) { Content = content };
        if (ajax) request.Headers.Add("X-Requested-With", "XMLHttpRequest");
        request.Headers.Add("clientId", "p014-client");
        if (token != null) request.Headers.Add("token", token);
        if (referer != null) request.Headers.Referrer = new Uri(referer);
        return _client.Send(request);
    }

    private string Text(string url, string token = null, string referer = null)
        => Send(HttpMethod.Get, url, token, referer: referer).Content.ReadAsStringAsync().Result;

    private JsonElement Json(HttpMethod method, string url, string token = null, HttpContent content = null, string referer = "http://p014.app/page")
        => JsonDocument.Parse(Send(method, url, token, content, referer, true).Content.ReadAsStringAsync().Result).RootElement;

    /// <summary>a session of the tests' own plug-in (P009Test/Login)</summary>
    private string SignIn() => _server.Get("P009Test/Login?name=p014").GetProperty("data").GetString();

    [Fact]
    public void HomeIndexAndStartupShowTheHeartbeatAndTheRegistrationState()
    {
        var index = Json(HttpMethod.Get, "Index");
        Assert.True(index.GetProperty("success").GetBoolean());
        Assert.Equal("Index", index.GetProperty("data").GetProperty("action").GetString());

        var page = Text("Startup");
        var state = string.IsNullOrEmpty(ServicesContainer.ExpireAt) ? ServicesContainer.RegistMessage : ServicesContainer.ExpireAt;
        Assert.Contains($"License Expire At:<span style=\"color:red;font-size:120%;\">{state}</span>", page);
    }

    [Fact]
    public void TheStartJobsWriteApiInfoModelSchemasAndEnumTexts()
    {
        var project = ServicesContainer.ProjectId;
        long Count(string sql) => Convert.ToInt64(Scalar(sql, ("@p", project)));
        for (var i = 0; i < 100 && Count("select count(*) from dev_api where project_id = @p and url = '/GetKeyInfo'") == 0; i++) Thread.Sleep(200);

        Assert.Equal(1, Count("select count(*) from dev_api where project_id = @p and url = '/GetKeyInfo' and method = 'GET'"));
        Assert.Equal(1, Count("select count(*) from dev_model where project_id = @p and full_name = 'Torlador.Melbetro.Developer.Models.Api' and table_name = 'dev_api'"));
        Assert.Equal("没有要修改的内容", Scalar("select text from dev_enum_lang where fullname = 'Torlador.Melbetro.Developer.Core.ResultCode.D303'"));
    }

    [Fact]
    public void TheStartJobWritesPluginsControllersAndModelPagesThatThePageRoutesServe()
    {
        var pageNo = Tests.P009.BizControllerTests.ModelPagesPageNo();
        long Count(string sql) => Convert.ToInt64(Scalar(sql, ("@p", ServicesContainer.ProjectId)));

        Assert.Equal(1, Count("select count(*) from dev_com where project_id = @p and code = 'Torlador.Melbetro.Developer'"));
        Assert.Equal(1, Count("select count(*) from dev_controller where project_id = @p and full_name = 'Torlador.Melbetro.Account.Controllers.AdminController'"));

        Assert.Equal(1, Count($"select count(*) from dev_page_m where project_id = @p and page_no = '{pageNo}' and model_type = 'Torlador.Melbetro.Developer.Models.ModelPage'"));
        var list = Json(HttpMethod.Get, $"dev/Devops/GetList/{pageNo}", SignIn()).GetProperty("data");
        Assert.Equal("Torlador.Melbetro.Developer.Models.ModelPage", list.GetProperty("modeltype").GetString());
        Assert.True(list.GetProperty("total").GetInt32() >= 3);

        // a page flagged not found that a later sync finds again is saved with the flag cleared
        Sql("update dev_page_m set m_type_not_f = 1 where project_id = @p and page_no = @n", ("@p", ServicesContainer.ProjectId), ("@n", pageNo));
        var develop = ServicesContainer.GetService("Torlador.Melbetro.Developer.Core.IDevelopService");
        develop.GetType().GetMethod("SyncModelPages").Invoke(develop, new object[] { 0L });
        Assert.Equal(0, Count($"select count(*) from dev_page_m where project_id = @p and page_no = '{pageNo}' and m_type_not_f = 1"));
    }

    [Fact]
    public void TheRsaKeyExchangeGivesTheServerKeyAndTakesTheBrowserKey()
    {
        // a request key is handed out once some API of the table takes encrypted requests
        Sql("insert into dev_api (`key`, project_id, req_encrypted_f) values (@k, @p, '{}')", ("@k", Unique()), ("@p", "p014-other-project"));

        var info = Json(HttpMethod.Get, $"GetKeyInfo?browserId={BrowserId}").GetProperty("data");
        var key = info.GetProperty("requestEncryptKeyInfo").GetProperty("Key").GetString();
        var publicKey = (string)Scalar("select pub_key from dev_rsa_key_pair where `key` = @k", ("@k", key));
        var sent = Json(HttpMethod.Get, $"GetKey/{key}?browserId={BrowserId}").GetProperty("data").GetString();
        // the key handed out differs from the stored one in two characters at most (shifted after the browser id's first match)
        Assert.Equal(publicKey.Length, sent.Length);
        Assert.InRange(publicKey.Zip(sent).Count(p => p.First != p.Second), 0, 2);
        // a key that is not there gets nothing
        Assert.Equal("", Json(HttpMethod.Get, $"GetKey/{Unique()}?browserId={BrowserId}").GetProperty("data").GetString());

        var browserId = "p014-browser-" + Unique();
        var form = new MultipartFormDataContent
        {
            { new StringContent("pk"), "fileName" },
            { new StringContent(""), "captchaChannel" },
            { new StringContent(""), "captcha" },
            { new ByteArrayContent(Encoding.UTF8.GetBytes("-----BEGIN PUBLIC KEY-----p014-----END PUBLIC KEY-----")), "pk", "pk.pem" }
        };
        var uploaded = Json(HttpMethod.Post, $"UploadKey?browserId={browserId}", content: form).GetProperty("data").GetProperty("Key").GetString();
        var response = Json(HttpMethod.Get, $"GetKeyInfo?browserId={browserId}").GetProperty("data").GetProperty("responeEncryptKeyInfo");
        Assert.Equal(uploaded, response.GetProperty("Key").GetString());
    }

    [Fact]
    public void ApiGatewayIssuesOneAccessTokenForAnApiAndRefusesAnUnknownKey()
    {
        var first = Json(HttpMethod.Get, "APIGateway?key=GetKeyInfo").GetProperty("data");
        Assert.Equal("/GetKeyInfo", first.GetProperty("url").GetString());
        var token = first.GetProperty("token").GetString();
        Assert.Equal(1L, Convert.ToInt64(Scalar("select count(*) from dev_access_token where token_v = @t and url_p = '/GetKeyInfo' and client_id = 'p014-client'", ("@t", token))));
        Assert.Equal(token, Json(HttpMethod.Get, "APIGateway?key=GetKeyInfo").GetProperty("data").GetProperty("token").GetString());

        Assert.Equal("KEY_INVALID", Json(HttpMethod.Get, $"APIGateway?key={Unique()}").GetProperty("data").GetProperty("ResultCode").GetString());
    }

    [Fact]
    public void SsoLoginGivesARouteWhoseStateCarriesTheSession()
    {
        var token = SignIn();
        var login = Json(HttpMethod.Post, "SSOLogin", token, new FormUrlEncodedContent(new Dictionary<string, string> { ["returnUrl"] = "home.html" }));
        var url = login.GetProperty("data").GetProperty("url").GetString();
        Assert.Contains("/Route?state=", url);

        var route = Send(HttpMethod.Get, new Uri(url).PathAndQuery);
        var html = route.Content.ReadAsStringAsync().Result;
        Assert.Contains($"session.setItem(\"token\",\"{token}\");", html);
        Assert.Contains("self.location.replace(\"./home.html\")", html);
        Assert.Contains(route.Headers.GetValues("Set-Cookie"), c => c.StartsWith("token=" + token));

        // a session that is not (or no longer) there gets the session error
        var expired = Json(HttpMethod.Post, "SSOLogin", Unique(), new FormUrlEncodedContent(new Dictionary<string, string> { ["returnUrl"] = "home.html" }));
        Assert.Equal("W2110", expired.GetProperty("code").GetString());
    }

    [Fact]
    public void TheRouteRedirectsToTheReturnUrlAsGiven()
    {
        var login = Json(HttpMethod.Post, "SSOLogin", SignIn(), new FormUrlEncodedContent(new Dictionary<string, string> { ["returnUrl"] = "home.html?q=a+b%" }));
        var html = Text(new Uri(login.GetProperty("data").GetProperty("url").GetString()).PathAndQuery);
        Assert.Contains("self.location.replace(\"./home.html?q=a+b%\")", html);
    }

    [Fact]
    public void APageMadeAfterItWasAskedForIsFound()
    {
        var pages = ServicesContainer.GetService<Torlador.Melbetro.WebApi.Core.IModelPageCacheService>();
        var pageNo = "14" + Random.Shared.Next(1000000, 9999999);
        Assert.Null(pages.GetPageFromCache(pageNo));
        Sql("insert into dev_page_m (`key`, project_id, page_no, page_class, name, `desc`, model_type, m_type_not_f, base_type, ctrl_type, enable, is_auto_coding, obfuscate, is_tpl, static_en, inherited, env) " +
            "values (@k, @p, @n, 'P014', 'Tokens', '', 'Torlador.Melbetro.Developer.Models.AccessToken', 0, 'Torlador.zen.page.ListPage', '', 1, 1, 'None', 0, 0, 0, 'Release')",
            ("@k", Unique()), ("@p", ServicesContainer.ProjectId), ("@n", pageNo));
        Assert.Equal(pageNo, pages.GetPageFromCache(pageNo)?.PageNO);
    }

    [Fact]
    public void ImageCaptchaDrawsTheCaptchaOfTheBrowser()
    {
        var once = Unique();
        Sql("insert into dev_captcha (`key`, project_id, s_format, browser_id, once, state, expired_time) values (@k, @p, 'Image', @b, @o, 'K7P2', @e)",
            ("@k", Unique()), ("@p", ServicesContainer.ProjectId), ("@b", BrowserId), ("@o", once), ("@e", DateTimeOffset.Now.AddMinutes(5).ToUnixTimeMilliseconds()));

        var image = Send(HttpMethod.Get, $"ImageCaptcha?once={once}&browserId={BrowserId}").Content.ReadAsByteArrayAsync().Result;
        Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, image.Take(4).ToArray());
        Assert.True(image.Length > 500);
        // no captcha of that browser: a blank 1x1 image
        var blank = Send(HttpMethod.Get, $"ImageCaptcha?once={once}&browserId=p014-other-browser").Content.ReadAsByteArrayAsync().Result;
        Assert.Equal("GIF89a", Encoding.ASCII.GetString(blank, 0, 6));
    }

    [Fact]
    public void TheNoCodePagesRenderThePagesOfTheDevPageTables()
    {
        TemplateHost.Start();
        var project = ServicesContainer.ProjectId;
        var pageNo = "14" + Random.Shared.Next(1000000, 9999999);
        var controllerKey = Unique();
        var pageName = "p014-" + Unique();
        Sql("insert into dev_controller (`key`, project_id, name, s_name, full_name, tpl) values (@k, @p, 'DevopsController', 'Devops', 'Torlador.Melbetro.Developer.Controllers.DevopsController', 'dev/[Controller]/[Action]')",
            ("@k", controllerKey), ("@p", project));
        Sql("insert into dev_page_m (`key`, project_id, page_no, page_class, name, `desc`, model_type, m_type_not_f, base_type, ctrl_type, enable, is_auto_coding, obfuscate, is_tpl, static_en, inherited, env) " +
            "values (@k, @p, @n, @c, 'Tokens', '', 'Torlador.Melbetro.Developer.Models.AccessToken', 0, 'Torlador.zen.page.ListPage', 'Torlador.Melbetro.Developer.Controllers.DevopsController', 1, 1, 'None', 0, 0, 0, 'Release')",
            ("@k", Unique()), ("@p", project), ("@n", pageNo), ("@c", "Torlador.p014.pages.Page" + pageNo));
        Sql("insert into dev_page_c (`key`, project_id, ctrl_key, full_name, p_name, h_name, title, p_config, data, disabled, locked) values (@k, @p, @c, 'Torlador.Melbetro.Developer.Controllers.DevopsController', @n, 'monitor.html', 'P014 Monitor', '{\"size\":3}', '{\"rows\":[]}', 0, 0)",
            ("@k", Unique()), ("@p", project), ("@c", controllerKey), ("@n", pageName));

        // the page's start script is the SDK of the (first) controller row of DevopsController
        var sdk = $"./js/{Scalar("select `key` from dev_controller where full_name = 'Torlador.Melbetro.Developer.Controllers.DevopsController' order by id limit 1")}.js";
        Assert.Equal($"zen Torlador.p014.pages.Page{pageNo} {sdk}", Text($"Content/{pageNo}"));
        Assert.StartsWith($"Torlador.define('Torlador.melbetro.pages.Page{pageNo}',{{extend:'Torlador.zen.page.ListPage',title:'Tokens',pageNO:'{pageNo}'", Text($"Content/pages/Page{pageNo}.js"));
        Assert.Equal($"zen Torlador.melbetro.pages.Page{pageNo} {sdk}", Text($"View/{pageNo}", SignIn()));
        Assert.Equal("monitor P014 Monitor {\\\"size\\\":3}", Text($"Monitor/{pageName}"));
        Assert.Equal("zen Torlador.melbetro.preview.Temp", Text("Preview/FormPage?modelType=Torlador.Melbetro.Developer.Models.AccessToken").Split(" ./app.js")[0]);
        Assert.StartsWith("Torlador.define('Torlador.melbetro.preview.Temp',{extend:'Torlador.zen.page.FormPage'",
            Text("Preview/Temp.js", referer: _server.Client.BaseAddress + "Preview/FormPage?modelType=Torlador.Melbetro.Developer.Models.AccessToken"));
    }

    /// <summary>
    /// The ORM testing actions save a row of null or empty values into every model table; they run on a database of their
    /// own (P009 FreshStartTests), here only their access rule is tried.
    /// </summary>
    [Fact]
    public void OrmTestingTakesNoRequestWithoutASession()
    {
        foreach (var action in new[] { "TestAllNullValue", "TestAllEmptyValue", "TestAllRandom" })
        {
            Assert.Equal("W2112", Json(HttpMethod.Post, "testing/orm/" + action, content: new StringContent("")).GetProperty("code").GetString());
        }
    }

    /// <summary>
    /// The Obroren template host the settings name (Developer:ObrorenHost): zen.html for the model pages, monitor.html for
    /// the controller page, sdk/app.js for the scripts.
    /// </summary>
    private static class TemplateHost
    {
        private static HttpListener _listener;

        private static readonly Dictionary<string, string> Files = new()
        {
            ["/template/zen.html"] = "zen {{=ClassName}} {{=appjs}}",
            ["/monitor.html"] = "monitor {{=Title}} {{=config}}",
            ["/sdk/app.js"] = "app {{=sysCode}}"
        };

        public static void Start()
        {
            lock (Files)
            {
                if (_listener != null) return;
                var host = new ConfigurationBuilder().AddJsonFile("appsettings.json").Build()["Developer:ObrorenHost"];
                _listener = new HttpListener();
                _listener.Prefixes.Add($"http://{host}/");
                _listener.Start();
                Task.Run(() =>
                {
                    while (_listener.IsListening)
                    {
                        var context = _listener.GetContext();
                        var found = Files.TryGetValue(context.Request.Url.AbsolutePath, out var text);
                        context.Response.StatusCode = found ? 200 : 404;
                        var bytes = Encoding.UTF8.GetBytes(text ?? "");
                        context.Response.OutputStream.Write(bytes);
                        context.Response.Close();
                    }
                });
            }
        }
    }
}
