/*
 * Holds a domain name with a text file's name and content, implementing IMpDomainAuthorization.
 */
namespace Torlador.Melbetro.SAAS.Entities
{
	public class MpDomainAuthorizationInfo : IMpDomainAuthorization
	{
        public string DomainName { get; set; }

        public string TxtFileName { get; set; }

        public string Content { get; set; }
    }
}
