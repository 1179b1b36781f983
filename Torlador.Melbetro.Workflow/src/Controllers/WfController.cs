/*
 * An empty controller that adds nothing to BaseController, so all its behavior comes from the base
 * class.
 */
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro;
using Torlador.Melbetro.ORM.BizModel;

namespace Torlador.Melbetro.Workflow.Controllers
{
    public class WfController : BaseController
    {
        public WfController()
        { }
    }
}
