/*
 * Describes an IP list and allow flag bound to a union app id, with validation checks.
 */
using System;

namespace Torlador.Melbetro.WebApi.Action
{
	public interface IApiSourceIpBind
	{
		string UnionAppId { get; }
		bool Allowed { get; }
		string[] IPList { get; }

		bool ValidateIp(string ip);
		
		bool ValidateUnionApp(string authString);
	}
}
