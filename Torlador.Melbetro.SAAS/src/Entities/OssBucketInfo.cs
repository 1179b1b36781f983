/*
 * Describes a storage bucket: its key and name, a privatization flag, a general endpoint plus
 * separate extranet and intranet endpoints, and an optional bound domain name.
 */
using Torlador.Melbetro.SAAS.OSS;
using Torlador.Melbetro.WebApi;

namespace Torlador.Melbetro.SAAS.Entities
{
    public class OssBucketInfo : IOssBucket
    {
        public string Key { get; set; }
        public string Name { get; set; }
        public bool IsPrivatization { get; set; }
        public string EndPoint { get; set; }

        public string ExtranetEndpoint { get; set; }
        public string IntranetEndpoint { get; set; }

        public string BindDomainName { get; set; }
    }
}
