/*
 * Result of listing storage objects: the object names as a string array, with the bucket's bound
 * domain and endpoints.
 */
namespace Torlador.Melbetro.SAAS.Entities
{
    public class OssObjectListRespone
    {
        public string BindDomainName { get; set; }

        public string ExtranetEndpoint { get; set; }
        public string IntranetEndpoint { get; set; }
        public string[] ObjectList { get; set; }
    }
}
