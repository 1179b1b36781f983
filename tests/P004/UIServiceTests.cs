using System.IO;
using System.Net;
using Tests.P001;
using Xunit;

namespace Tests.P004;

/// <summary>
/// 004's UI service as 001's site serves it (UI/{path} from the UI source host stand-in, stubs/UISourceHost): the style sheets, images and missing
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
        var response = _site.Client.GetAsync("UI/css/site.css").Result;
        Assert.Equal("text/css", response.Content.Headers.ContentType.MediaType);
        Assert.Equal("body{margin:0;font-family:sans-serif}#app{padding:10px;color:#333}", response.Content.ReadAsStringAsync().Result);
    }

    [Fact]
    public void AnImageIsPassedOnAndAMissingOneAnswers404()
    {
        var response = _site.Client.GetAsync("UI/images/logo.png").Result;
        Assert.Equal("image/png", response.Content.Headers.ContentType.MediaType);
        Assert.Equal(File.ReadAllBytes(Path.Combine(_site.Root, "stubs/UISourceHost/www/images/logo.png")), response.Content.ReadAsByteArrayAsync().Result);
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
