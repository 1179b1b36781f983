using Torlador.Melbetro.Web.Controllers;
using Torlador.Melbetro;
using Torlador.Melbetro.Web;
using Torlador.Melbetro.BizModel;

namespace Torlador.Melbetro.Workflow.Controllers
{
    /// <summary>
    /// No actions of its own; everything comes from BaseController.
    /// </summary>
    public class WfController : BaseController
    {
        public WfController()
        { }
    }
}
