/*
 * Writes one WfStateLogModel record for each state event through the injected database session.
 * The three logger methods differ only in the log type they set: enter, execute or exit. Each
 * method copies the state's code and name, stamps the current local time and records the full type
 * name of the data object. When available, it also records the object's key as the entity id. It
 * then marks the record active and saves it.
 */
using System;
using Torlador.Melbetro;
using Torlador.Melbetro.AOP;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Workflow.Core;
using Torlador.Melbetro.Workflow.Model;
using Torlador.Melbetro.Workflow.State;

namespace Torlador.Melbetro.Workflow.Services
{
    class WfStateDbLoggerService : BaseService,IWfStateLogger
    {
        public override ServiceProxcy Proxcy
        {
            get { return ServiceProxcy.Matter; }
        }

        public IDBSession DBSession { get; private set; }

        /// <summary>
        /// Config creates the single registered instance with the same session it passes to the
        /// plug-in configuration, so the logs go to the same database as the workflow models.
        /// </summary>
        public WfStateDbLoggerService(IDBSession dBSession)
            : base(false)
        {
            DBSession = dBSession;
        }

        public void AddStateEnterLog(object data, IWfState state)
        {
            var log = new WfStateLogModel();
            log.Code = state.Code;
            log.Text = state.Name;
            log.Type = StateLogType.Enter;
            log.LogTime = DateTime.Now.ToLongTimeStamp();
            // data and state must not be null, because GetType and the property reads would throw
            // a NullReferenceException.
            log.EntityType = data.GetType().FullName;
            // Both checks run in order, so an object that is both an ActionEntityBase and an
            // IWfEntity ends up with its IWfEntity Key. An object that is neither leaves EntityId
            // unset.
            if (data is ActionEntityBase)
                log.EntityId = (data as ActionEntityBase).GetKey();
            if (data is IWfEntity)
                log.EntityId = (data as IWfEntity).Key;
            log.SetState(Melbetro.BizModel.ObjectStateType.Activity);
            // The record is saved at once, inside the logging call, before control returns to the
            // caller.
            MyType.GetType<WfStateLogModel>(false).SaveObject(DBSession, log, null);
        }

        public void AddStateExecuteLog(object data, IWfState state)
        {
            var log = new WfStateLogModel();
            log.Code = state.Code;
            log.Text = state.Name;
            log.Type = StateLogType.Exectue;
            // This method builds the same record layout as AddStateEnterLog, and only Type
            // differs.
            log.LogTime = DateTime.Now.ToLongTimeStamp();
            log.EntityType = data.GetType().FullName;
            if (data is ActionEntityBase)
                log.EntityId = (data as ActionEntityBase).GetKey();
            if (data is IWfEntity)
                log.EntityId = (data as IWfEntity).Key;
            log.SetState(Melbetro.BizModel.ObjectStateType.Activity);
            MyType.GetType<WfStateLogModel>(false).SaveObject(DBSession, log, null);
        }

        public void AddStateExitLog(object data, IWfState state)
        {
            var log = new WfStateLogModel();
            log.Code = state.Code;
            log.Text = state.Name;
            log.Type = StateLogType.Exit;
            // The same record layout is built here, with Type set to Exit.
            log.LogTime = DateTime.Now.ToLongTimeStamp();
            log.EntityType = data.GetType().FullName;
            if (data is ActionEntityBase)
                log.EntityId = (data as ActionEntityBase).GetKey();
            if (data is IWfEntity)
                log.EntityId = (data as IWfEntity).Key;
            log.SetState(Melbetro.BizModel.ObjectStateType.Activity);
            MyType.GetType<WfStateLogModel>(false).SaveObject(DBSession, log, null);
        }

        /// <summary>
        /// This service provides no monitoring information, so every call throws a
        /// NotSupportedException.
        /// </summary>
        public override object GetMonitorInfo()
        {
            throw new NotSupportedException();
        }
    }
}
