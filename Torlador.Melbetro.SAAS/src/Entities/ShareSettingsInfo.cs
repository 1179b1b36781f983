/*
 * Settings for a shared item: title, description, cover image, the target object and its download
 * service, an expiry, view and Kf links, and tokens.
 */
namespace Torlador.Melbetro.SAAS.Entities
{
    public class ShareSettingsInfo : IShareSettings
    {
        public string MerchantKey { get; set; }

        /// <summary>
        /// State has no setter, no initializer and no constructor assigning it, so it is always
        /// null on this class.
        /// </summary>
        public string State { get; }

        public string AccessToken { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string WxMpAppKey { get; set; }

        public string CoverImage { get; set; }

        public string ContentType { get; set; }
        public string ObjectKey { get;set; }
        public string DownloadService { get;set; }
        public long ExpireAt { get; set; }

        public string ViewContentUrl { get; set; }

        public string KfUrl { get; set; }

        public string KfImg { get; set; }
    }
}
