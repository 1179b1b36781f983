/*
 * Stores log entries in the database as one of five level-specific record types and reads them
 * back. Write and Log build a record and pass it to SaveToCache, which either adds it to a
 * request-scoped ConcurrentDictionary opened by BeginCapture or inserts it immediately through
 * ThreadInvoke. CommitCapture drains that dictionary into a background insert, CancelCapture
 * discards it, and Dispose flushes what is left. ThreadInvoke writes a batch in one transaction
 * and reports failures through a separate file-backed LogService. Before storing anything, Write
 * inspects the call stack, and when this provider's own methods recur there it prints to the
 * console instead.
 */
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Factory;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Logger.Core;
using Torlador.Melbetro.Logger.Models;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Logger.Services
{
    class DbLogProvider : BizBaseService, ILogServiceProvider
    {
        #region 基本信息
        /// <summary>
        /// 键值
        /// </summary>
        public string Key => typeof(DbLogProvider).GUID.ToString();
        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsEnable { get; set; } = true;
        /// <summary>
        /// 生命范围
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        /// <summary>
        /// Set once in the constructor and used by every query and insert in this class.
        /// </summary>
        protected override IDBSession DbSession { get; }

        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);
        #endregion 基本信息

        /// <summary>
        /// 初始化日志实例
        /// </summary>
        /// <param name="isDebug">是否开启调试模式</param>
        public DbLogProvider(IDBSession dbSession, bool isDebug = false) : base(isDebug)
        {
            this.Priority = 5;
            DbSession = dbSession;
        }

        #region 单条登记

        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="data">日志数据</param>
        public async Task Write(ILogData data)
        {
            // These initial values are overwritten, because CheckReference assigns both out
            // parameters.
            string refType = "";
            string refMethod = "";
            //主动获取堆栈的类和方法名称
            if (CheckReference(out refType, out refMethod))
            {
                //如果直接调用日志，直接写入
                await Task.Run(() =>
                {
                    try
                    {
                        // Prints the log time with milliseconds, the level, the source
                        // description, the operator and the content on one console line. Any
                        // formatting failure is printed instead.
                        System.Console.WriteLine($"{data.LogTime.ToDateTime().ToString("yyyy-MM-dd HH:mm:ss fff")}【{data.LogLevel}】-【{data.LogType.GetDescription()}】-({data.Operator}):{data.Content}");
                    }
                    catch (System.Exception ex)
                    {
                        System.Console.WriteLine($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}-Db日志登记发生异常：{ex.ToString()}");
                    }
                });
                // Entries routed to the console are never stored in the database.
                return;
            }

            LogBase log = null;
            // Each level maps to its own record type. Any other level leaves log null, and the
            // entry is dropped below.
            switch (data.LogLevel)
            {
                case LogLevel.Debug: log = new DebugLog(); break;
                case LogLevel.Info: log = new InfoLog(); break;
                case LogLevel.Warn: log = new WarnLog(); break;
                case LogLevel.Sql: log = new DbSqlLog(); break;
                case LogLevel.Error: log = new ErrorLog(); break;
                default:
                    break;
            }
            if (log == null)
            {
                return;
            }
            // Single quotes are doubled before storage, so "it's" is stored as "it''s".
            log.Content = data.Content.Replace("'", "''");
            log.HostIp = data.HostIp;
            log.LogTime = data.LogTime.ToString();
            log.LogType = data.LogType;
            log.Operator = data.Operator;
            log.Title = data.Title;
            log.SetState(ObjectStateType.Submitted);
            // The record is marked Submitted so that SaveToCache can buffer it or insert it right
            // away.
            SaveToCache(log);
        }

        public ILogData[] ListLogs(string keywords, LogLevel level, int limit, int offset, params string[] tableNameSuffixList)
        {
            // Matches entries of the current project whose Content contains the keywords and whose
            // level equals the one given, querying through the LogBase type.
            return ListLogs<LogBase>((p => p.ProjectId == ServicesContainer.ProjectId && p.Content.Contains(keywords) && p.LogLevel == level), limit, offset, tableNameSuffixList);
        }

        public ILogData GetLog(LogLevel level, string key)
        {
            // The level chooses which record type, and therefore which table, is searched for the
            // key. An unmatched level returns null.
            LogBase log = null;
            switch (level)
            {
                case LogLevel.Debug: log = MyType.GetType<DebugLog>().GetObject(DbSession, null, key); break;
                case LogLevel.Info: log = MyType.GetType<InfoLog>().GetObject(DbSession, null, key); break;
                case LogLevel.Warn: log = MyType.GetType<WarnLog>().GetObject(DbSession, null, key); break;
                case LogLevel.Sql: log = MyType.GetType<DbSqlLog>().GetObject(DbSession, null, key); break;
                case LogLevel.Error: log = MyType.GetType<ErrorLog>().GetObject(DbSession, null, key); break;
                default:
                    break;
            }
            return log;
        }

        private T[] ListLogs<T>(System.Linq.Expressions.Expression<Func<T, bool>> expression, int limit, int offset, params string[] tableNameSuffixList) where T : LogBase, new()
        {
            // Results are ordered by LogTime, newest first, and paged by limit and offset. The
            // table-name suffixes are passed through to GetObjects.
            return MyType.GetType<T>().GetObjects(DbSession, null, expression, p => p.LogTime, SortType.Descending, limit, offset, tableNameSuffixList);
        }

        public object[] ListInfoLogs(string keywords, int limit, int offset, params string[] tableNameSuffixList)
        {
            return ListLogs<InfoLog>((p => p.ProjectId == ServicesContainer.ProjectId && p.Content.Contains(keywords) && p.LogLevel == LogLevel.Info), limit, offset, tableNameSuffixList);
        }

        public object[] ListDebugLogs(string keywords, int limit, int offset, params string[] tableNameSuffixList)
        {
            return ListLogs<DebugLog>((p => p.ProjectId == ServicesContainer.ProjectId && p.Content.Contains(keywords) && p.LogLevel == LogLevel.Debug), limit, offset, tableNameSuffixList);
        }

        public object[] ListWarnLogs(string keywords, int limit, int offset, params string[] tableNameSuffixList)
        {
            return ListLogs<WarnLog>((p => p.ProjectId == ServicesContainer.ProjectId && p.Content.Contains(keywords) && p.LogLevel == LogLevel.Warn), limit, offset, tableNameSuffixList);
        }

        public object[] ListErrorLogs(string keywords, int limit, int offset, params string[] tableNameSuffixList)
        {
            return ListLogs<ErrorLog>((p => p.ProjectId == ServicesContainer.ProjectId && p.Content.Contains(keywords) && p.LogLevel == LogLevel.Error), limit, offset, tableNameSuffixList);
        }

        public object[] ListDbSqlLogs(string keywords, int limit, int offset, params string[] tableNameSuffixList)
        {
            return ListLogs<DbSqlLog>((p => p.ProjectId == ServicesContainer.ProjectId && p.Content.Contains(keywords) && p.LogLevel == LogLevel.Sql), limit, offset, tableNameSuffixList);
        }

        /// <summary>
        /// Unlike Write, this path takes an already built record, always tags it with
        /// LogSource.User, and skips the console check.
        /// </summary>
        public void Log<T>(T data) where T : LogBase
        {
            if (data == null)
            {
                return;
            }
            data.HostIp = GetInternalIp();
            data.LogType = LogSource.User;
            // Caller type and method come from the base GetReference with 3 passed as the depth
            // argument.
            this.GetReference(out string refType, out string refMethod, 3);
            data.RefType = refType;
            data.RefMethod = refMethod;
            data.SetState(ObjectStateType.Submitted);
            SaveToCache(data);
        }

        private void SaveToCache(LogBase log)
        {
            // With no capture open, the record is inserted synchronously on the caller's thread as
            // a batch of one.
            var queue = GetData<ConcurrentDictionary<string, ILogData>>(Key, ServiceLifeScope.UserRequest);
            if (queue == null)
            {
                ThreadInvoke(log);//直接登记
                return;
            }
            // A duplicate Key within one request throws instead of overwriting the buffered entry.
            if (queue.ContainsKey(log.Key))
            {
                throw new System.Exception("日志主键已存在");
            }
            queue.TryAdd(log.Key, log);
        }

        /// <summary>
        /// Walks the stack from the innermost frame. Frame 2 supplies the default caller, and every
        /// later non-framework frame replaces it, so the last one reached before the walk stops is
        /// reported. It returns true when more than two frames belong to this provider's type, or
        /// when one of them is named CommitCapture. Frame 0 is CheckReference itself and counts
        /// once when the instance is a DbLogProvider.
        /// </summary>
        private bool CheckReference(out string refType, out string refMethod)
        {
            int dloggerCount = 0;
            bool isOk = false;
            refType = "";
            refMethod = "";
            StackTrace stackTrace = new StackTrace();
            for (int i = 0; i < stackTrace.FrameCount; i++)
            {
                System.Reflection.MethodBase method = stackTrace.GetFrame(i).GetMethod();
                if (i == 2)//默认第三层
                {
                    //设置外源ID
                    refType = method.ReflectedType.FullName;
                    refMethod = method.Name;
                }
                // Write is async (013 ILogServiceProvider) and the log service hands on through LINQ:
                // their frames stand between the provider's own calls, so the walk goes past them.
                if (method.ReflectedType != null && (method.ReflectedType.FullName.StartsWith("System.Runtime.CompilerServices.") || method.ReflectedType.FullName.StartsWith("System.Linq.")))
                {
                    continue;
                }
                // The first frame with no reflected type or from System, ASP or Microsoft ends the
                // walk, and frames beyond it are never examined.
                if (method.ReflectedType == null || method.ReflectedType.FullName.StartsWith("System.") || method.ReflectedType.FullName.StartsWith("ASP.") || method.ReflectedType.FullName.StartsWith("Microsoft."))
                {
                    break;
                }
                else
                {
                    refType = method.ReflectedType.FullName;
                    refMethod = method.Name;
                    // Only frames whose reflected type is exactly the instance's runtime type are
                    // counted.
                    if (method.ReflectedType != typeof(BaseService) && method.ReflectedType == this.GetType())
                    {
                        dloggerCount++;
                        if (dloggerCount > 2 || method.Name == "CommitCapture")//兼容采用提交时，重引用兼容
                        {
                            isOk = true;
                            break;
                        }
                    }
                }
            }
            return isOk;
        }


        #endregion

        #region 捕获

        /// <summary>
        /// Typed wrappers over the base GetData that cast the stored value to T.
        /// </summary>
        public T GetData<T>(string key) => (T)GetData(key);
        public T GetData<T>(string key, ServiceLifeScope proxcy) => (T)GetData(key, proxcy);

        /// <summary>
        /// 开启捕获
        /// </summary>
        public virtual void BeginCapture(string flagMsg = null)
        {
            var key = this.Key;
            // An existing buffer is reused, so repeated calls within one request keep the entries
            // already captured.
            var queue = GetData<ConcurrentDictionary<string, ILogData>>(key, ServiceLifeScope.UserRequest);
            if (queue == null)
            {
                queue = new ConcurrentDictionary<string, ILogData>();
                SetData(key, queue, ServiceLifeScope.UserRequest);
            }
        }
        /// <summary>
        /// 清空记录
        /// </summary>
        public virtual void CancelCapture()
        {
            var key = this.Key;
            var queue = GetData<ConcurrentDictionary<string, ILogData>>(key, ServiceLifeScope.UserRequest);
            if (queue == null)
            {
                return;
            }
            // The buffer is emptied and then removed, so later writes in this request are inserted
            // immediately.
            queue.Clear();
            ClearData(key, ServiceLifeScope.UserRequest);
        }
        /// <summary>
        /// 提交
        /// </summary>
        public void CommitCapture()
        {
            var key = this.Key;
            var queue = GetData<ConcurrentDictionary<string, ILogData>>(key, ServiceLifeScope.UserRequest);
            if (queue == null)
            {
                return;
            }
            // A snapshot is taken before clearing, so the background insert works on a fixed
            // array.
            var data = queue.Values.ToArray();
            if (data.Length == 0)
            {
                return;
            }
            queue.Clear();
            //保存
            if (data.Count() != 0)
            {
                CommitCapture(data);
            }
        }

        /// <summary>
        /// The inserts run on a started but unawaited Task. CommitCapture returns before they
        /// finish, and any insert failure is reported only through ThreadInvoke's file log.
        /// </summary>
        private void CommitCapture(params ILogData[] list)
        {
            if (list == null || list.Length == 0)
            {
                return;
            }
            Task task = new Task(() =>
            {
                ThreadInvoke(list.Select(p => p as LogBase).ToArray());
            });
            task.Start();
        }

        private void ThreadInvoke(params LogBase[] list)
        {
            if (list == null || list.Length == 0)
            {
                return;
            }
            // A separate LogService writes to a file provider under "logs". It records all levels
            // in debug mode and only errors otherwise, and BeginCapture("") holds its messages
            // until the CommitCapture at the end.
            var log = new LogService(IsDebug ? LogLevel.All : LogLevel.Error, IsDebug, new FileLogProvider("logs"));
            {
                log.BeginCapture("");
            }
            try
            {
                // The transaction name includes the batch size, for example "logs count:3" for
                // three entries.
                DbSession.BeginTransaction($"DbLogProvider ThreadInvoke (logs count:{list.Length})");
                foreach (var data in list)
                {
                    var type = MyType.GetType(data.GetType());
                    // Each record goes to the table of its own runtime type, so a batch mixing
                    // levels writes to several tables in one transaction.
                    DbSession.Insert(null, type.GetTableSchema(), data.ToPVCollection(), new ConditionExpression("key", OperatorType.Equal, data.Key));
                }
                DbSession.DbService.ErrorDefaultOperation = OperationType.None;
                try
                {
                    // A failed commit cancels the transaction and records error L901 with the
                    // database message. The outer catch covers failures while opening the
                    // transaction or inserting.
                    DbSession.CommitTransaction();
                }
                catch (System.Exception exDb)
                {
                    DbSession.CancelTransaction();
                    log.Error(ResultCode.L901, new[] { exDb.Message }, DateTime.Now.ToLongTimeStamp(), LogSource.System);
                }
            }
            catch (System.Exception ex)
            {
                log.Error(ResultCode.L901, new[] { ex.Message }, DateTime.Now.ToLongTimeStamp(), LogSource.System);
            }
            {
                // The file log is committed whether or not the database writes succeeded.
                log.CommitCapture();
            }
        }

        public override void Dispose()
        {
            // This reads the key without a scope argument, so it uses the base GetData's default
            // scope rather than UserRequest.
            var data = GetData<ConcurrentDictionary<string, ILogData>>(Key);
            if (data != null && data.Count > 0)
            {
                var list = data.Values.ToArray();
                if (list.Length == 0)
                {
                    return;
                }
                // Leftover entries are inserted on an unawaited background task. The dictionary is
                // cleared right after the task starts, and that task works from the copied array.
                Task task = new Task(() =>
                {
                    var log = new LogService(IsDebug ? LogLevel.All : LogLevel.Error, IsDebug, new FileLogProvider("logs"));
                    ThreadInvoke(list.Select(p => p as LogBase).ToArray());
                });
                task.Start();
                data.Clear();
            }
            // The base disposal always runs, including when nothing was left to flush.
            base.Dispose();
        }

        #endregion
    }
}
