#nullable disable

namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// 推广分享设置
    /// </summary>
    public interface IShareSettings
    {
        /// <summary>
        /// File compiled with nullable disabled, so these strings carry no null annotations.
        /// </summary>
        string Title { get; set; }
        string Description { get; set; }

        string CoverImage { get; set; }

        /// <summary>
        /// ObjectKey together with ContentType locates the shared content.
        /// </summary>
        string ContentType { get; set; }

        /// <summary>
        /// 内容的位置键
        /// </summary>
        string ObjectKey { get; set; }

        /// <summary>
        /// 有效期
        /// <para>0：永久有效</para>
        /// <para>>0：有效期时间</para>
        /// </summary>
        long ExpireAt { get; set; }

        /// <summary>
        /// 下载服务
        /// </summary>
        string DownloadService { get; set; }

        /// <summary>
        /// 排他性客服URL
        /// </summary>
        string KfUrl { get; set; }

        /// <summary>
        /// 排他性客服图片
        /// </summary>
        string KfImg { get; set; }

    }
}
