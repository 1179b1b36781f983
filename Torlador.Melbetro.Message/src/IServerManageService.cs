/*
 * Registry of message servers: add one, look one up by id, collect send channels by name, and
 * start them all.
 */
namespace Torlador.Melbetro.Message;

public interface IServerManageService:IService
{

    void AddServer(IMessageServerService messageServer);

    IMessageServerService GetServer(string serverId);

    IMessageSendChannel[] GetSendChannels(string channelName);

    void StartAll();

}
