/*
 * Record of one API authorization request: app, host, controller, URL pattern, source IP and the
 * resulting status.
 */
namespace Torlador.PelroLix.UnionApp
{
    public interface IUnionAppApiAuth
    {
        long LastUpdateTime { get; set; }
        string UnionAppId { get; set; }
        string HostAddress { get; set; }
        string ControllerName { get; set; }
        string UrlPattern { get; set; }
        string FromIp { get; set; }
        UnionAppAuthorizationResult ResultStatus { get; set; }
    }
}
