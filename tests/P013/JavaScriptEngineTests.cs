using Torlador.Melbetro.Core;
using Torlador.Melbetro.Template;
using Xunit;

namespace Tests.P013;

[Collection(P013App.Name)]
public class JavaScriptEngineTests
{
    [Fact]
    public void TheV8EngineRunsScriptsAndRendersTemplates()
    {
        var engine = new JavaScriptEngineService();
        engine.Execute("var total = 0; for (var i = 1; i <= 4; i++) { total += i; }");
        Assert.Equal(10, engine.Evaluate("total"));

        var data = new JsonObject();
        data.Add("name", "Ann");
        data.Add("items", new[] { "x", "y" });
        Assert.Equal("<b>Ann</b><i>x</i><i>y</i>",
            engine.RenderHtmlTemplate("<b>{{=name}}</b><% for (var k = 0; k < items.length; k++) { %><i><%=items[k]%></i><% } %>", data));
        // an apostrophe in the text and the double-brace statement form
        Assert.Equal("Ann's x y ",
            engine.RenderHtmlTemplate("{{=name}}'s {{ for (var k = 0; k < items.length; k++) { }}{{=items[k]}} {{ } }}", data));
    }
}
