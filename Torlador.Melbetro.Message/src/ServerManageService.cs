/*
 * Keeps message servers in a concurrent dictionary keyed by their Key, gathers send channels from
 * them by name, and starts them all in the background.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message;

internal class ServerManageService : BaseService, IServerManageService
{
    private readonly ConcurrentDictionary<string, IMessageServerService> _messageServers= new ConcurrentDictionary<string, IMessageServerService>();

    public override ServiceLifeScope LifeScope => ServiceLifeScope.Single;

    public ServerManageService():base(false)
    {

    }

    public void AddServer(IMessageServerService messageServer)
    {
        // TryAdd keeps the first server for a key; a later server with the same key is ignored
        // without error.
        _messageServers.TryAdd(messageServer.Key, messageServer);
    }

    public IMessageServerService GetServer(string key)
    {
        // Returns null for an unknown key.
        return _messageServers.GetValueOrDefault(key);
    }


    public IMessageSendChannel[] GetSendChannels(string channelName)
    {
        var result = new List<IMessageSendChannel>();

        foreach (var server in _messageServers.Values)
        {
            var channel = server.GetClientMessageChannel(channelName);
            if (channel != null)
            {
                result.Add(channel);

            }
        }
        // One entry for each server that returned a channel; the array is empty when none did.
        return result.ToArray();
    }


    public void StartAll() 
    {
        var servers = _messageServers.Values.ToArray();

        for(int i=0;i<servers.Length;i++)
        {
            var server = servers[i];

            // Not awaited, so StartAll returns before any server has finished starting; servers
            // added after the snapshot are not started.
            Task.Run(async () => {await server.StartAsync(); });

        }

    }

}
