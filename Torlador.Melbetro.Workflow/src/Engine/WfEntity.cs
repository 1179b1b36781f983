/*
 * Defines the default workflow entity record, the static transition methods that move it between
 * states, and a template built from a state type. WfEntity starts in the Initialized state with a
 * fresh GUID as its Key and keeps a timestamp for each stage. Each WfEntityActions method stamps
 * its time field and sets the new state. Their WfEventMethod attributes carry the state names, and
 * most also carry AfterAction("Save") to request a Save call after the transition. WfEnumTemplate
 * builds its state machine from T1 and registers every action that an action entity finds.
 */
using Torlador.Melbetro.Workflow.Action;
using Torlador.Melbetro.Workflow.Path;
using Torlador.Melbetro.Workflow.State;
using System;

namespace Torlador.Melbetro.Workflow.Engine
{
    [WfActionEntity(typeof(WfEntityActions)), WfStateInterpreter(typeof(WfEntityStates))]
    public class WfEntity : IWfEntity
    {      
        public long Id { get; private set; }
        public string Key { get; set; }
        public string ParentId { get; set; }
        public string TemplateCode { get; set; }
        public WfEntityStates State { get; set; }
        public Type ModelType { get; private set; }
        public long LoadTime { get; set; }
        public long StartTime { get; set; }
        public long ProcessBeginTime { get; set; }
        public long ProcessEndTime { get; set; }
        public long HangupTime { get; set; }
        public long EndTime { get; set; }
        public long StopTime { get; set; }

        /// <summary>
        /// The protected constructor gives each entity a new Key. The public one also records the
        /// model type, which SetModelType can replace later.
        /// </summary>
        protected WfEntity()
        {
            State = WfEntityStates.Initialized;
            this.Key = Guid.NewGuid().ToString();
        }
        public WfEntity(Type modelType) : this()
        {
            ModelType = modelType;
        }

        public void SetModelType(Type modelType)
        {
            ModelType = modelType;
        }

        /// <summary>
        /// Save only writes the id and the current state to the console.
        /// </summary>
        public void Save()
        {
            Console.WriteLine("------保存WfEntity("+Id+")--------" + this.State);
        }
        
    }

    public class WfEntityActions
    {
        /// <summary>
        /// A bare AfterAction("Save") has no ActionClass, so WfActionProxy looks Save up on the
        /// intercepted object's runtime type.
        /// </summary>
        [WfEventMethod("初始化后加载", "Initialized-Loaded", "Initialized", "Loaded", typeof(IWfEntity), null), AfterAction("Save")]
        public static void Load(IWfEntity obj)
        {
            obj.LoadTime = DateTime.Now.ToTimeStamp(true);
            obj.State =  WfEntityStates.Loaded;
        }

        [WfEventMethod("加载后启动", "Loaded-Started", "Loaded", "Started", typeof(IWfEntity), null), AfterAction("Save")]
        public static void Start(IWfEntity obj)
        {
            obj.StartTime = DateTime.Now.ToTimeStamp(true);
            obj.State = WfEntityStates.Started;
        }

        [WfEventMethod("挂起后重启", "Hangup-Started", "Hangup", "Started", typeof(IWfEntity), null), AfterAction("Save")]
        public static void Restart(IWfEntity obj)
        {
            obj.StartTime = DateTime.Now.ToTimeStamp(true);
            obj.State = WfEntityStates.Started;
        }
        [WfEventMethod("启动后被挂起", "Started-Hangup", "Started", "Hangup", typeof(IWfEntity), null), AfterAction("Save")]
        public static void Hangup(IWfEntity obj)
        {
            obj.HangupTime = DateTime.Now.ToTimeStamp(true);
            obj.State = WfEntityStates.Hangup;
        }


        /// <summary>
        /// Process and Stop use the shorter WfEventMethod form, which passes only the two state
        /// names.
        /// </summary>
        [WfEventMethod("Started", "Processing", typeof(IWfEntity), null), AfterAction("Save")]
        public static void Process(IWfEntity obj)
        {
            obj.ProcessBeginTime = DateTime.Now.ToTimeStamp(true);
            obj.State = WfEntityStates.Processing;
        }

        [WfEventMethod("处理完成", "Processing-Started", "Processing", "Started", typeof(IWfEntity), null), AfterAction("Save")]
        public static void ProcessCompleted(IWfEntity obj)
        {
            obj.ProcessEndTime = DateTime.Now.ToTimeStamp(true);
            obj.State = WfEntityStates.Started;
        }

        /// <summary>
        /// Stop has two transition attributes, one from Started and one from Hangup. WfActionProxy
        /// uses only the first element of the attribute array it reads for a call.
        /// </summary>
        [WfEventMethod("Started", "Stop", typeof(IWfEntity), null)]
        [WfEventMethod("Hangup", "Stop", typeof(IWfEntity), null), AfterAction("Save")]
        public static void Stop(IWfEntity obj)
        {
            obj.StopTime = DateTime.Now.ToTimeStamp(true);
            obj.State = WfEntityStates.Stop;
        }

        [WfEventMethod("处理后流程结束", "Started-End", "Started", "End", typeof(IWfEntity), null), AfterAction("Save")]
        public static void End(IWfEntity obj)
        {
            obj.EndTime = DateTime.Now.ToTimeStamp(true);
            obj.State = WfEntityStates.End;
        }
    }

    public class WfEnumTemplate<T, T1> : WfTemplate<T>
        where T1 : struct
    {
        public WfEnumTemplate(Action.IActionEntity<T> actionEntity)
        {
            // The state machine is built from T1 before the action entity's actions are added. T1
            // is constrained only to struct.
            StateMachine = WfStateInterpreter.BuildEnumStateInterpreter<T1>();
            this.AddAction(actionEntity.GetAllActions());
        }

    }
}
