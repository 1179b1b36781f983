/*
 * Records one SDK app instance login: reference id, name, time, IP.
 */
namespace Torlador.Melbetro.Admin.Core
{
    public interface ISDKAppInstance
    {
        long SDKReferenceId { get; set; }

        string InstanceName { get; set; }

        long LoginTime { get; set; }

        string LoginIp { get; set; }
    }
}
