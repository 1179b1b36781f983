/*
 * Workflow entity for custom templates: WfDynamicStateInterpreter takes its state interpreter from
 * the dynamic interpreter service, and the entity exposes its WfCommonData as the workflow data.
 */
using Torlador.Melbetro.Workflow.Attributes;
using System;

namespace Torlador.Melbetro.Workflow.Engine
{
    [WfDynamicStateInterpreter("自定义流程模板")]
    class WfCommonEntity : IWfEntity
    {
        public string Key
        {
            get;
            private set;
        }

        public string ParentId { get; private set; }

        public string TemplateKey { get;  private set; }

        public int State
        {
            get;
            private set;
        }

        public WfCommonData Data
        {
            get; set;
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <returns></returns>
        public IWfData GetData()
        {
            // Returns the typed Data property through the IWfData interface; it is null until Data
            // is assigned.
            return Data;
        }

        /// <summary>
        /// 获取主键
        /// </summary>
        /// <returns></returns>
        public string GetKey()
        {
            return Key;
        }

        /// <summary>
        /// 保存
        /// </summary>
        public void Save()
        {
            // Save only writes the key to the console; it persists nothing.
            Console.WriteLine("保存通用流程数据，实体Key:" + Key);
        }
    }
}
