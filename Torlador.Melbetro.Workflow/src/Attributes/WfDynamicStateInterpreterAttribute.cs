/*
 * Resolves a workflow's state interpreter at run time by asking the service container for an
 * IDynamicStateInterpreterService and handing it the entity type.
 */
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core.Workflow;
using System;

namespace Torlador.Melbetro.Workflow.Attributes
{
    using Exception = System.Exception;
    /// <summary>
    /// 从状态解释器特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    class WfDynamicStateInterpreterAttribute : WfStateInterpreterAttribute
    {
        public WfDynamicStateInterpreterAttribute(string name)
        {
            Name = name;
        }

        public override IWfStateInterpreter GetStateInterpreter(Type entityType)
        {
            // The service is looked up again on every call, so whichever implementation is
            // registered at that moment builds the interpreter; if none is registered, an
            // exception is thrown instead.
            var ser= ServicesContainer.GetService<IDynamicStateInterpreterService>();
            if(ser==null)
            {
                throw new Exception("Service IDynamicStateInterpreterService Not Found");
            }
            else
            {
                return ser.GetStateInterpreter(entityType);
            }
        }
    }
}
