/*
 * Runs a hosted loop that, about every two seconds while the host is running and a project id is
 * set, makes sure the current month's log tables exist through the configured database session,
 * creating any that are missing. Level selects which level tables are checked, while the API log
 * table is checked on every pass, and all of them share a year-month suffix. A failure is written
 * to the console and the loop carries on.
 */
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.License;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Logger.Models;
using Torlador.Melbetro.ORM;
namespace Torlador.Melbetro.Logger.HostedServices
{
    using Exception = System.Exception;
    /// <summary>
    /// 后台服务 监测日志存储表是否存在。不存在时会自动创建数据表
    /// </summary>
    public class DbLogTableInitialService : BackgroundService
    {
        /// <summary>
        /// Defaults to all five level flags, so the parameterless constructor checks every level
        /// table.
        /// </summary>
        public LogLevel Level { get; private set; } = LogLevel.DbSql | LogLevel.Info | LogLevel.Debug | LogLevel.Warn | LogLevel.Error;

        public DbLogTableInitialService()
        {

        }

        public DbLogTableInitialService(LogLevel logLevel)
        {
            Level = logLevel;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // Without a configuration there is no database session, so the service ends at once
            // and never retries.
            if (Config.GetConfig() == null)
            {
                return;
            }

            await Task.Run(async () =>
            {
                while (!stoppingToken.IsCancellationRequested)
                {
                    // Until a project id is present no table is touched; the loop only waits and
                    // checks again.
                    if (!Permission.GetPermission().ProjectIdIsEmpty)
                    {
                        LogLevel logLevel = Level;
                        // The suffix is rebuilt from local time on each pass, so after the month
                        // changes the next pass creates that month's tables.
                        string tableNameSuffix = "_" + DateTime.Now.ToString("yyyyMM");

                        var dbSession = Config.GetConfig().DbSession;

                        try
                        {
                            // Each flag is tested separately, so a Level holding only Error and
                            // Warn checks just those two tables.
                            if ((logLevel & LogLevel.Error) == LogLevel.Error)
                            {
                                await dbSession.InitialTableOrViewAsync<ErrorLog>(DBServices.TableExistOperationType.CheckAndCreate, tableNameSuffix);
                            }
                            if ((logLevel & LogLevel.Warn) == LogLevel.Warn)
                            {
                                await dbSession.InitialTableOrViewAsync<WarnLog>(DBServices.TableExistOperationType.CheckAndCreate, tableNameSuffix);
                            }
                            if ((logLevel & LogLevel.Debug) == LogLevel.Debug)
                            {
                                await dbSession.InitialTableOrViewAsync<DebugLog>(DBServices.TableExistOperationType.CheckAndCreate, tableNameSuffix);
                            }
                            if ((logLevel & LogLevel.Info) == LogLevel.Info)
                            {
                                await dbSession.InitialTableOrViewAsync<InfoLog>(DBServices.TableExistOperationType.CheckAndCreate, tableNameSuffix);
                            }
                            if ((logLevel & LogLevel.DbSql) == LogLevel.DbSql)
                            {
                                await dbSession.InitialTableOrViewAsync<DbSqlLog>(DBServices.TableExistOperationType.CheckAndCreate, tableNameSuffix);
                            }

                            // The API log table does not depend on Level.
                            await dbSession.InitialTableOrViewAsync<ApiLog>(DBServices.TableExistOperationType.CheckAndCreate, tableNameSuffix);
                        }
                        catch (Exception ex)
                        {
                            // One exception ends the current pass, so tables after the failing one
                            // wait for the next pass.
                            Console.WriteLine($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}-核验日志表是否存在发生异常:{ex}");
                        }

                        await Task.Delay(2000);
                    }
                    else
                    {
                        await Task.Delay(2000);
                    }
                }
            });
        }
    }
}
