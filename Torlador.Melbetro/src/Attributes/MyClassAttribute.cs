using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Attributes;

/// <summary>
/// Dudu类型特性
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum)]
public class MyClassAttribute : Attribute
{
    /// <summary>
    /// 使用模式
    /// </summary>
    public enum UsingMode
    {
        Manual,
        Auto,
        // the name the Job part (015) uses for its inner workers and providers (not set: the default)
        NotSetting = Manual,
        // the names the Message part (017) uses: the framework makes (and keeps) the instance
        NewInstanceByFramework = Auto, Singleton = Auto
    }
    /// <summary>
    /// 类型
    /// </summary>
    public enum ClassType
    {
        /// <summary>
        /// 未设置
        /// </summary>
        [Text("未设置", LangCode.zh_CN)]
        Unset,
        /// <summary>
        /// 自定义特性
        /// </summary>
        [Text("自定义特性", LangCode.zh_CN)]
        Attribute,
        /// <summary>
        /// 枚举
        /// </summary>
        [Text("枚举", LangCode.zh_CN)]
        Enum,
        /// <summary>
        /// 对象模型
        /// </summary>
        [Text("对象模型", LangCode.zh_CN)]
        Model,
        /// <summary>
        /// 服务
        /// </summary>
        [Text("服务", LangCode.zh_CN)]
        Service,
        /// <summary>
        /// 后台程序
        /// </summary>
        [Text("后台程序", LangCode.zh_CN)]
        HostedService,
        /// <summary>
        /// 任务驱动
        /// </summary>
        [Text("任务驱动", LangCode.zh_CN)]
        JobProvider,
        /// <summary>
        /// 日志驱动
        /// </summary>
        [Text("日志驱动", LangCode.zh_CN)]
        LogProvider,
        /// <summary>
        /// 通讯消息
        /// </summary>
        [Text("通讯消息", LangCode.zh_CN)]
        Message,
        /// <summary>
        /// 消息处理程序
        /// </summary>
        [Text("消息处理程序", LangCode.zh_CN)]
        MessageHnadler,
        /// <summary>
        /// 异常处理程序
        /// </summary>
        [Text("异常处理程序", LangCode.zh_CN)]
        ExceptionHnadler,
        /// <summary>
        /// 容器
        /// </summary>
        [Text("容器", LangCode.zh_CN)]
        Container,
        /// <summary>
        /// 帮助类
        /// </summary>
        [Text("帮助类", LangCode.zh_CN)]
        Helper,
        /// <summary>
        /// 返回值编码
        /// </summary>
        [Text("返回值编码", LangCode.zh_CN)]
        ReturnCode
    }
    /// <summary>
    /// 自定义描述
    /// </summary>
    public string Description { get; private set; }
    /// <summary>
    /// 类型
    /// </summary>
    public ClassType Type { get; private set; }
    /// <summary>
    /// 使用模式
    /// </summary>
    public UsingMode Mode { get; private set; }
    /// <summary>
    /// 实例化类型特性
    /// </summary>
    /// <param name="description">自定义描述</param>
    /// <param name="type">类型</param>
    /// <param name="mode">使用模式</param>
    public MyClassAttribute(string description, ClassType type = ClassType.Unset, UsingMode mode = UsingMode.Manual)
    {
        this.Description = description;
        this.Type = type;
        this.Mode = mode;
    }
}
