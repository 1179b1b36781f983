using Torlador.Melbetro.Core;
using Torlador.Melbetro.Ladder.Core;

namespace Torlador.Melbetro.Ladder.Alipay
{
    /// <summary>
    /// Always reports the Alipay channel. Proxcy returns the shared StaticProxcy, and
    /// GetMonitorInfo returns null.
    /// </summary>
    public class PayService : BaseService, IPayService
    {
        public PayService() : base(false)
        {
        }

        public override Torlador.Melbetro.Core.ServiceProxcy Proxcy
        {
            get
            {
                return Torlador.Melbetro.Core.ServiceProxcy.StaticProxcy;
            }
        }

        public PayChannelType PayChannel
        {
            get
            {
                return PayChannelType.Alipay;
            }
        }

        public override object GetMonitorInfo()
        {
            return null;
        }

    }
}
