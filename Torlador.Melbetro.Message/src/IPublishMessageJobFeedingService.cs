/*
 * Service contract that supplies the message keys a publish job should carry.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Message
{
    public interface IPublishMessageJobFeedingService : IService
    {
        Task<string[]> GetMessageKeyListAsync();
    }
}
