using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using ModelProvider = Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Workflow.Engine;
using Torlador.Melbetro.Workflow.Core;
using Torlador.Melbetro.Workflow.Path;
using Torlador.Melbetro.Workflow.State;
using System;

namespace Torlador.Melbetro.Workflow.Model
{
    /// <summary>
    /// 工作流模型基类。
    /// 工作流模型类都必须继承该类。
    /// </summary>
    public abstract class WfModelBase : BizObjectBase
    {
        /// <summary>
        /// 保存对象。
        /// </summary>
        public void Save()
        {
            // Requires an IWfDataStorage service to be registered. Every model shares its
            // DBSession.
            IDBSession se = ServicesContainer.GetService<IWfDataStorage>().DBSession;

            // The proxy is looked up by the runtime type, so each subclass saves to the table
            // named in its own TableAttribute.
            IMyType mp = MyType.GetType(this.GetType(), false);
            mp.SaveObject(se, null, ToPVCollection());
        }
    }

    /// <summary>
    /// Action实现所在的程序集信息。
    /// </summary>
    [TableAttribute("Action定义", "wf_action", "id")]
    public class WfActionModel : WfModelBase
    {
        /// <summary>
        /// 关键字。
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 名称。
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 文本描述。
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Action类型名。
        /// </summary>
        public string ActionClass { get; set; }

        /// <summary>
        /// Action方法名。
        /// </summary>
        public string MethodName { get; set; }

        /// <summary>
        /// 方法是否是静态的。
        /// </summary>
        public bool IsStatic { get; set; }

        /// <summary>
        /// 是否启用。
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// 版本。
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Action构造函数。
        /// </summary>
        public WfActionModel()
        { }
    }

    /// <summary>
    /// Event配置。
    /// </summary>
    [TableAttribute("流程步事件", "wf_event", "id")]
    public class WfEventModel : WfModelBase
    {
        /// <summary>
        /// 关联的流程步。
        /// </summary>
        public string PathCode { get; set; }

        /// <summary>
        /// 名称。
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 关键字。
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 参数数据模型类型名。
        /// </summary>
        public string ArgsTypeName { get; set; }

        /// <summary>
        /// Action名称。
        /// </summary>
        public string ActionId { get; set; }

        /// <summary>
        /// 关联的Action。
        /// </summary>
        public IWfAction Action { get; set; }

        /// <summary>
        /// 处理对象类型。
        /// </summary>
        public Type ArgsType { get; set; }

        /// <summary>
        /// 设置处理对象类型。
        /// </summary>
        /// <param name="argsType"></param>
        public void SetArgsType(Type argsType)
        {
            ArgsType = argsType;
        }

        /// <summary>
        /// 初始化一个 Event 实例。
        /// </summary>
        public WfEventModel()
        { }

        /// <summary>
        /// 初始化一个 Event 实例。
        /// </summary>
        /// <param name="code"></param>
        /// <param name="name"></param>
        /// <param name="argsClass"></param>
        /// <param name="actionName"></param>
        public WfEventModel(string code, string name, string argsClass, string actionName)
        {
        }
    }

    /// <summary>
    /// 流程步定义。
    /// </summary>
    [TableAttribute("流程步", "wf_path", "id")]
    public class WfPathModel : WfModelBase
    {
        /// <summary>
        /// 模板标识。
        /// </summary>
        public string TemplateId { get; set; }

        /// <summary>
        /// 名称。
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 关键字。
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 源状态标识。
        /// </summary>
        public string SourceStateId { get; set; }

        /// <summary>
        /// 目标状态标识。
        /// </summary>
        public string TargetStateId { get; set; }

        /// <summary>
        /// 执行的Action标识。
        /// </summary>
        public string ActionId { get; set; }

        /// <summary>
        /// 初始化一个流程步。
        /// </summary>
        public WfPathModel()
        { }
    }

    /// <summary>
    /// 状态条件。
    /// </summary>
    [TableAttribute("状态机条件", "wf_state_condition", "id")]
    public class WfStateConditionModel : WfModelBase
    {
        /// <summary>
        /// 所属状态。
        /// </summary>
        public string StateId { get; set; }

        /// <summary>
        /// 属性名。
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// 条件组。
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// 组之间的逻辑运算。
        /// </summary>
        public LogicType GroupLogicOp { get; set; }

        /// <summary>
        /// 条件之间的逻辑运算。
        /// </summary>
        public LogicType LogicOp { get; set; }

        /// <summary>
        /// 操作符。
        /// </summary>
        public OperatorType Op { get; set; }

        /// <summary>
        /// 值集合。
        /// </summary>
        public object[] Values { get; set; }

        /// <summary>
        /// 验证状态条件是否成立。
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool Validate(object data)
        {
            // Null data never satisfies a condition, including IsNull and IsNotNull.
            if (data == null)
            {
                return false;
            }
            bool ret = false;
            // The property is found by name without regard to case, among public instance
            // properties only.
            object val = data.GetType().GetProperty(Field, System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).GetValue(data);
            switch (this.Op)
            {
                // Equal and Equals both test exact equality through Equals, so the boxed types must
                // match. A boxed int 5 does not equal a boxed long 5.
                case OperatorType.Equal:
                case OperatorType.Equals:
                    if (val == null || Values == null || Values.Length == 0)
                    {
                        ret = false;
                    }
                    else
                    {
                        ret = val.Equals(Values[0]);
                    }
                    break;
                case OperatorType.In:
                    if (val == null || Values == null || Values.Length == 0)
                    {
                        ret = false;
                    }
                    else
                    {
                        // IN is true as soon as one value matches.
                        foreach (object v in Values)
                        {
                            ret = val.Equals(v);
                            if (ret)
                            {
                                break;
                            }
                        }
                    }
                    break;
                case OperatorType.IsNotNull:
                    // IsNull and IsNotNull ignore Values entirely.
                    ret = val == null ? false : true;
                    break;
                case OperatorType.IsNull:
                    ret = val == null ? true : false;
                    break;
                // LessThan and GreaterThan compare as float after Convert.ToSingle. For example, the string "3"
                // against 10 gives 3 < 10, which is true.
                case OperatorType.LessThan:
                    if (val == null || Values == null || Values.Length == 0)
                    {
                        ret = false;
                    }
                    else
                    {
                        ret = Convert.ToSingle(val) < Convert.ToSingle(Values[0]);
                    }
                    break;
                case OperatorType.Like:
                    if (val == null || Values == null || Values.Length == 0)
                    {
                        ret = false;
                    }
                    else
                    {
                        // This is a case-insensitive prefix test. "ABC123" matches a value of
                        // "abc".
                        ret = val.ToString().ToLower().StartsWith(Values[0].ToString().ToLower());
                    }
                    break;
                case OperatorType.GreaterThan:
                    if (val == null || Values == null || Values.Length == 0)
                    {
                        ret = false;
                    }
                    else
                    {
                        ret = Convert.ToSingle(val) > Convert.ToSingle(Values[0]);
                    }
                    break;
                // A null property value or an empty Values array yields false here as well, not
                // true.
                case OperatorType.NotEqual:
                case OperatorType.NotEquals:
                    if (val == null || Values == null || Values.Length == 0)
                    {
                        ret = false;
                    }
                    else
                    {
                        ret = !val.Equals(Values[0]);
                    }
                    break;
                case OperatorType.NotIn:
                    if (val == null || Values == null || Values.Length == 0)
                    {
                        ret = false;
                    }
                    else
                    {
                        // NotIn stays true only while the value differs from every entry, and it
                        // stops at the first match.
                        foreach (object v in Values)
                        {
                            ret = !val.Equals(v);
                            if (!ret)
                            {
                                break;
                            }
                        }
                    }
                    break;
                case OperatorType.NotLike:
                    if (val == null || Values == null || Values.Length == 0)
                    {
                        ret = false;
                    }
                    else
                    {
                        ret = !val.ToString().ToLower().StartsWith(Values[0].ToString().ToLower());
                    }
                    break;
                // Any operator not handled above fails the condition.
                default:
                    ret = false;
                    break;
            }
            return ret;
        }
    }

    /// <summary>
    /// 状态日志记录。
    /// </summary>
    [TableAttribute("状态变迁日志", "wf_state_log", "id")]
    public class WfStateLogModel : WfModelBase
    {
        /// <summary>
        /// 实体类型。
        /// </summary>
        public string EntityType { get; set; }

        /// <summary>
        /// 实体标识。
        /// </summary>
        public string EntityId { get; set; }

        /// <summary>
        /// 状态关键字。
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 状态记录类型。
        /// </summary>
        public StateLogType Type { get; set; }

        /// <summary>
        /// 状态名称。
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// 发生时间。
        /// </summary>
        [IntegerTypeAttribute("log_time", "发生时间", 0, 13)]
        public long LogTime { get; set; }

        /// <summary>
        /// 输出当前状态日志实例的字符串描述。
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The text is stamped with the time of formatting, not with LogTime. The type name is
            // lowercased, so Enter prints as "enter".
            string log = "";
            switch (this.Type)
            {
                case StateLogType.Enter:
                    log = string.Format("{0}-[{1}]Object(Id:{2}) state {3} to {4}({5}).",
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                        EntityType, EntityId, Type.ToString().ToLower(), Text, Code);
                    break;
                case StateLogType.Exectue:
                    log = string.Format("{0}-[{1}]Object(Id:{2}) state {3} in {4}({5}).",
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                        EntityType, EntityId, Type.ToString().ToLower(), Text, Code);
                    break;
                case StateLogType.Exit:
                    log = string.Format("{0}-[{1}]Object(Id:{2}) state {3} from {4}({5}).",
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                        EntityType, EntityId, Type.ToString().ToLower(), Text, Code);
                    break;
            }
            return log;
        }
    }

    /// <summary>
    /// 状态定义。
    /// </summary>
    [TableAttribute("状态定义", "wf_state", "id")]
    public class WfStateModel : WfModelBase
    {
        /// <summary>
        /// 前置状态编码。
        /// </summary>
        public string ParentCode
        {
            get
            {
                // With no parent state this returns an empty string rather than null.
                if (Parent != null)
                {
                    return Parent.Code;
                }
                return "";
            }
        }

        /// <summary>
        /// 前置状态实例。
        /// </summary>
        public IWfState Parent { get; set; }

        /// <summary>
        /// 模板标识。
        /// </summary>
        public string TemplateId { get; set; }

        /// <summary>
        /// 关键字。
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 名称。
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 当前状态的条件集合。
        /// </summary>
        [PropertyFlag(ModelProvider.PropertyFlag.DataOnly)]
        public IWfStateCondition[] Conditions { get; private set; }

        /// <summary>
        /// 状态值。
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// 状态保持时需要执行的Action类型。
        /// </summary>
        public string ActionClass { get; set; }

        /// <summary>
        /// 状态退出时需要执行的Action方法。
        /// </summary>
        public string ExitAction { get; set; }

        /// <summary>
        /// 状态进入时需要执行的Action方法。
        /// </summary>
        public string EnterAction { get; set; }

        /// <summary>
        /// 状态保持时需要执行的Action方法。
        /// </summary>
        public string ExecuteAction { get; set; }

        /// <summary>
        /// 验证对象是否满足本状态。
        /// </summary>
        /// <param name="data"></param>
        /// <param name="isStart"></param>
        /// <returns></returns>
        public bool Validate(object data, bool isStart)
        {
            // All conditions are combined with AND, and evaluation stops at the first failure. An
            // empty set validates as true.
            bool ret = true;
            foreach (IWfStateCondition con in Conditions ?? new IWfStateCondition[0])
            {
                ret = ret && con.Validate(data);
                if (!ret)
                {
                    break;
                }
            }
            return ret;
        }
    }

    /// <summary>
    /// 模板和Action关联配置。
    /// </summary>
    [TableAttribute("模板和Action关系", "wf_template_action", "id")]
    public class WfTemplateActionModel : WfModelBase
    {
        /// <summary>
        /// 模板关键字。
        /// </summary>
        public string TemplateId { get; set; }

        /// <summary>
        /// 关键字。
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Action名称。
        /// </summary>
        public string ActionId { get; set; }
    }

    /// <summary>
    /// 模板定义。
    /// </summary>
    [TableAttribute("模板", "wf_template", "id")]
    public class WfTemplateModel : WfModelBase
    {
        /// <summary>
        /// 关键字。
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 名称。
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 分类标识。
        /// </summary>
        public string TypeTag { get; set; }

        /// <summary>
        /// 数据类型。
        /// </summary>
        [PropertyFlagAttribute(ModelProvider.PropertyFlag.DataOnly)]
        public Type ModelType { get; private set; }
        /// <summary>
        /// 数据类型名称。
        /// </summary>
        public string ModelTypeName { get; set; }
    }

    /// <summary>
    /// 工作流实体记录。
    /// </summary>
    [TableAttribute("工作流实体", "wf_entity", "id")]
    public class WfEntityModel : WfModelBase
    {
        /// <summary>
        /// 初始化一个工作流实体对象。
        /// </summary>
        public WfEntityModel()
        {
            // New entity records always start in the Initialized state.
            State = WfEntityStates.Initialized;
        }

        /// <summary>
        /// 父对象类型。
        /// </summary>
        public string ParentId { get; set; }

        /// <summary>
        /// 模板关键字。
        /// </summary>
        public string TemplateCode { get; set; }

        /// <summary>
        /// 状态。
        /// </summary>
        public WfEntityStates State { get; set; }

        /// <summary>
        /// 数据类型。
        /// </summary>
        [PropertyFlagAttribute(ModelProvider.PropertyFlag.DataOnly)]
        public Type ModelType { get; private set; }
        /// <summary>
        /// 数据类型名称。
        /// </summary>
        public string ModelTypeName
        {
            get { return _modelTypeName; }
            // Assigning the name resolves the Type at once through the string overload.
            set
            {
                // 设置类型名的时候，立刻设置具体的类型。
                SetModelType(value);
            }
        }
        /// <summary>
        /// 数据类型信息。
        /// </summary>
        /// <param name="modelType"></param>
        public void SetModelType(Type modelType)
        {
            // Passing the type already held does nothing, so the stored name is left untouched.
            if (modelType == ModelType)
            {
                return;
            }
            ModelType = modelType;
            // When the type is known, the stored name is its full type name, including the namespace.
            if (ModelType != null)
            {
                _modelTypeName = ModelType.FullName;
            }
        }
        /// <summary>
        /// 数据类型信息。
        /// </summary>
        /// <param name="modelTypeName"></param>
        public void SetModelType(string modelTypeName)
        {
            // A null or empty name is ignored, and the previous type is kept.
            if (string.IsNullOrEmpty(modelTypeName))
            {
                return;
            }
            if (_modelTypeName == modelTypeName)
            {
                return;
            }
            _modelTypeName = modelTypeName;
            // The lookup ignores case and does not throw when the name cannot be resolved.
            SetModelType(Type.GetType(modelTypeName, false, true));
        }

        /// <summary>
        /// DataModel实例的key属性标识的值。
        /// </summary>
        public string BizKey { get; set; }

        /// <summary>
        /// Starts empty, so the first non-empty name always passes the equality check above.
        /// </summary>
        private string _modelTypeName = "";

        /// <summary>
        /// 工作流实体数据对象被加载的时间戳。
        /// </summary>
        public long LoadTime { get; set; }

        /// <summary>
        /// 流程开始执行时间戳。
        /// </summary>
        public long ProcessBeginTime { get; set; }

        /// <summary>
        /// 流程执行结束时间戳。
        /// </summary>
        public long ProcessEndTime { get; set; }

        /// <summary>
        /// 实体流程启动时间戳。
        /// </summary>
        public long StartTime { get; set; }

        /// <summary>
        /// 实体流程挂起时间戳。
        /// 实体对象在任何状态下均可以被挂起进入等待状态。
        /// </summary>
        public long HangupTime { get; set; }

        /// <summary>
        /// 实体对象完成。
        /// </summary>
        public long EndTime { get; set; }

        /// <summary>
        /// 实体流程退出时间戳。
        /// 实体对象在任何状态下均可以直接关闭，并进入作废状态，不能继续执行任务。
        /// </summary>
        public long StopTime { get; set; }
    }
}
