using System.Threading.Tasks;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Obroren;
using Torlador.Melbetro.Obroren.Core;
using Torlador.Melbetro.Obroren.Models;
using Torlador.Melbetro.ORM;
using Tests.P009;
using Tests.P013;
using Xunit;

namespace Tests.P022;

[Collection(P013App.Name)]
public class ObrorenLogTests : IClassFixture<P009Server>
{
    [Fact]
    public async Task TheTemplateLogRowIsSavedThroughTheOrmSessionOfTheConfig()
    {
        // the start program joins the Obroren services with its DB session
        var session = Config.GetConfig().DbSession;
        await MyType.InitialTableOrViewAsync<ObrorenLog>(session, TableExistOperationType.Drop);

        ServicesContainer.GetService<ITemplateService>().AddLog("tpl/list.html", "rendered");

        var rows = MyType.GetObjects<ObrorenLog>(session, null, x => x.FilePath == "tpl/list.html");
        Assert.Equal("rendered", Assert.Single(rows).Content);
    }
}
