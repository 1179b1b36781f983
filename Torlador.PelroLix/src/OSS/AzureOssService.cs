/*
 * Parameterless constructor for a partial OSS service class, passing false to BaseService.
 */
using Torlador.Melbetro.SAAS.OSS;
using Torlador.Melbetro.Factory;
using Torlador.Melbetro.Core;

namespace Torlador.PelroLix.OSS
{
    public partial class AzureOssService : BaseService, IOssInnerService
    {
        public AzureOssService() : base(false)
        {
        }
    }
}
