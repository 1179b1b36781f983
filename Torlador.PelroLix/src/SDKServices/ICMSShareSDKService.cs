/*
 * Creates share settings and reads one share or a page of recommended shares by access token.
 */
using Torlador.PelroLix.Core;
using System.Threading.Tasks;

namespace Torlador.PelroLix.SDKServices
{
    public interface ICMSShareSDKService
    {
        IShareSettings CreateShare();
        Task<IShareSettings> GetShareAsync(string accessToken);
        Task<IShareSettings[]> GetRecommendShareListAsync(string accessToken, int pageSize);

    }
}
