/*
 * Declares void calls that register CMS content for a merchant key and an item key: news, blogs,
 * articles, invitations, shares and posters. News takes the same fields as a blog plus a category.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.SAAS
{

    public interface ICMSSDKService: IService
    {
        void AddNews(string merchKey, string key, string title, string subTitle, string description,
            long publishDate, string category, string image, string formUrl, string sourceUrl);

        void AddBlog(string merchKey, string key, string title, string subTitle, string description, 
            long publishDate, string image, string formUrl, string sourceUrl);


        /// <summary>
        /// Articles carry only the merchant key and item key, with no title or URLs.
        /// </summary>
        void AddArticle(string merchKey, string key);

        void AddInvitation(string merchKey, string key, string title, string sourceUrl);

        void AddShare(string merchKey,string key, string title);

        void AddPoster(string merchKey, string key, string title, string qrEntryUrl, string sourceUrl);
    }
}
