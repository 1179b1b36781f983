/*
 * Defines a service type whose constructor passes false to BaseService, as WxAppService and
 * DataStorage also do. It adds no fields and no methods beyond its two overrides.
 */
using System;
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Ladder;
using Torlador.Melbetro.Tasks;
namespace Torlador.Hermes.Wechat.Services
{
    /// <summary>
    /// Holds no operations; reading LifeScope or calling GetMonitorInfo throws
    /// NotImplementedException.
    /// </summary>
    public class WxMpService : BaseService
    {
        public override ServiceLifeScope LifeScope => throw new NotImplementedException();

        public WxMpService() : base(false)
        {
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            throw new NotImplementedException();
        }
    }
}
