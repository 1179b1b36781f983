using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Ladder.AliyunMarket;
using Torlador.Melbetro.Ladder.Core;
using Torlador.Melbetro.ModelProvider;
using Torlador.Melbetro.Orm.MySql;

namespace Torlador.Melbetro.Ladder.Wechat
{
    /// <summary>
    /// Wechat public-account service with no operations of its own; it inherits its HTTP helpers
    /// from BaseService.
    /// </summary>
    public class WxMpService : BaseService  
    {
        /// <summary>
        /// Routed through the standard API proxy, like the other services here.
        /// </summary>
        public override ServiceProxcy Proxcy => ServiceProxcy.StanderdApi;

        public WxMpService() : base(false)
        {
        }

        /// <summary>
        /// Provides no monitoring data.
        /// </summary>
        public override object GetMonitorInfo()
        {
            return null;
        }
    }
}
