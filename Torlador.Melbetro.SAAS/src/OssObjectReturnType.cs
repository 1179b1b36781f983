/*
 * Chooses the form that listed object references take; listings default to FullBindDomainUrl.
 */
namespace Torlador.Melbetro.SAAS
{
    public enum OssObjectReturnType : int
    {
        Short = 0,
        FullBindDomainUrl = 1,
        FullExtranetUrl = 2,
        FullIntranet = 3,
    }
}
