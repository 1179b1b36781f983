/*
 * Declares one asynchronous image segmentation call that takes an image key and URL. The API name,
 * bucket key and output path are optional and default to empty strings.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.Entities;


namespace Torlador.Melbetro.SAAS
{
    public interface IAliyunVisionSDKService: IService
    {
        /// <summary>
        /// 图像切割引擎
        /// </summary>
        /// <param name="imageUrl"></param>
        /// <returns></returns>
        Task<RequestSegmentImageRespone> SegmentImageAsync(string imageKey, string imageUrl, string segmentApiName = "", string segmentBucketKey = "", string segmentPath = "");
    }
}
