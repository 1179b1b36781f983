/*
 * Runs a background loop that prunes old client logs once a day. Each pass asks
 * IClientLogDeleteService to delete every log kind older than its own retention window. It then
 * sleeps until the next scheduled time. If no delete service is registered, the task ends at once.
 */
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.ClientLogger.Core;
using Torlador.Melbetro.Containers;

namespace Torlador.Melbetro.ClientLogger.HostedServices;

public class DbLogClearService : BackgroundService
{
    public DbLogClearService()
    {
    }

    protected override Task ExecuteAsync(CancellationToken stoppingToken)
    {
        return Task.Run((Action)delegate
        {
            // The service is resolved once when the task starts. If it is registered after that
            // point, it is never picked up.
            IClientLogDeleteService service = ServicesContainer.GetService<IClientLogDeleteService>();
            if (service == null)
            {
                return;
            }
            // Today at 03:00 local time serves only to derive the first wake-up time, which is
            // tomorrow at 03:00. The first pass runs right away at startup, not at 03:00.
            DateTime dateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 3, 0, 0);
            DateTime dateTime2 = dateTime.AddDays(1.0);
            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    // The cutoffs are one day for page events, performance entries, memory, timing
                    // and debug logs. Page views and info logs are kept seven days, warnings five
                    // days and errors three days.
                    service.DeletePageEventLogs(DateTime.Now.AddDays(-1.0));
                    service.DeletePerformanceEntryLogs(DateTime.Now.AddDays(-1.0));
                    service.DeleteClientMemoryLogs(DateTime.Now.AddDays(-1.0));
                    service.DeletePageTimingLogs(DateTime.Now.AddDays(-1.0));
                    service.DeletePageViewLogs(DateTime.Now.AddDays(-7.0));
                    service.DeleteDebugLogs(DateTime.Now.AddDays(-1.0));
                    service.DeleteInfoLogs(DateTime.Now.AddDays(-7.0));
                    service.DeleteWarnLogs(DateTime.Now.AddDays(-5.0));
                    service.DeleteErrorLogs(DateTime.Now.AddDays(-3.0));
                }
                catch (System.Exception)
                {
                    // A failed delete (the database down, say) ends this pass; the next day's run tries again.
                }
                // If a pass overran the scheduled time, the delay is zero or negative and the next
                // pass starts immediately.
                TimeSpan delay = dateTime2 - DateTime.Now;
                if (delay > TimeSpan.Zero)
                {
                    try
                    {
                        // Cancelling during the wait makes Wait throw an AggregateException. It is
                        // swallowed, and the while check then ends the loop.
                        Task.Delay(delay, stoppingToken).Wait();
                    }
                    catch (AggregateException)
                    {
                    }
                }
                // The schedule advances a whole day from the previous target, not from now, so
                // passes stay anchored at 03:00.
                dateTime2 = dateTime2.AddDays(1.0);
            }
        });
    }
}
