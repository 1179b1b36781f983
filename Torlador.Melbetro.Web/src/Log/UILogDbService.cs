/*
 * Writes UI log records to a database session, either one at a time or buffered per thread and
 * inserted in a single transaction. A batch is bracketed by BeginCapture, then CaptureLog for each
 * record, then CommitCapture or CancelCapture, all on the same thread and with the same key. The
 * buffer is a dictionary held as thread-scoped data under that key, or under the service type's
 * GUID when no key is given. The static InitialTable methods create the tables for the log types
 * chosen by level flags or by type parameter.
 */
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Web.Core;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Torlador.Melbetro.Web.Log
{
    public class UILogDbService : LogBaseService
    {
        public IDBSession DbSession { get; private set; } 
        public static void InitialTable(IDBSession dbSession,UILogLevelTypes levels= UILogLevelTypes.API, TableExistOperationType drop = TableExistOperationType.Drop)
        {
            var t = dbSession;
            // Any of the four ordinary levels creates the single PageLog table, once; each other
            // flag maps to its own type, so PageTiming | PageView creates just the timing and view
            // tables. With the default API, only the WebApiLog table is made.
            if ((levels & UILogLevelTypes.Debug) == UILogLevelTypes.Debug ||
                (levels & UILogLevelTypes.Info) == UILogLevelTypes.Info ||
                (levels & UILogLevelTypes.Warn) == UILogLevelTypes.Warn ||
                (levels & UILogLevelTypes.Error) == UILogLevelTypes.Error)
            {
                t.CreateTable(MyType.GetType<PageLog>(false).GetTableSchema(false), drop); 
            }
            if ((levels & UILogLevelTypes.ClientMemory) == UILogLevelTypes.ClientMemory )
            {
                t.CreateTable(MyType.GetType<ClientMemoryLog>(false).GetTableSchema(false), drop);
            }
            if ((levels & UILogLevelTypes.PageEvent) == UILogLevelTypes.PageEvent)
            {
                t.CreateTable(MyType.GetType<PageEventLog>(false).GetTableSchema(false), drop);
            }
            if ((levels & UILogLevelTypes.PageTiming) == UILogLevelTypes.PageTiming)
            {
                t.CreateTable(MyType.GetType<PageTimingLog>(false).GetTableSchema(false), drop);
            }
            if ((levels & UILogLevelTypes.PageView) == UILogLevelTypes.PageView)
            {
                t.CreateTable(MyType.GetType<PageViewLog>(false).GetTableSchema(false), drop);
            }
            if ((levels & UILogLevelTypes.PerformanceEntry) == UILogLevelTypes.PerformanceEntry)
            {
                t.CreateTable(MyType.GetType<PerformanceEntryLog>(false).GetTableSchema(false), drop);
            }
            if ((levels & UILogLevelTypes.API) == UILogLevelTypes.API)
            {
                t.CreateTable(MyType.GetType<WebApiLog>(false).GetTableSchema(false), drop);
            }

        }
        public static void InitialTable<T>(IDBSession dbSession,TableExistOperationType drop = TableExistOperationType.Drop) where T : UILogBase, new()
        {
            dbSession.CreateTable(MyType.GetType<T>(false).GetTableSchema(false), drop);
        }
        public void InitialTable(UILogLevelTypes levels = UILogLevelTypes.API, TableExistOperationType drop = TableExistOperationType.Drop)
        {
            InitialTable(this.DbSession, levels, drop);
        }
        public void InitialTable<T>(TableExistOperationType drop = TableExistOperationType.Drop) where T : UILogBase, new()
        {
            InitialTable<T>(this.DbSession, drop);

        }
        /// <summary>
        /// Defaults to AllLog, while InitialTable defaults to API only.
        /// </summary>
        public UILogDbService(IDBSession dbSession, UILogLevelTypes level = UILogLevelTypes.AllLog,bool isDebug =false)
        {
            this.DbSession = dbSession; 
            this.LogLevel = level;
            this.IsDebug = isDebug;
        }
        public override void CaptureLog(UILogBase log, RequestClientInfo info, string key = null)
        {
            // Client details are merged into the record before it is either saved or buffered.
            log.MergeLogInfo(info);
            var name = this.GetType().TypeGuid().ToString();
            if (!string.IsNullOrEmpty(key))
                name = key;

            // A null result means BeginCapture has not been called for this name on the current
            // thread.
            var ls = this.GetData<Dictionary<string, UILogBase>>(name, ServiceProxcy.Thread);
            if (ls == null)
            {
               // Unbuffered path: the record goes straight to the database through its own Save.
               log.Save(this.DbSession);
            }
            else
            {
                // Keys must be unique within one batch; a repeated key throws and leaves the
                // earlier record in the buffer.
                if (ls.ContainsKey(log.Key))
                    throw new System.Exception("日志主键已存在");
                ls.Add(log.Key, log);
            }



        }

        public override void BeginCapture(string key = null)
        {
            var name = this.GetType().TypeGuid().ToString();
            if (!string.IsNullOrEmpty(key))
                name = key;
            var ls = this.GetData<Dictionary<string, UILogBase>>(name, ServiceProxcy.Thread);
            if (ls == null)
            {
                // Created only if absent, so a second BeginCapture with the same name keeps the
                // records already buffered; 1000 is only the starting capacity.
                ls = new Dictionary<string, UILogBase>(1000);
                this.SetData(name, ls, ServiceProxcy.Thread);
            }
                
        }

        public override void CancelCapture(string key = null)
        {
            var name = this.GetType().TypeGuid().ToString();
            if (!string.IsNullOrEmpty(key))
                name = key;
            // Drops the buffer without writing anything; later CaptureLog calls on this thread
            // save immediately again.
            this.ClearData(name, ServiceProxcy.Thread); 
        }
        public override void CommitCapture(int sleep =0,string key = null)
        {
            var name = this.GetType().TypeGuid().ToString();
            if (!string.IsNullOrEmpty(key))
                name = key;
            var session = this.DbSession;
            // The transaction is opened before the buffer is read, so a missing or empty buffer
            // cancels it before returning.
            session.BeginTransaction();
            var ls = this.GetData<Dictionary<string, UILogBase>>(name, ServiceProxcy.Thread);
            if (ls == null || ls.Count == 0)
            {
                session.CancelTransaction();
                return;
            }
            foreach (var k in ls.Values)
            {
                // Each record is inserted into the table of its own runtime type, so one batch can
                // mix timing, view and entry logs.
                session.Insert(MyType.GetType(k.GetType(), false).GetTableSchema(false), k.ToPVCollection(FieldNameMemberType.PropertyName),
                    new WhereCondition("key", OperatorType.Equal, k.Key));
            }
            // Set on the session's DbService just before the commit, so the setting stays on that
            // service for later operations too.
            session.DbService.ErrorDefaultOperation = OperationType.Hander;
            session.CommitTransaction();
            // The committed buffer ends here, so the thread's next capture starts empty.
            this.ClearData(name, ServiceProxcy.Thread);
            // With the default of 0, Thread.Sleep only gives up the rest of the current time
            // slice.
            Thread.Sleep(sleep);
        }
    }
}
