/*
 * Contract shared by Aliyun-backed services: a read-only API host, plus settable access key pair,
 * response format and API version.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Ladder.Core
{
    public interface IAliyunService : IService
    {
        /// <summary>
        /// 提交接口Host
        /// </summary>
        string ApiHost { get; }
        string AccessKeyId { get; set; }
        string AccessKeySecret { get; set; }

        /// <summary>
        /// 返回值类型
        /// </summary>
        string Format { get; set; }

        /// <summary>
        /// API版本号
        /// </summary>
        string Version { get; set; }


    }
}
