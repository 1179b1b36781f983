using System;
using System.Net;
using Tests.P001;
using Xunit;

namespace Tests.P004;

/// <summary>
/// 004's UI service as 001's site serves it (UI/{path} from the site's file host): the style sheets, images and missing
/// files, beside P001's scripts and pages.
/// </summary>
[Collection("P001 sites")]
public class UIServiceTests : IClassFixture<P001RuntimeSite>
{
    private readonly P001RuntimeSite _site;

    public UIServiceTests(P001RuntimeSite site) => _site = site;

    [Fact]
    public void AStyleSheetIsMinified()
    {
        var response = _site.Client.GetAsync("UI/style.css").Result;
        Assert.Equal("text/css", response.Content.Headers.ContentType.MediaType);
        Assert.Equal("body{color:#f00}", response.Content.ReadAsStringAsync().Result);
    }

    [Fact]
    public void AnImageIsPassedOnAndAMissingOneAnswers404()
    {
        var response = _site.Client.GetAsync("UI/logo.gif").Result;
        Assert.Equal("image/gif", response.Content.Headers.ContentType.MediaType);
        Assert.Equal(Convert.FromBase64String(P001Site.Gif), response.Content.ReadAsByteArrayAsync().Result);
        Assert.Equal(HttpStatusCode.NotFound, _site.Client.GetAsync("UI/missing.png").Result.StatusCode);
    }

    [Fact]
    public void AMissingScriptAnswersAnAlert()
    {
        var script = _site.Text("UI/missing.js");
        Assert.Contains("alert('请求http://127.0.0.1:", script);
        Assert.Contains("missing.js失败", script);
    }
}
