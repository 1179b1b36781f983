// The namespaces of the core (013), the ORM (008) and the web layer (001) where the types this part's files name under
// older namespaces now stand, and the older names of core types (as 001's own _Imports.cs has them).
global using Torlador.Melbetro.Containers;
global using Torlador.Melbetro.Extensions;
global using Torlador.Melbetro.ORM;
global using Torlador.Melbetro.ORM.BizModel;
global using Torlador.Melbetro.ORM.Cache;
global using Torlador.Melbetro.ORM.ClassModel;
global using Torlador.Melbetro.ORM.Extensions;
global using LogLevelTypes = Torlador.Melbetro.Log.LogLevel;

// Older namespaces the files name, which no part declares now.
namespace Torlador.Melbetro.BizModel { }
namespace Torlador.Melbetro.Conditions { }
namespace Torlador.Melbetro.Developer.Models { }
