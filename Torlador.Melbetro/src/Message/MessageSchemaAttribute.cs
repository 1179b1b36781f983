using System;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Message
{
    /// <summary>
    /// 消息结构特性定义
    /// </summary>
    [MyClass("消息结构定义特性", MyClassAttribute.ClassType.Attribute, MyClassAttribute.UsingMode.Manual)]
    [AttributeUsage(AttributeTargets.Interface)]
    public class MessageSchemaAttribute : Attribute, IMessageSchema
    {
        /// <summary>
        /// 消息结构名称
        /// </summary>
        public string SchemaKey { get; private set; }
        /// <summary>
        /// 消息结构的版本名号
        /// </summary>
        public string Version { get; private set; }
        /// <summary>
        /// 消息结构的描述
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// 消息结构定义
        /// </summary>
        /// <param name="schemaKey">结构唯一名称,不能重复</param>
        /// <param name="description">结构描述</param>
        public MessageSchemaAttribute(string schemaKey,string description):this(schemaKey,"1.0.0.0",description) { }

        /// <summary>
        /// 消息结构定义
        /// </summary>
        /// <param name="schemaKey">结构唯一名称,不能重复</param>
        /// <param name="version">版本名号</param>
        /// <param name="description">结构描述</param>
        public MessageSchemaAttribute(string schemaKey, string version, string description)
        {
            // Values are stored as given; uniqueness of schemaKey is not checked here.
            SchemaKey = schemaKey;
            Version = version;
            Description = description;
        }
    }
}
