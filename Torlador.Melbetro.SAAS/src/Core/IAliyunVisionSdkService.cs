using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.Entities;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
	/// 中间层外部服务接口 - 阿里云视觉智能开放平台 Sdk服务
	/// </summary>
	public interface IAliyunVisionSdkService : IService
    {
        /// <summary>
        /// 图像分割
        /// </summary>
        /// <param name="imageKey">图片Key</param>
        /// <param name="imageUrl">图片地址</param>
        /// <param name="segmentApiName"></param>
        /// <param name="segmentBucketKey"></param>
        /// <param name="segmentPath"></param>
        /// <returns></returns>
        Task<RequestSegmentImageRespone> SegmentImage(string imageKey, string imageUrl, string segmentApiName = "", string segmentBucketKey = "", string segmentPath = "");
    }
}
