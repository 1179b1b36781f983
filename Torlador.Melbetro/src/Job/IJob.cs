namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// 任务接口
    /// </summary>
    public interface IJob
    {
        /// <summary>
        /// 任务项唯一标识
        /// </summary>
        string JobKey { get; }
        /// <summary>
        /// 任务名称
        /// </summary>
        string Title { get; }
        /// <summary>
        /// 任务来源类型
        /// </summary>
        JobFromType JobFrom { get; }
        /// <summary>
        /// 内容类型
        /// 提交任务时生成的类型标识，由提供者提交需指定，面板创建任务为空字符串
        /// </summary>
        string ContentType { get; set; }
        /// <summary>
        /// 任务是否禁用
        /// </summary>
        bool Disabled { get; }
        /// <summary>
        /// 是否可手动操作开关
        /// 禁用状态不允许操作开关
        /// </summary>
        bool ManualEnabled { get; }
        /// <summary>
        /// 任务状态
        /// </summary>
        JobLifeStatus Status { get; set; }
    }
}
