/*
 * Contract for adding content entries to the CMS: news, blogs, articles, invitations, shares and
 * posters. Every method is void and takes a merchant key and an item key first; news and blog also
 * carry a publish date as a long, and news alone a category.
 */
using Torlador.Melbetro.Core;

namespace Torlador.PelroLix.SDKServices
{
    /// <summary>
    /// 内容管理系统SDK服务
    /// </summary>
    public interface ICMSSDKService : IService
    {
        /// <summary>
        /// 添加新闻
        /// </summary>
        void AddNews(
            string merchKey, string key, string title, string subTitle, string description,
                long publishDate, string category, string image, string formUrl, string sourceUrl
                );


        /// <summary>
        ///  添加博客
        /// </summary>
        void AddBlog(string merchKey, string key, string title, string subTitle, string description,
                long publishDate, string image, string formUrl, string sourceUrl);

        /// <summary>
        /// 发布文章
        /// </summary>
        void AddArticle(string merchKey, string key);

        /// <summary>
        /// Adds an invitation with a title and a source URL.
        /// </summary>
        void AddInvitation(string merchKey, string key, string title, string sourceUrl);

        /// <summary>
        /// 添加分享
        /// </summary>
        void AddShare(string merchKey, string key, string title);

        /// <summary>
        /// 添加海报
        /// </summary>
        void AddPoster(string merchKey, string key, string title, string qrEntryUrl, string sourceUrl);
    }
}
