/*
 * Settings of a content share: display text and cover, content type and object key, expiry,
 * download service and a customer-service link and image.
 */
using System.Security.Cryptography;

namespace Torlador.PelroLix.Core
{
    public interface IShareSettings
    {
        string Title { get; set; }
        string Description { get; set; }
        string CoverImage { get; set; }
        string ContentType { get; set; }
        string ObjectKey { get; set; }
        long ExpireAt { get; set; }
        string DownloadService { get; set; }
        string KfUrl { get; set; }
        string KfImg { get; set; }
    }
}
