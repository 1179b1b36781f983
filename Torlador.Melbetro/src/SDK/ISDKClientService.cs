/*
 * Finds SDK client types and their ISDKReference, sets or removes the login URL, client id and
 * authorization of a reference, and logs a client in; both login forms return text through an out
 * msg.
 */
namespace Torlador.Melbetro.SDK;

public interface ISDKClientService : Core.IService
{
    Type[] GetClientTypes();
    Type GetClientType(string typeName);
    ISDKReference GetSDKReference(Type type);
    ISDKReference GetSDKReferenceFromCache(Type sdkClientType);
    void SetSDKReference(Type clientType, string loginUrl, string clientId, string auhtorization);
    void SetSDKReference<TClient>(string loginUrl, string clientId, string auhtorization);
    void RemoveSDKReference(Type type);
    object SDKClientLogin(Type clientType, out string msg);
    TClient SDKClientLogin<TClient>(out string msg);
}
