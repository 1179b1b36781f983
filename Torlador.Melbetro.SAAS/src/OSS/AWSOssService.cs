/*
 * Declares part of an internal OSS service type that implements IOssInnerService and passes false
 * to the BaseService constructor.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.SAAS.OSS
{
    internal partial class AWSOssService : BaseService, IOssInnerService
    {
        public AWSOssService() : base(false)
        {
        }
    }
}
