/*
 * Parameterless constructor for a partial OSS service class, passing false to BaseService.
 */
using Torlador.Melbetro.SAAS.OSS;
using Torlador.Melbetro.Factory;
using Torlador.Melbetro.Core;

namespace Torlador.PelroLix.OSS
{
    partial class AWSOssService : BaseService, IOssInnerService
    {
        public AWSOssService() : base(false)
        {
        }
    }
}
