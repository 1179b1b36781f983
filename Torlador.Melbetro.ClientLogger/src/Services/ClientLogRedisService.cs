using Torlador.Melbetro.ClientLogger.Core;
using Torlador.Melbetro.ClientLogger.Models;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Redis;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Torlador.Melbetro.ClientLogger.Services
{
    /// <summary>
    /// 客户端日志Redis缓存服务
    /// </summary>
    internal class ClientLogRedisService : ClientLogServiceBase
    {
        /// <summary>
        /// 系统Redis列表缓存服务
        /// </summary>
        public IRedisClientListService RedisListCache { get; private set; }

        /// <summary>
        /// 日志键前缀
        /// </summary>
        public string KeyPrefix { get; private set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="redis">系统Redis列表缓存服务</param>
        /// <param name="keyPrefix">日志键前缀</param>
        /// <param name="level">客户端日志等级</param>
        /// <param name="pageLogLevel">页面日志等级</param>
        /// <param name="isDebug">是否调试模式，默认值为：false。</param>
        public ClientLogRedisService(IRedisClientListService redis, string keyPrefix = "TORLADOR_UILOG_", ClientLogType level = ClientLogType.All, PageActionType pageLogLevel = PageActionType.Warn | PageActionType.Error, bool isDebug = false) : base(isDebug)
        {
            this.RedisListCache = redis;

            this.KeyPrefix = keyPrefix;

            this.LogLevel = level;

            this.PageLogLevel = pageLogLevel;
        }

        /// <summary>
        /// 请求客户端日志批量提交
        /// </summary>
        /// <param name="log">日志数据</param>
        /// <param name="info">请求方客户端信息</param>
        /// <param name="key">分布式锁键未指定使用当前Service实现类的GUID值</param>
        public override void CaptureLog(ClientLogBase log, IRequestClientInfo info, String key = null)
        {
            // Host address and client info are stamped before the log is pushed or queued, so both
            // paths carry them.
            log.HostIp = base.GetInternalIp();

            log.MergeLogInfo(info);

            String localKey = this.GetType().GUID.ToString();

            if (!String.IsNullOrEmpty(key))
            {
                localKey = key;
            }
            // The batch map groups logs by ProjectId, so one push per project follows at commit.
            var logData = this.GetData<Dictionary<string, List<ClientLogBase>>>(localKey, ServiceLifeScope.OperationProxy);

            if (logData == null)
            {
                // With no open batch the log is pushed at once. The list key is the prefix plus
                // the project id with dashes swapped for underscores, e.g. "ab-1" under the
                // default prefix gives "TORLADOR_UILOG_ab_1".
                this.RedisListCache.PushToBeginning(this.KeyPrefix + log.ProjectId.Replace("-", "_"), new ClientLogBase[] { log });
                return;
            }

            // Unlike the database service, duplicates are allowed; entries are only grouped by
            // project.
            if (!logData.ContainsKey(log.ProjectId))
            {
                logData.Add(log.ProjectId, new List<ClientLogBase>());
            }

            logData[log.ProjectId].Add(log);
        }

        /// <summary>
        /// 请求客户端日志批量提交（开始）
        /// </summary>
        /// <param name="key">分布式锁键未指定使用当前Service实现类的GUID值</param>
        public override void BeginCapture(String key = null)
        {
            // Fails fast here, unlike CaptureLog, which uses RedisListCache without a null check.
            if (this.RedisListCache == null)
            {
                throw new NullReferenceException("RedisListCache");
            }

            String localKey = this.GetType().GUID.ToString();

            if (!String.IsNullOrEmpty(key))
            {
                localKey = key;
            }
            // A batch already started under this key is reused, so calling BeginCapture twice
            // keeps the logs queued so far.
            var logData = this.GetData<Dictionary<string, List<ClientLogBase>>>(localKey, ServiceLifeScope.OperationProxy);

            if (logData == null)
            {
                logData = new Dictionary<string, List<ClientLogBase>>(1000);
                this.SetData(localKey, logData, ServiceLifeScope.OperationProxy);
            }
        }

        /// <summary>
        /// 请求客户端日志批量提交（取消）
        /// </summary>
        /// <param name="key">分布式锁键未指定使用当前Service实现类的GUID值</param>
        public override void CancelCapture(String key = null)
        {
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
        public override void CommitCapture(Int32 sleep = 0, String key = null)
        {
            String localKey = this.GetType().GUID.ToString();

            if (!String.IsNullOrEmpty(key))
            {
                localKey = key;
            }
            // A null batch means nothing was started under this key, so there is nothing to push.
            var cache = this.GetData<Dictionary<string, List<ClientLogBase>>>(localKey, ServiceLifeScope.OperationProxy);

            if (cache == null)
            {
                return;
            }

            // Pushes each project's logs as one array under the same key form as the direct push.
            foreach (string projectId in cache.Keys)
            {
                this.RedisListCache.PushToBeginning(this.KeyPrefix + projectId.Replace("-", "_"), cache[projectId].ToArray());
            }

            // Clears the pushed batch from the thread's data.
            this.ClearData(localKey, ServiceLifeScope.OperationProxy);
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
