/*
 * Marks a class, at most once, with a name and a path code; the constructor sets both and they
 * cannot be changed afterwards.
 */
using System;

namespace Torlador.Melbetro.Workflow.Attributes
{
    /// <summary>
    /// 方法参数标注
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class WfEventArgsAttribute : Attribute
    {

        public string Name { get; private set; }

        public string PathCode { get; private set; }

        public WfEventArgsAttribute(string name,string pathCode)
        {
            this.Name = name;
            this.PathCode = pathCode;
        }

    }
}
