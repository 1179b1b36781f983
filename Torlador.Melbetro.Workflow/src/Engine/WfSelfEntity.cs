/*
 * Entity that runs a workflow's own lifecycle over a WfSelf record; the enum interpreter named in
 * its attribute reads the state as the WfSeflEntityState value cast to int. Each action method
 * marked with WfEventMethod follows the same steps: fetch the state logger from the service
 * container, log an exit entry for the current state, stamp the matching WfSelf time, switch to
 * the next state and log an enter entry. Each of these methods also carries
 * AfterAction(nameof(Save)), and Save does nothing here.
 */
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Workflow.Attributes;
using System;

namespace Torlador.Melbetro.Workflow.Engine
{
    [WfEnumStateInterpreter("工作流自身流程", typeof(WfSeflEntityState))]
    class WfSelfEntity : IWfEntity
    {
        public string Key
        {
            get;
            private set;
        }

        public string ParentId
        {
            get;
            set;
        }

        public string TemplateKey
        {
            get;
            set;
        }

        public WfSelf Data
        {
            get; set;
        }

        int IWfEntity.State
        {
            get
            {
                // The enum value is cast, so the interpreter sees the member's numeric value; Data
                // is set by the constructor.
                return (int)Data.State;
            }
        }

        public WfSelfEntity(WfSelf data)
        {
            // Whatever state the passed data carried is overwritten with Initialized. The caller's
            // WfSelf object changes as well, because the entity keeps that same reference.
            this.Data = data;
            this.Data.State = WfSeflEntityState.Initialized;
            // Key is copied once; changing Data.Key later does not update it.
            this.Key = this.Data.Key;
        }

        public void Save()
        {
        }

        public string GetKey()
        {
            return Key;
        }

        public IWfData GetData()
        {
            return Data;
        }

        #region Action Method

        [WfEventMethod("初始化后加载"), AfterAction(nameof(Save))]
        public void Load()
        {
            // The logger is resolved again on each call rather than cached.
            var logger = ServicesContainer.GetService<IWfStateLogger>();
            // The exit entry is written before the state changes, so it records the old state; the
            // enter entry after the change records the new one.
            logger.AddStateExitLog(this,new WfLog(Data.State.ToString(),Data.State.GetText(), "出状态"));
            // Example: Load on an Initialized entity stamps LoadTime, moves the state to Loaded,
            // and logs an exit from Initialized and then an enter into Loaded.
            Data.LoadTime = DateTime.Now.ToLongTimeStamp();
            Data.State = WfSeflEntityState.Loaded; 
            logger.AddStateEnterLog(this, new WfLog(Data.State.ToString(), Data.State.GetText(), "入状态"));
        }

        [WfEventMethod("加载后启动"), AfterAction(nameof(Save))]
        public void Start()
        {
            var logger = ServicesContainer.GetService<IWfStateLogger>();
            logger.AddStateExitLog(this, new WfLog(Data.State.ToString(), Data.State.GetText(),"出状态"));
            Data.StartTime = DateTime.Now.ToLongTimeStamp();
            Data.State = WfSeflEntityState.Started;
            logger.AddStateEnterLog(this, new WfLog(Data.State.ToString(), Data.State.GetText(), "入状态"));
        }

        [WfEventMethod("挂起后重启"), AfterAction(nameof(Save))]
        public void Restart()
        {
            var logger = ServicesContainer.GetService<IWfStateLogger>();
            logger.AddStateExitLog(this, new WfLog(Data.State.ToString(), Data.State.GetText(), "出状态"));
            // Restart stamps StartTime again, so the time of the earlier start is overwritten.
            Data.StartTime = DateTime.Now.ToLongTimeStamp();
            Data.State = WfSeflEntityState.Started;
            logger.AddStateEnterLog(this, new WfLog(Data.State.ToString(), Data.State.GetText(), "入状态"));
        }

        [WfEventMethod("启动后被挂起"), AfterAction(nameof(Save))]
        public void Hangup()
        {
            var logger = ServicesContainer.GetService<IWfStateLogger>();
            logger.AddStateExitLog(this, new WfLog(Data.State.ToString(), Data.State.GetText(), "出状态"));
            Data.HangupTime = DateTime.Now.ToLongTimeStamp();
            Data.State = WfSeflEntityState.Hangup;
            logger.AddStateEnterLog(this, new WfLog(Data.State.ToString(), Data.State.GetText(),"入状态"));
        }

        [WfEventMethod("Started"), AfterAction(nameof(Save))]
        public void Process()
        {
            var logger = ServicesContainer.GetService<IWfStateLogger>();
            logger.AddStateExitLog(this, new WfLog(Data.State.ToString(), Data.State.GetText(), "出状态"));
            Data.ProcessBeginTime = DateTime.Now.ToLongTimeStamp();
            Data.State = WfSeflEntityState.Processing;
            logger.AddStateEnterLog(this, new WfLog(Data.State.ToString(), Data.State.GetText(), "入状态"));
        }

        [WfEventMethod("处理完成"), AfterAction(nameof(Save))]
        public void ProcessCompleted()
        {
            var logger = ServicesContainer.GetService<IWfStateLogger>();
            logger.AddStateExitLog(this, new WfLog(Data.State.ToString(), Data.State.GetText(), "出状态"));
            Data.ProcessEndTime = DateTime.Now.ToLongTimeStamp();
            // ProcessCompleted stamps ProcessEndTime and puts the state back to Started, from
            // which Process can move it to Processing again.
            Data.State = WfSeflEntityState.Started;
            logger.AddStateEnterLog(this, new WfLog(Data.State.ToString(), Data.State.GetText(), "入状态"));
        }

        [WfEventMethod("终止"), AfterAction(nameof(Save))]
        public void Stop()
        {
            var logger = ServicesContainer.GetService<IWfStateLogger>();
            logger.AddStateExitLog(this, new WfLog(Data.State.ToString(), Data.State.GetText(), "出状态"));
            Data.StopTime = DateTime.Now.ToLongTimeStamp();
            Data.State = WfSeflEntityState.Stop;
            logger.AddStateEnterLog(this, new WfLog(Data.State.ToString(), Data.State.GetText(), "入状态"));
        }

        [WfEventMethod("处理后流程结束"), AfterAction(nameof(Save))]
        public void End()
        {
            var logger = ServicesContainer.GetService<IWfStateLogger>();
            logger.AddStateExitLog(this, new WfLog(Data.State.ToString(), Data.State.GetText(), "出状态"));
            Data.EndTime = DateTime.Now.ToLongTimeStamp();
            Data.State = WfSeflEntityState.End;
            // Unlike the enter entries of the other methods, the one for End carries a null
            // message.
            logger.AddStateEnterLog(this, new WfLog(Data.State.ToString(), Data.State.GetText(), null));
        }
        #endregion
    }
}
