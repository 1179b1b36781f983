/*
 * Attribute linking a message class to a schema, either by key alone or by a schema type whose
 * MessageSchemaAttribute supplies the key, version and description.
 */
using Torlador.Melbetro.Attributes;
using System;
using System.Reflection;

namespace Torlador.Melbetro.Message
{
    /// <summary>
    /// 消息定义特性
    /// </summary>
    [MyClass("消息定义特性", MyClassAttribute.ClassType.Attribute, MyClassAttribute.UsingMode.Manual)]
    [AttributeUsage(AttributeTargets.Class)]
    public class MessageSchemaBoundAttribute : Attribute, IMessageSchemaBound
    {
        /// <summary>
        /// 绑定结构描述
        /// </summary>
        public Type Schema { get; private set; }

        public string SchemaKey { get; private set; }

        public string Version { get; private set; }

        public string Description { get; private set; }

        /// <summary>
        /// 消息定义
        /// </summary>
        /// <param name="schemaKey">消息结构定义编码</param>
        public MessageSchemaBoundAttribute(string schemaKey)
        {
            // The key-only form leaves Schema, Version and Description null.
            SchemaKey = schemaKey;
        }

        /// <summary>
        /// 消息定义
        /// </summary>
        /// <param name="schemaType">消息结构定义类型实例,该类型必须标注<see cref="MessageSchemaAttribute"/>特性</param>
        /// <exception cref="ArgumentException"></exception>
        public MessageSchemaBoundAttribute(Type schemaType)
        {
            // Schema is assigned before validation, but the throw below discards the instance
            // anyway.
            this.Schema = schemaType;

            // Metadata is copied from the schema type's attribute; a type without
            // MessageSchemaAttribute throws ArgumentException, so the attribute cannot be built.
            var attr = schemaType.GetCustomAttribute<MessageSchemaAttribute>();
            if (attr == null) throw new ArgumentException($"消息结构类型{schemaType.FullName}未标注MessageSchemaAttribute特性");

            SchemaKey = attr.SchemaKey;
            Version = attr.Version;
            Description = attr.Description;
        }
    }
}
