namespace Torlador.Melbetro.Workflow.Path
{
    /// <summary>
    /// 工作流事件。
    /// </summary>
    [Serializable]
    public class WfEvent : IWfEvent
    {
        /// <summary>
        /// 构造一个具有指定值的新实例。
        /// </summary>
        /// <param name="name">事件名称</param>
        /// <param name="text">事件显示文字</param>
        /// <param name="actionName">执行的操作的名称（约定：ActionCode及对应的方法名称）</param>
        public WfEvent(string name, string text, string actionName)
        {
            Name = name;
            Text = text;
            // ActionName is expected to match the action code and the name of its method.
            ActionName = actionName;
        }

        /// <summary>
        /// 路径名称（消息事件名称）
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// 路径显示文字
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// 执行的操作的名称（约定：ActionCode及对应的方法名称）
        /// </summary>
        public string ActionName { get; set; }
    }
}
