/*
 * Service contract for image segmentation; apart from the image key and URL, every parameter
 * defaults to an empty string.
 */
using Torlador.Melbetro.Core;
using Torlador.PelroLix.Core;
using Torlador.PelroLix.Entities;
using System.Threading.Tasks;

namespace Torlador.PelroLix.SDKServices
{
    public interface IAliyunVisionSDKService : IService
    {
        /// <summary>
        /// 阿里云图像服务
        /// </summary>
        Task<RequestSegmentImageRespone> SegmentImageAsync(
            string imageKey, string imageUrl,
             string segmentApiName = "",
            string segmentBucketKey = "", string segmentPath = "");
    }
}
