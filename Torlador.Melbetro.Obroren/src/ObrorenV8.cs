using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Obroren.Services;
using Torlador.Melbetro.Template;

namespace Torlador.Melbetro.Obroren;

public class ObrorenV8
{
    /// <summary>
    /// Registers the engine (013's V8 JavaScriptEngineService), file and template services in one call;
    /// obrorenUrl is handed only to the engine service.
    /// </summary>
    public static void Initial(string obrorenUrl = "")
    {
        ServicesContainer.AddServices(new JavaScriptEngineService(obrorenUrl),
            new FileStaticService(),
            new TemplateEngineService()
            );
    }

}
