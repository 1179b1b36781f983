using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Obroren;
using Torlador.Melbetro.Obroren.Core;
using Tests.P013;
using Xunit;

namespace Tests.P022;

[Collection(P013App.Name)]
public class ObrorenTests
{
    public ObrorenTests(P013App app) => ObrorenV8.Initial();

    private static JsonObject Data()
    {
        var data = new JsonObject();
        data.Add("name", "Ann");
        data.Add("items", new[] { "x", "y" });
        return data;
    }

    private const string Tpl = "<b>{{=name}}</b><% for (var k = 0; k < items.length; k++) { %><i><%=items[k]%></i><% } %>";

    [Fact]
    public void TheTemplateServiceRendersTextAndALocalFile()
    {
        var service = ServicesContainer.GetService<ITemplateService>();
        Assert.Equal("<b>Ann</b><i>x</i><i>y</i>", service.RenderHtmlCode(Tpl, Data()));

        var file = Path.GetTempFileName();
        File.WriteAllText(file, Tpl);
        Assert.Equal("<b>Ann</b><i>x</i><i>y</i>", service.RenderHtmlLocalFile(file, Data()));
        File.Delete(file);
    }

    [Fact]
    public async Task TheTemplateServiceRendersATemplateFetchedByUrlWithItsTagsIntact()
    {
        var free = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        free.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/";
        free.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        _ = Task.Run(async () =>
        {
            var context = await listener.GetContextAsync();
            context.Response.OutputStream.Write(Encoding.UTF8.GetBytes("<div class=\"a\">{{=name}}</div>"));
            context.Response.Close();
        });
        var html = await ServicesContainer.GetService<ITemplateService>().RenderHtmlUrlAsync(url + "t.html", Data());
        listener.Stop();
        Assert.Equal("<div class=\"a\">Ann</div>", html);
    }

    [Fact]
    public void TheFileStaticServiceServesAFileItHoldsAndNothingForAMissingOne()
    {
        var service = ServicesContainer.GetService<IFileStaticService>();
        var file = Path.GetTempFileName();
        File.WriteAllText(file, Tpl);
        Assert.Equal("<b>Ann</b><i>x</i><i>y</i>", service.RenderHtmlTemplateFromLocalFile(file, Data()));
        File.Delete(file);
        Assert.Equal("", service.RenderHtmlTemplateFromLocalFile(file, Data()));
    }
}
