using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Obroren.Services;

namespace Torlador.Melbetro.Obroren;

public class ObrorenV8
{
    /// <summary>
    /// Registers the engine, file and template services in one call; obrorenUrl is handed only to the
    /// engine service.
    /// </summary>
    public static void Initial(string obrorenUrl = "")
    {
        ServicesContainer.AddServices(new ObrorenV8EngineService(obrorenUrl),
            new FileStaticService(),
            new ObrorenService()
            );
    }

}
