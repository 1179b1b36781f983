/*
 * Controller contract: an Index action and GetDes, which takes a browser id and access token.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Torlador.Melbetro;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Action;

namespace Torlador.Melbetro.WebApi.Core
{
    public interface IApiController
	{
		object Index();

		object GetDes(string browserId, string accessToken);
	}
}
