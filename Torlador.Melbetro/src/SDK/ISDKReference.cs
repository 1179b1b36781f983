/*
 * Describes one SDK client type in a named assembly version, with its login URL, credentials and a
 * lock flag.
 */
namespace Torlador.Melbetro.SDK;

public interface ISDKReference
{
    long Id { get; }
    string Key { get; }
    string AssemblyName { get; }
    string AssemblyVersion { get; }
    string SDKClientType { get; set; }
    string ClientId { get; }
    string Authorization { get; }
    string LoginUrl { get; }
    bool IsLocked { get; }
}
