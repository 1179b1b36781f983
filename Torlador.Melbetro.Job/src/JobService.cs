/*
 * Data access for job hosts, jobs and job logs through the database session held in the shared
 * Config. Static helpers create the tables, the instance overrides forward to them with the shared
 * session, and the generic get and save methods go through MyType, returning null or default
 * instead of querying when no session is available.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Job.Core;
using System;
using System.Linq.Expressions;

namespace Torlador.Melbetro.Job
{
    class JobService : JobServiceBase
    {
        IDBSession _dbSession => DbSession;
        /// <summary>
        /// Touches the three model types when the class is first used; only the job model also has
        /// its table schema requested here.
        /// </summary>
        static JobService()
        {
            //V2.0添加作业主机对象类型
            MyType.GetType<TimerJobHostModel>();
            MyType.GetType<TimerJobModel>().GetTableSchema();
            MyType.GetType<TimerJobLogModel>();
        }
        /// <summary>
        /// Creates the host, job and log tables in that order, applying the same drop option to all
        /// three.
        /// </summary>
        public static void InitialTable(IDBSession _dbSession, TableExistOperationType drop = TableExistOperationType.Recreate)
        {
            _dbSession.CreateTable(MyType.GetType<TimerJobHostModel>().GetTableSchema(), drop);
            _dbSession.CreateTable(MyType.GetType<TimerJobModel>().GetTableSchema(), drop);
            _dbSession.CreateTable(MyType.GetType<TimerJobLogModel>().GetTableSchema(), drop);
        }
        public static void InitialTable<T>(IDBSession _dbSession, TableExistOperationType drop = TableExistOperationType.Recreate) where T : IOperation, IJob, new()
        {
            _dbSession.CreateTable(MyType.GetType<T>().GetTableSchema(), drop);
        }
        public override void InitialTable(TableExistOperationType drop = TableExistOperationType.Recreate)
        {
            JobService.InitialTable(DbSession, drop);
        }

        public override void InitialTable<T>(TableExistOperationType drop = TableExistOperationType.Recreate)
        {
            JobService.InitialTable<T>(DbSession, drop);
        }

        public override IDBSession DbSession
        {
            get
            {
                // Read on every access, so it depends on the parameterized Config.GetConfig having
                // run first, which is also where this service is registered.
                return Config.GetConfig().DbSession;
            }
        }

        public JobService(string hostKey, int heartInterval = 60 * 60, int loadInterval = 60 * 60)
        {
            // Both intervals default to 60 * 60 = 3600.
            HostId = hostKey;
            HeartingInterval = heartInterval;
            LoadInterval = loadInterval;
        }
        public override T[] GetObjects<T>(Expression<Func<T, bool>> expression)
        {
            if (_dbSession == null) return null;
            return MyType.GetType<T>().GetObjects(_dbSession, expression);
        }
        public override T GetObject<T>(Expression<Func<T, bool>> expression)
        {
            if (_dbSession == null) return default;
            return MyType.GetObject<T>(_dbSession, expression);
        }


        public override T GetObject<T>(string key)
        {
            // The key is checked before the session, so an empty key throws even when no session
            // exists.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key", "参数key值不允许为空");
            }

            if (_dbSession == null) return default;
            return MyType.GetObject<T>(_dbSession, key);
        }

        protected override T SaveObject<T>(T obj)
        {
            if (_dbSession == null) return default;
            return MyType.GetType<T>().SaveObject(_dbSession, obj);
        }
        protected override T[] SaveObjects<T>(params T[] objs)
        {
            if (_dbSession == null) return null;
            return MyType.GetType<T>().SaveObjects(_dbSession, objs);
        }
    }
}
