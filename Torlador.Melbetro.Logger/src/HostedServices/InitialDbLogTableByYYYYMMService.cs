/*
 * Runs a background loop that creates the monthly log tables ahead of use. Each pass waits until a
 * project id is present, builds an underscore-plus-yyyyMM suffix from the current time, and asks
 * MyType to create each enabled level's table and the API log table if it is missing. Because the
 * suffix is recomputed on every pass, the next month's tables appear within a pass of the month
 * turning over. Passes repeat every two seconds until the host stops the service.
 */
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.License;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Logger.Models;
using Torlador.Melbetro.ORM;
using System.Threading;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Logger.HostedServices
{
    #region 初始化统一服务日志表
    public class InitialDbLogTableByYYYYMMService : BackgroundService
    {
        /// <summary>
        /// By default all five level bits are set, so every level table is checked.
        /// </summary>
        public LogLevel Level { get; private set; } = LogLevel.Information | LogLevel.Error | LogLevel.Debug | LogLevel.SQL | LogLevel.Warning;

        public InitialDbLogTableByYYYYMMService() : base() { }
        public InitialDbLogTableByYYYYMMService(LogLevel logLevel) : base()
        {
            this.Level = logLevel;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // Without a configuration the service ends at once and never checks tables.
            if (Config.GetConfig() == null) return;

            await Task.Run(async () =>
            {
                while (!stoppingToken.IsCancellationRequested)
                {
                    // Until a project id exists, the loop only sleeps and retries, creating
                    // nothing.
                    if (Permission.GetPermission().ProjectIdIsEmpty)
                    {
                        await Task.Delay(2000);

                        continue;
                    }
                    LogLevel suitLevel = this.Level;
                    string tableNameSuffix = "_" + System.DateTime.Now.ToString("yyyyMM");

                    var dbSession = Config.GetConfig().DbSession;

                    try
                    {
                        // Level is a bit set, and each table is created only when its own bit is
                        // present in Level. InitialIfNone leaves an existing table alone, so
                        // repeating the pass is harmless.
                        if ((suitLevel & LogLevel.Error) == LogLevel.Error)
                        {
                            await MyType.InitialTableOrViewAsync<ErrorLog>(dbSession, TableExistOperationType.InitialIfNone, tableNameSuffix);
                        }
                        if ((suitLevel & LogLevel.Warning) == LogLevel.Warning)
                        {
                            await MyType.InitialTableOrViewAsync<WarnLog>(dbSession, TableExistOperationType.InitialIfNone, tableNameSuffix);
                        }

                        if ((suitLevel & LogLevel.Debug) == LogLevel.Debug)
                        {
                            await MyType.InitialTableOrViewAsync<DebugLog>(dbSession, TableExistOperationType.InitialIfNone, tableNameSuffix);
                        }
                        if ((suitLevel & LogLevel.Information) == LogLevel.Information)
                        {
                            await MyType.InitialTableOrViewAsync<InfoLog>(dbSession, TableExistOperationType.InitialIfNone, tableNameSuffix);
                        }
                        if ((suitLevel & LogLevel.SQL) == LogLevel.SQL)
                        {
                            await MyType.InitialTableOrViewAsync<DbSqlLog>(dbSession, TableExistOperationType.InitialIfNone, tableNameSuffix);
                        }
                        // The API log table is created on every pass, whatever Level holds.
                        await MyType.InitialTableOrViewAsync<ApiLog>(dbSession, TableExistOperationType.InitialIfNone, tableNameSuffix);

                    }
                    catch (System.Exception ex)
                    {
                        // Errors are only written to the console, and the loop then goes on to the
                        // next pass after the delay.
                        System.Console.WriteLine($"{System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}-核验日志表是否存在发生异常:{ex}");
                    }

                    // This delay takes no token, so a stop request is only seen at the next loop
                    // check, up to two seconds later.
                    await Task.Delay(2000);
                }
            });
        }

    }
    #endregion
}
