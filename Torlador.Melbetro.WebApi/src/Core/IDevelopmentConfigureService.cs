/*
 * Declares an IService that reports overwrite mode and returns header pairs for a controller
 * setting and API action service.
 */
using System;
using System.Collections.Generic;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Action;

namespace Torlador.Melbetro.WebApi.Core
{
	public interface IDevelopmentConfigureService : IService
	{
		bool IsOverwriteMode();

		KeyValuePair<string, string>[] GetHeaders(IControllerSetting controllerSetting, WebApi.Action.IApiActionService apiService);
		
	}
}
