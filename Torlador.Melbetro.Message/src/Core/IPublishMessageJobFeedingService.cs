using Torlador.Melbetro.Core;
using Torlador.Melbetro.Job;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message.Core;

/// <summary>
/// 发布信息的作业步骤供应服务接口
/// </summary>
public interface IPublishMessageJobFeedingService : IService
{
    /// <summary>
    /// 获取消息键清单
    /// </summary>
    Task<string[]> GetMessageKeyListAsync();
}
