using Torlador.Melbetro.Core;
using Torlador.Melbetro.Ladder.Core;

namespace Torlador.Melbetro.Ladder.Alipay
{
    /// <summary>
    /// Always reports the Alipay channel. LifeScope is Sington (one shared instance), and
    /// GetMonitorInfo returns null.
    /// </summary>
    public class PayService : BaseService, IPayServiceBase
    {
        public PayService() : base(false)
        {
        }

        public override ServiceLifeScope LifeScope
        {
            get
            {
                return ServiceLifeScope.Sington;
            }
        }

        public PayChannelType PayChannel
        {
            get
            {
                return PayChannelType.Alipay;
            }
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            return null;
        }

    }
}
