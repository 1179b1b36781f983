/*
 * Describes an activity invitation: title, description, cover image, content type and data, a
 * template number, expiry, a disable flag, accept and refuse callback URLs, and KfUrl and KfImg.
 */
namespace Torlador.Melbetro.SAAS
{
    public interface IActivityInvitation
    {
        string Title { get; set; }
        string Description { get; set; }
        string CoverImage { get; set; }
        string ContentType { get; set; }
        string Data { get; set; }
        string TemplateNO { get; set; }
        long ExpireAt { get; set; }
        bool Disable { get; set; }
        string AcceptCallbackUrl { get; set; }
        string RefuseCallbackUrl { get; set; }
        string KfUrl { get; set; }
        string KfImg { get; set; }
    }
}
