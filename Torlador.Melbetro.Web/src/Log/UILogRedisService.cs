/*
 * Stores log records in Redis lists, one list per project, named from KeyPrefix and the project
 * id. A record goes straight to Redis unless the calling thread has opened a batch with
 * BeginCapture under the same key. In that case it is grouped by project in a thread-scoped
 * dictionary until CommitCapture pushes each group in one call or CancelCapture drops the batch.
 * The key defaults to the string form of the type's GUID.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Redis;
using Torlador.Melbetro.Web.Core;
using System.Collections.Generic;

namespace Torlador.Melbetro.Web.Log
{
    /// <summary>
    /// 机器日志 服务 
    /// </summary>
    public class UILogRedisService : LogBaseService
    {
        public IRedisClientListService RedisListCache { get; private set; }

        public string KeyPrefix
        {
            get; private set;
        }

        /// <summary>
        /// The default level leaves out Debug, ClientMemory and PerformanceEntry, so Debug,
        /// PageMemory and PageEntry records are dropped unless a level including them is passed.
        /// </summary>
        public UILogRedisService(
            IRedisClientListService redis,
            string keyPrefix = "TORLADOR_UILOG_",
            UILogLevelTypes level = UILogLevelTypes.Error | UILogLevelTypes.Info | UILogLevelTypes.Warn | UILogLevelTypes.PageView | UILogLevelTypes.PageTiming | UILogLevelTypes.PageEvent | UILogLevelTypes.API, 
            bool isDebug = false)
        {
            this.RedisListCache = redis;
            this.KeyPrefix = keyPrefix;
            base.LogLevel = level;            
            base.IsDebug = isDebug;
        }

        public override void CaptureLog(UILogBase log, RequestClientInfo info, string key = null)
        {
            // Client info is merged before the batch check, so direct and batched records carry it
            // alike.
            log.MergeLogInfo(info);

            var batchKey = this.GetType().TypeGuid().ToString();
            if (!string.IsNullOrEmpty(key))
                batchKey = key;
            var dict = GetData<Dictionary<string, List<UILogBase>>>(batchKey, ServiceProxcy.Thread);
            if (dict == null)
            {
                // Example: with the default prefix and project id ab-cd, the list key is
                // TORLADOR_UILOG_ab_cd, and the record is pushed on its own.
                RedisListCache.LPush(KeyPrefix + log.ProjectId.Replace("-", "_"), log);
                return;
            }
            if (!dict.ContainsKey(log.ProjectId))
                dict.Add(log.ProjectId, new List<UILogBase>());
            dict[log.ProjectId].Add(log);
        }

        public override void BeginCapture(string key = null)
        {
            if (RedisListCache == null) throw new System.NullReferenceException("RedisListCache");
            var batchKey = this.GetType().TypeGuid().ToString();
            if (!string.IsNullOrEmpty(key))
                batchKey = key;

            // An existing batch is kept, so a second BeginCapture on the same thread and key does
            // not discard records already captured.
            var dict = GetData<Dictionary<string, List<UILogBase>>>(batchKey, ServiceProxcy.Thread);
            if (dict == null)
            {
                dict = new Dictionary<string, List<UILogBase>>(1000);
                this.SetData(batchKey, dict, ServiceProxcy.Thread);
            }          
        }

        public override void CancelCapture(string key = null)
        {
            var batchKey = this.GetType().TypeGuid().ToString();
            if (!string.IsNullOrEmpty(key))
                batchKey = key;

            // Drops the batch without pushing it; later records on this thread go straight to
            // Redis.
            ClearData(batchKey, ServiceProxcy.Thread);
        }

        /// <summary>
        /// The sleep parameter is not used. The batch stays stored but is emptied after commit, so
        /// capturing more and committing again pushes only the new entries.
        /// </summary>
        public override void CommitCapture(int sleep = 0, string key = null)
        {            
            var batchKey = this.GetType().TypeGuid().ToString();
            if (!string.IsNullOrEmpty(key))
                batchKey = key;

            // Nothing is pushed when no batch is open for this key on this thread.
            var dict = GetData<Dictionary<string, List<UILogBase>>>(batchKey, ServiceProxcy.Thread);
            if (dict == null)
                return;
            // Each project's records go out in one LPush call as an array, using the same key rule
            // as the direct path.
            foreach (var pk in dict.Keys)
                RedisListCache.LPush(KeyPrefix + pk.Replace("-", "_"), dict[pk].ToArray());
            dict.Clear();
        }

        /// <summary>
        /// Returns null in place of the MonitorInfo the base class builds.
        /// </summary>
        public override IMonitorInfo GetMonitorInfo()
        {
            return null;
        }
    }
}
