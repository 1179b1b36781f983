/*
 * Declares an official-account service with Sington lifetime, passing false to the base
 * constructor; it adds no operations and reports no monitor information.
 */
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Ladder.AliyunMarket;
using Torlador.Melbetro.Ladder.Core;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM;

namespace Torlador.Melbetro.Ladder.Wechat
{
    public class WxMpService : BaseService  
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;

        public WxMpService() : base(false)
        {
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            return null;
        }
    }
}
