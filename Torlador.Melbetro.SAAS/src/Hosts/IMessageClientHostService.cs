/*
 * Internal contract that joins the publisher, subscriber and service roles with config retrieval,
 * boolean channel and access-token checks, and one asynchronous initialisation step.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.SAAS.Entities;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS.Hosts
{
    internal interface IMessageClientHostService : IPublisherService, IService, ISubscriberService
    {
        MessageHttpClientConfig GetMessageHttpClientConfig();

        bool CheckChannel(string channel);

        bool CheckAccessToken(string accessToken);

        Task InitialMessageHost();
    }
}
