/*
 * A domain name, a TXT file name, and the content of that file.
 */
namespace Torlador.Melbetro.SAAS
{
    public interface IMpDomainAuthorization
    {
        string DomainName { get; set; }
        string TxtFileName { get; set; }
        string Content { get; set; }
    }
}
