/*
 * Runs one workflow instance with two engines: WfBizEngine moves the business entity through its
 * template's states, and SelfEngine tracks the dispatcher's own lifecycle on a private WfSelf
 * entity. Load must run first, since most members read WfBizEngine. InvokeEvent forwards a
 * business event only while the lifecycle is Started, wrapping it in ProcessBegin and ProcessEnd;
 * events arriving during Processing are queued and replayed by ProcessEnd. Reaching a business end
 * state calls End, which saves both entities and removes the engine from WfFactory.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Workflow.Core;
using Torlador.Melbetro.Workflow.Engine;
using System.Collections.Concurrent;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Torlador.Melbetro.Workflow
{
    using Exception = System.Exception;
    /// <summary>
    /// 工作流引擎。
    /// </summary>
    /// <typeparam name="TBizEntity">工作流业务类型.</typeparam>
    internal class WfDispatcher<TBizEntity> : IWfDispatcher<TBizEntity> where TBizEntity : class, IWfEntity
    {
        /// <summary>
        /// 标识
        /// </summary>
        public string Key { get { return BizEntity.Key; } }

        /// <summary>
        /// 业务引擎
        /// </summary>
        public WfEngine<TBizEntity> WfBizEngine { get; private set; }

        /// <summary>
        /// 自动引擎
        /// </summary>
        public WfEntityEngine SelfEngine { get; private set; }

        /// <summary>
        /// 引擎状态
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public IWfState State { get { return WfBizEngine.State; } }

        /// <summary>
        /// 业务状态
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public IWfState EngineState { get { return SelfEngine.State; } }

        /// <summary>
        /// 业务实体
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public TBizEntity BizEntity { get { return WfBizEngine.Entity; } }

        /// <summary>
        /// 实体状态
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public IWfEntity WfSelfEntity { get { return SelfEngine.Entity; } }

        /// <summary>
        /// 业务引擎
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        IWfEngine<TBizEntity> IWfDispatcher<TBizEntity>.WfBizEngine { get { return WfBizEngine; } }

        /// <summary>
        /// 自动引擎
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        IWfEngine<IWfEntity> IWfDispatcher.SelfEngine { get { return SelfEngine; } }

        /// <summary>
        /// Events that arrive while another event is being processed, held as event name and
        /// arguments in arrival order until ProcessEnd replays them.
        /// </summary>
        private readonly ConcurrentQueue<KeyValuePair<string, KeyValuePair<string, object>[]>> _callList = new ConcurrentQueue<KeyValuePair<string, KeyValuePair<string, object>[]>>();

        /// <summary>
        /// 构造工作流引擎。
        /// </summary>
        public WfDispatcher()
        {
            // The self entity gets a fresh GUID key, separate from the business entity's Key under
            // which WfFactory caches this dispatcher.
            SelfEngine = new WfEntityEngine(new WfSelf() { Key = Guid.NewGuid().ToString() });
        }

        /// <summary>
        /// 加载工作流数据
        /// </summary>
        /// <param name="entity">工作流数据实体</param>
        public void Load(TBizEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            // The template is found from the type of the entity's data through its
            // WfTemplateAttribute; each Load builds a new business engine, replacing any earlier
            // one.
            var template = WfFactory.GetTemplate(entity.GetData());

            WfBizEngine = new WfEngine<TBizEntity>(template);
            WfBizEngine.Load(entity);

            // The names passed to InvokeEventByTargetState match the WfSeflEntityState cases that
            // InvokeEvent switches on.
            SelfEngine.InvokeEventByTargetState("Loaded");
        }

        /// <summary>
        /// 启动工作流引擎
        /// </summary>
        public void Start()
        {
            if (BizEntity == null)
            {
                throw new Exception("工作流业务数据未加载，操作无法执行。");
            }

            SelfEngine.InvokeEventByTargetState("Started");
        }

        /// <summary>
        /// 工作流业务开始
        /// </summary>
        public void ProcessBegin()
        {
            if (BizEntity == null)
            {
                throw new Exception("工作流未加载，操作无法执行。");
            }

            SelfEngine.InvokeEventByTargetState("Processing");
        }

        /// <summary>
        /// 工作流业务结束
        /// </summary>
        public void ProcessEnd()
        {
            if (BizEntity == null)
            {
                throw new Exception("工作流未加载，操作无法执行。");
            }

            // Returning the lifecycle to Started before replaying the queue lets each queued event
            // pass InvokeEvent's Started case instead of being queued again.
            SelfEngine.InvokeEventByTargetState("Started");

            // When the business entity has reached an end state, End runs and any queued events
            // stay in the queue unprocessed.
            if (WfBizEngine.IsEndState(WfBizEngine.State))
            {
                End();
                return;
            }

            // Each replayed event runs its own ProcessBegin and ProcessEnd round, which in turn
            // drains events queued during it; the results of replayed events are discarded.
            while (_callList.TryDequeue(out var p))
            {
                InvokeEvent(p.Key, p.Value);
            }
        }

        /// <summary>
        /// 保存工作流实体数据
        /// </summary>
        public void Save(IWfEntity entity)
        {
            // Saves the self entity first, then the business entity.
            WfSelfEntity.Save();
            BizEntity.Save();
        }

        /// <summary>
        /// 挂起工作流实体
        /// </summary>
        public void Hangup()
        {
            if (BizEntity == null)
            {
                throw new Exception("工作流未加载，操作无法执行。");
            }

            SelfEngine.InvokeEventByTargetState("Hangup");
            Save(WfSelfEntity);
        }

        /// <summary>
        /// 停止工作流实体
        /// </summary>
        public void Stop()
        {
            if (BizEntity == null)
            {
                throw new Exception("工作流未加载，操作无法执行。");
            }

            SelfEngine.InvokeEventByTargetState("Stop");
            Save(WfSelfEntity);
        }

        /// <summary>
        /// 结束工作流执行并释放内存
        /// </summary>
        public void End()
        {
            if (BizEntity == null)
            {
                throw new Exception("工作流未加载，操作无法执行。");
            }

            SelfEngine.InvokeEventByTargetState("End");
            Save(WfSelfEntity);

            // Removes the engine and its business entity registration from WfFactory, so GetEngine
            // with this key returns null afterwards.
            WfFactory.RemoveEngine(Key);
        }

        /// <summary>
        /// 更新当前状态
        /// </summary>
        public void UpdateState()
        {
            WfBizEngine.UpdateState();
        }

        /// <summary>
        /// 执行Action
        /// </summary>
        /// <param name="actionName">ACtion名称</param>
        /// <param name="args">参数</param>
        public ActionInvokeReturn DoAction(string actionName, params KeyValuePair<string, object>[] args)
        {
            // Actions run directly against the business entity, without the lifecycle check that
            // InvokeEvent makes.
            var action = WfBizEngine.Template.GetAction(actionName);
            if (action == null)
            {
                throw new Exception("未找到Action【" + actionName + "】，确认方法存在且已添加【WfMyActionAttribute】特性。");
            }

            return action.Execute(BizEntity, args);
        }

        /// <summary>
        /// 执行Event
        /// </summary>
        /// <param name="eventName">Event名称（<see cref="IWfEvent"/>）</param>
        /// <param name="args">参数</param>
        public ActionInvokeReturn InvokeEvent(string eventName, params KeyValuePair<string, object>[] args)
        {
            //事件是否存在
            if (!WfBizEngine.ContainsEvent(eventName))
            {
                // An unknown event fails before the lifecycle state is read.
                return new ActionInvokeReturn(null, null, false, "事件(" + eventName + ")不存在");
            }

            //状态不正确，等待引擎消息
            var actionState = true;
            var actionMessage = "";
            switch (SelfEngine.State.Value)
            {
                case WfSeflEntityState.Initialized:
                    actionState = false;
                    break;
                case WfSeflEntityState.Loaded:
                    actionState = false;
                    break;
                case WfSeflEntityState.Started:
                    // The finally makes ProcessEnd run even when the business event throws, so the
                    // lifecycle leaves Processing; otherwise every later event would only be
                    // queued.
                    ProcessBegin();
                    try
                    {
                        WfBizEngine.InvokeEvent(eventName, args);
                    }
                    finally
                    {
                        ProcessEnd();
                    }
                    break;
                // Queuing counts as success: the return carries actionState true and an empty
                // message although the event runs later, in ProcessEnd.
                case WfSeflEntityState.Processing:
                    //状态为Processing,说明业务正在进行中处理当前Event的业务，此时业务发送过来的Event加入给待触发的Event待执行
                    _callList.Enqueue(new KeyValuePair<string, KeyValuePair<string, object>[]>(eventName, args));
                    break;
                case WfSeflEntityState.Hangup:
                    actionState = false;
                    break;
                case WfSeflEntityState.Stop:
                    actionState = false;
                    break;
                case WfSeflEntityState.End:
                    actionState = false;
                    break;
                // Initialized, Loaded, Hangup, Stop, End and any other value refuse the event; the
                // message below names the current lifecycle state.
                default:
                    actionState = false;
                    break;
            }

            if (!actionState) { actionMessage = "当前工作流状态【" + SelfEngine.State.Name + "】，操作不允许执行。"; }

            return new ActionInvokeReturn(new ActionInvokeArgument(args), null, actionState, actionMessage);
        }
        /// <summary>
        /// Monitoring summary of the template key, the business state code and the business
        /// entity's type name.
        /// </summary>
        public object GetMonitor() { return new { Template = WfBizEngine.Template.Key, State = WfBizEngine.State.Code, Type = typeof(TBizEntity).FullName }; }

        void IWfDispatcher.Load(IWfData data)
        {
            // Throws InvalidCastException when data is not a TBizEntity.
            Load((TBizEntity)data);
        }
    }
}
