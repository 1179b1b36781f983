/*
 * Marks a controller class with an ApiUsingType. Deriving from ControllerAttribute makes MVC treat
 * the class as a controller, and subclasses inherit the mark.
 */
using Microsoft.AspNetCore.Mvc;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using System;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// 差异化 API控制器
    /// </summary>
    [AttributeUsage(AttributeTargets.Class,  AllowMultiple = false, Inherited = true)]
    public class ControllerApiUsingTypeAttribute : ControllerAttribute
    {
        public ApiUsingType UsingType { get; private set; }

        /// <summary>
        /// Leaving out the argument gives ApiUsingType.ForBiz, which cannot change after
        /// construction.
        /// </summary>
        public ControllerApiUsingTypeAttribute(ApiUsingType usingType = ApiUsingType.ForBiz)
        {
            UsingType = usingType;
        }
    }
}
