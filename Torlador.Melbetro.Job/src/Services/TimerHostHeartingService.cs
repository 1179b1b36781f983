using Torlador.Melbetro.Core;
using Torlador.Melbetro.Log;

namespace Torlador.Melbetro.Job.Services
{
    /// <summary>
    /// Registers this machine with the central store on each heartbeat tick and binds the returned
    /// host record to the local host service.
    /// </summary>
    public class TimerHostHeartingService : BaseService, ITimerHostHeartingService
    {
        IJobHostAdapterService _adapterService;
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Single;

        public TimerHostHeartingService(IJobHostAdapterService adapterService) : base(false)
        {
            _adapterService = adapterService;
        }

        public ITimerHost RegisterHost()
        {
            var host = GetService<ITimerHostService>();
            // The local heartbeat and load intervals are sent along, so the store sees this host's
            // current settings on every tick.
            var data = _adapterService.HostRegister(host.HostIp, host.HostKey, host.IntervalForHearting, host.IntervalForLoadJob);
            // Binding must happen before the log call so that IsRegisterHost and HostKey reflect
            // the stored record.
            host.BindHost(data);
            _adapterService.AddHostLog(host.HostKey, LogLevel.Info, "已注册");
            return data;
        }


        #region Override
        public override object GetMonitorInfo()
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
