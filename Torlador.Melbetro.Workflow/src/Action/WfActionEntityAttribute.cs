/*
 * An attribute that carries one model type to the ActionProcessManagerAttribute base: the
 * constructor stores it, and the overridden Type property returns it unchanged.
 */
using Torlador.Melbetro.AOP;
using System;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Workflow.Engine;
using Torlador.Melbetro.Workflow.Model;

namespace Torlador.Melbetro.Workflow.Action
{
    /// <summary>
    /// 工作流实体数据AOP管理器配置信息。
    /// </summary>
    public class WfActionEntityAttribute : ActionProcessManagerAttribute
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="type"></param>
        public WfActionEntityAttribute(Type type)
        {
            // There is no null check here, so a null argument makes Type return null.
            _type = type;
        }

        /// <summary>
        /// 数据逻辑处理模型类型。
        /// </summary>
        private Type _type;
        /// <summary>
        /// 数据逻辑处理模型类型。
        /// </summary>
        public override Type Type { get { return _type; } }
    }
}
