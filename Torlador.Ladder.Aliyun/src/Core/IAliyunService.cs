/*
 * Declares the credentials, API host, and settable response format and version that an
 * Aliyun-backed service exposes.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Ladder.Aliyun.Core
{
    public interface IAliyunService : IService
    {
        string AccessKeyId { get; }
        string AccessKeySecret { get; }
        string ApiHost { get; }
        string Format { get; set; }
        string Version { get; set; }
    }
}
