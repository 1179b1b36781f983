/*
 * Creates share settings, and uses an access token to fetch one share or up to pageSize
 * recommended shares, which may be null.
 */
namespace Torlador.Melbetro.SAAS
{
    public interface ICMSShareSDKService
    {
        /// <summary>
        /// 创建分享数据
        /// </summary>
        /// <returns></returns>
        IShareSettings CreateShare();


        Task<IShareSettings?> GetShareAsync(string accessToken);

        Task<IShareSettings?[]> GetRecommendShareListAsync(string accessToken, int pageSize);
    }
}
