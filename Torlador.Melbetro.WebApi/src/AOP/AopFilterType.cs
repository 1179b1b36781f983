/*
 * Selects whether an AOP service is matched by API path or by controller action.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi.AOP;

/// <summary>
/// 请求AOP过滤方式
/// </summary>
public enum AopFilterType
{
    /// <summary>
    /// Matched by the request path, lower-cased with surrounding slashes trimmed.
    /// </summary>
    ByApiPath = 0,
    /// <summary>
    /// Matched by the lower-cased key of the controller type's full name, a dot, then the action
    /// name.
    /// </summary>
    ByApiAction = 1
}
