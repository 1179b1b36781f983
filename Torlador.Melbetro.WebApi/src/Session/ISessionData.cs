/*
 * Contract for the data carried in a session; because it extends ISerializable, implementers
 * control their own serialization.
 */
using System.Runtime.Serialization;

namespace Torlador.Melbetro.WebApi.Session
{

    public interface ISessionData : ISerializable
    {

        long Id { get; }

		string Key { get; }

		string Nickname { get; }

		string LastIp { get; set; }

		/// <summary>
		/// LastTime is stored as a long, not a DateTime.
		/// </summary>
		long LastTime { get; set; }
	}
}
