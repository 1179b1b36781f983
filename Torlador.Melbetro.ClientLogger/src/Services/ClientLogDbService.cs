/*
 * Writes client logs to the database through one session, either at once or as a batch.
 * BeginCapture puts an empty dictionary into the service's OperationProxy-scoped data under a key,
 * which is the given key or else the class GUID. CaptureLog adds logs to that dictionary by their
 * Key, or saves a log straight away when no batch is open. CommitCapture inserts the batch inside
 * one transaction and clears it, while CancelCapture drops it unsaved. BeginCapture, CaptureLog
 * and CommitCapture return at once when the session is null.
 */
using Torlador.Melbetro.ClientLogger.Core;
using Torlador.Melbetro.ClientLogger.Models;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Torlador.Melbetro.ClientLogger.Services
{
    /// <summary>
    /// 客户端日志数据库服务
    /// </summary>
    internal class ClientLogDbService : ClientLogServiceBase
    {
        /// <summary>
        /// 数据库会话对象
        /// </summary>
        public IDBSession DbSession { get; private set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="dbSession">数据库会话对象</param>
        /// <param name="level">客户端日志等级</param>
        /// <param name="pageLogLevel">页面日志等级</param>
        /// <param name="isDebug">是否调试模式，默认值为：false。</param>
        public ClientLogDbService(IDBSession dbSession, ClientLogType level = ClientLogType.All, PageActionType pageLogLevel = PageActionType.Warn | PageActionType.Error, bool isDebug = false) : base(isDebug)
        {
            this.DbSession = dbSession;
            this.LogLevel = level;
            this.PageLogLevel = pageLogLevel;
        }

        /// <summary>
        /// 请求客户端日志批量提交（开始）
        /// </summary>
        /// <param name="key">分布式锁键未指定使用当前Service实现类的GUID值</param>
        public override void BeginCapture(string key = null)
        {
            if (this.DbSession == null)
            {
                return;
            }

            // With no key, every caller in the same scope uses the one batch named by this class's
            // GUID; any non-empty key selects a separate batch.
            String localKey = this.GetType().GUID.ToString();

            if (!String.IsNullOrEmpty(key))
            {
                localKey = key;
            }
            var logData = this.GetData<Dictionary<string, ClientLogBase>>(localKey, ServiceLifeScope.OperationProxy);

            // A batch that is already open is kept as it is, so calling BeginCapture twice does
            // not discard logs already captured.
            if (logData == null)
            {
                logData = new Dictionary<string, ClientLogBase>(1000);
                this.SetData(localKey, logData, ServiceLifeScope.OperationProxy);
            }
        }

        /// <summary>
        /// 请求客户端日志批量提交（提交）
        /// </summary>
        /// <param name="log">日志数据</param>
        /// <param name="info">请求方客户端信息</param>
        /// <param name="key">分布式锁键未指定使用当前Service实现类的GUID值</param>
        public override void CaptureLog(ClientLogBase log, IRequestClientInfo info, string key = null)
        {
            if (this.DbSession == null)
            {
                return;
            }

            // Host IP and request-client details are stamped before either path below, so both
            // saved and batched logs carry them.
            log.HostIp = base.GetInternalIp();

            log.MergeLogInfo(info);

            String localKey = this.GetType().GUID.ToString();

            if (!String.IsNullOrEmpty(key))
            {
                localKey = key;
            }
            var logData = this.GetData<Dictionary<string, ClientLogBase>>(localKey, ServiceLifeScope.OperationProxy);

            // No batch is open under this key, so the log is saved on its own right away.
            if (logData == null)
            {
                log.Save(this.DbSession);
                return;
            }

            // Keys must be unique within a batch. A second log with the same Key throws instead of
            // replacing the first.
            if (logData.ContainsKey(log.Key))
            {
                throw new System.Exception("日志对象已存在");
            }
            else
            {
                logData.Add(log.Key, log);
            }
        }

        /// <summary>
        /// 请求客户端日志批量提交（取消）
        /// </summary>
        /// <param name="key">分布式锁键未指定使用当前Service实现类的GUID值</param>
        public override void CancelCapture(string key = null)
        {
            // This method has no session check, so a batch can be dropped even when DbSession is
            // null.
            String localKey = this.GetType().GUID.ToString();

            if (!String.IsNullOrEmpty(key))
            {
                localKey = key;
            }
            this.ClearData(localKey, ServiceLifeScope.OperationProxy);
        }

        /// <summary>
        /// 请求客户端日志批量提交完成
        /// </summary>
        /// <param name="sleep">阻塞的毫秒数默认为零</param>
        /// <param name="key">分布式锁键未指定使用当前Service实现类的GUID值</param>
        public override void CommitCapture(int sleep = 0, string key = null)
        {
            if (this.DbSession == null)
            {
                return;
            }

            String localKey = this.GetType().GUID.ToString();

            if (!String.IsNullOrEmpty(key))
            {
                localKey = key;
            }

            var dbSession = this.DbSession;

            // The transaction is opened before the batch is read, which is why the empty case
            // below has to cancel it.
            dbSession.BeginTransaction("ClientLogDbService CommitCapture");

            var cl = this.GetData<Dictionary<string, ClientLogBase>>(localKey, ServiceLifeScope.OperationProxy);

            if (cl == null || cl.Count == 0)
            {
                dbSession.CancelTransaction();
                return;
            }

            foreach (ClientLogBase log in cl.Values)
            {
                // Each log is inserted into its type's table unless a row with its key is there.
                dbSession.Insert(null, MyType.GetType(log.GetType(), false).GetTableSchema(false), log.ToPVCollection(), log.Key);
            }

            // The error operation is set to Throw just before the commit. If CommitTransaction
            // throws, the ClearData and Sleep below are skipped and the batch stays in place.
            dbSession.DbService.ErrorDefaultOperation = OperationType.Throw;

            dbSession.CommitTransaction();

            // The committed batch ends here, so the thread's next capture starts empty.
            this.ClearData(localKey, ServiceLifeScope.OperationProxy);

            // Blocks the calling thread for sleep milliseconds after a successful commit. The
            // default of 0 only yields.
            Thread.Sleep(sleep);
        }

        /// <summary>
        /// 获取监控数据
        /// </summary>
        public override IMonitorInfo GetMonitorInfo()
        {
            throw new NotImplementedException();
        }
    }
}
