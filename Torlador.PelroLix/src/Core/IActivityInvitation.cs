/*
 * Shape of an activity invitation: display text and cover, a content type with its data, a
 * template number, expiry and disable flag, accept and refuse callback URLs, and a
 * customer-service link and image.
 */
namespace Torlador.PelroLix.Core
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
