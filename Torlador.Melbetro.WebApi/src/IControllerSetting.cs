/*
 * Per-controller settings: a route plus access level, access scope and using type, which
 * IApiActionService checks consult.
 */
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// 控制器接口
    /// </summary>
    public interface IControllerSetting
    {
        IControllerRoute Route { get; }

        ApiAccessLevel AccessLevel { get; }

        ApiAccessScope AccessScope { get; }

        ApiUsingType UsingType { get; }
    }
}
