/*
 * Abstract SAASController subclass that adds only a parameterless public constructor.
 */
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.SAAS.Controllers;

public abstract class BaseViewController : SAASController
{
    public BaseViewController()
    {
    }
}
