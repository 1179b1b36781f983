/*
 * Content promotion service that declares a Single service lifetime and a parameterless
 * constructor passing false to the BaseService constructor.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS;
using Torlador.Melbetro.SAAS.Terminals;
using Torlador.PelroLix.Core;
using System;

namespace Torlador.PelroLix.Services
{
    public partial class ContentPromotionService : BaseService, IContentPromotionService
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Single;

        public ContentPromotionService() : base(false)
        {
        }
    }
}
