/*
 * IService that checks a named value for a controller action, returning an ArgumentCheckResult.
 */
using Torlador.Melbetro.Core;
using Microsoft.AspNetCore.Mvc.Controllers;

namespace Torlador.Melbetro.WebApi.Core
{
	public interface IArgumentCheckService : IService
	{
		ArgumentCheckResult Check(ControllerActionDescriptor actionDescriptor, string name, object value);
	}
}
