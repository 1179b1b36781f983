/*
 * Declares part of an OSS service type that implements IOssInnerService and passes false to the
 * BaseService constructor.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.SAAS.OSS
{
    public partial class AzureOssService : BaseService, IOssInnerService
    {
        public AzureOssService() : base(false)
        {
        }
    }
}
