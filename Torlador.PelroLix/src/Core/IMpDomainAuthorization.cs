/*
 * Holds a domain with the name and content of its text file.
 */
namespace Torlador.PelroLix.Core
{
    public interface IMpDomainAuthorization
    {
        string DomainName { get; set; }
        string TxtFileName { get; set; }
        string Content { get; set; }

    }
}
