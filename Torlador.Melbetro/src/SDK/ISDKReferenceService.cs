/*
 * Keeps the SDK references found in dynamically added assemblies, with a cache under
 * CacheChannelName. SyncSDKReferences and UpdateState take the current time as a long from the
 * caller, and GetSDKReference finds a reference by assembly name and type.
 */
namespace Torlador.Melbetro.SDK;

public interface ISDKReferenceService : Core.IService
{
    string CacheChannelName { get; }
    void UpdateCache();
    /// <summary>
    /// 获取一个取消令牌，当有应用程序集注册时将中断等待
    /// </summary>
    /// <param name="reset"></param>
    /// <returns></returns>
    System.Threading.CancellationToken GetSleepCancelationToken(bool reset = false);
    ISDKReference[] SyncSDKReferences(long now);
    void UpdateState(long now);
    ISDKReference[] GetSDKReferenceList();
    /// <summary>
    /// 添加应用程序集，这些程序集全部或部分为SDK端，并且是由外部动态加载的
    /// </summary>
    /// <param name="assemblies"></param>
    void AddSDKReferences(params System.Reflection.Assembly[] assemblies);
    ISDKReference GetSDKReference(string assemblyName, string type);
    void AddSDKClientLog(ISDKReference sdkRef, string appName, long loginTime, string fromIp);
}
