/*
 * Account session data that adds OpenId, app id, status and nickname, and can be serialized
 * through ISerializable.
 */
using System.Runtime.Serialization;
using Torlador.Melbetro.WebApi.Session;

namespace Torlador.Melbetro.Account.Core
{
    public interface IAccountSession:ISessionData, ISerializable
    {
        string OpenId { get; }
        string UnionAppId { get; }
        int Status { get; }
        string NickName { get; }
    }
}
