// Where the types this part names under older namespaces stand now: 001 (the System.Web layer) and the core (013).
global using Torlador.Melbetro.Containers;
global using Torlador.Melbetro.Extensions;
global using Torlador.Melbetro.Web.Core;
global using Torlador.Melbetro.Web.Script;

// Older names of types that stand under other names now.
global using ServiceProxcy = Torlador.Melbetro.Core.ServiceLifeScope;
global using ResultCode = Torlador.Melbetro.Web.ErrorCodes;

// Older namespaces this part's files name, which no part declares now: what they held stands in the namespaces above.
namespace Torlador.Melbetro.UI.Core { }
namespace Torlador.Melbetro.UI.Script { }
namespace Torlador.Melbetro.UI.Widget { }
