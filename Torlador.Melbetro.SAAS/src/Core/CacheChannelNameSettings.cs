/*
 * Names cache channels with fixed strings. Every setter is private and never called inside the
 * class, so each property keeps its initializer value, and the static Default field gives one
 * shared instance.
 */
namespace Torlador.Melbetro.SAAS.Core
{
    public class CacheChannelNameSettings
    {
        public string OnceCodeCacheChannelName { get; private set; } = "for_OnceCode";

        public string UnionAppCacheChannelName { get; private set; } = "for_UnionApp";

        public string UnionAppAuthCacheChannelName { get; private set; } = "for_UnApp_Auth";

        public string MerchantCacheChannelName { get; private set; } = "for_Merchant";

        public string SDKReferenceCacheChannelName { get; private set; } = "for_SDKReference";

        public static CacheChannelNameSettings Default = new CacheChannelNameSettings();

    }
}
