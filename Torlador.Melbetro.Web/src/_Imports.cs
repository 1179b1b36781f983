// The namespaces of the core (013) and the ORM (008) where the types this part names under older namespaces now stand.
global using Torlador.Melbetro.Attributes;
global using Torlador.Melbetro.Cache;
global using Torlador.Melbetro.Containers;
global using Torlador.Melbetro.Core;
global using Torlador.Melbetro.Extensions;
global using Torlador.Melbetro.Helpers;
global using Torlador.Melbetro.Provider;
global using Torlador.Melbetro.Security;
global using Torlador.Melbetro.ORM;
global using Torlador.Melbetro.ORM.BizModel;
global using Torlador.Melbetro.ORM.Cache;
global using Torlador.Melbetro.ORM.ClassModel;
global using Torlador.Melbetro.ORM.DBSchema;
global using Torlador.Melbetro.ORM.Extensions;
global using Torlador.Melbetro.Office.Excel;
global using Torlador.Melbetro.ClientLogger.Models;
global using Torlador.Melbetro.Web.Core;
global using Torlador.Melbetro.UI.Models;
global using Torlador.Melbetro.Web.Log;

// Older names of core types that stand under other names now.
global using ServiceProxcy = Torlador.Melbetro.Core.ServiceLifeScope;
global using FilterLevel = Torlador.Melbetro.Core.ValueFilterLevel;
global using PramaValueType = Torlador.Melbetro.Core.ValueType;
global using LogLevelTypes = Torlador.Melbetro.Log.LogLevel;
global using static Torlador.Melbetro.Web.Log.UILogConsts;
global using TimerResult = Torlador.Melbetro.Job.JobResult;
global using Prama = Torlador.Melbetro.Web.Prama;
global using ApiResult = Torlador.Melbetro.Core.HttpRequestResult;

// Older namespaces this part's files name, which no part declares now: what they held stands in the namespaces above.
namespace Torlador.Melbetro.BizModel { }
namespace Torlador.Melbetro.ModelProvider { }
namespace Torlador.Melbetro.Net { }
namespace Torlador.Melbetro.Server { }
namespace Torlador.Melbetro.Rpc { }
namespace Torlador.Melbetro.Renditions { }
namespace Torlador.Melbetro.Utility { }
namespace Torlador.Melbetro.Config { }
namespace Torlador.Melbetro.Core.Plugin { }
namespace Torlador.Melbetro.Exception.ErrorCode { }
namespace Torlador.Melbetro.BaseModel { }
namespace Torlador.Melbetro.Web.Utility { }
namespace Torlador.Melbetro.Web.UI { }
namespace Torlador.Melbetro.Db.MySql { }
namespace Torlador.Melbetro.UI.Core { }
namespace Torlador.Melbetro.Configuration { }
