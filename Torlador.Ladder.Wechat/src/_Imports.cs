// The namespaces of the core (013), the ORM (008) and the web layer (001) where the types this part names under older
// namespaces now stand.
global using Torlador.Melbetro.Attributes;
global using Torlador.Melbetro.Containers;
global using Torlador.Melbetro.Core;
global using Torlador.Melbetro.Extensions;
global using Torlador.Melbetro.Helpers;
global using Torlador.Melbetro.Security;
global using Torlador.Melbetro.ORM;
global using Torlador.Melbetro.ORM.BizModel;
global using Torlador.Melbetro.ORM.ClassModel;
global using Torlador.Melbetro.ORM.DBSchema;
global using Torlador.Melbetro.Ladder.Core;

// Older namespaces this part's files name, which no part declares now: what they held stands in the namespaces above.
namespace Torlador.Melbetro.Interface { }
namespace Torlador.Melbetro.Controller { }
namespace Torlador.Melbetro.Tasks { }
namespace Torlador.Melbetro.Ladder.Wechat { }
namespace Torlador.Melbetro.BizModel { }
namespace Torlador.Melbetro.ModelProvider { }
namespace Torlador.Melbetro.Utility { }
