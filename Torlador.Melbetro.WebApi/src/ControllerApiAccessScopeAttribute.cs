/*
 * Marks a controller class with an ApiAccessScope. Because it derives from ControllerAttribute,
 * MVC also treats the class as a controller, and subclasses inherit the mark.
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
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class ControllerApiAccessScopeAttribute : ControllerAttribute
    {
        public ApiAccessScope AccessScope { get; private set; }

        /// <summary>
        /// Leaving out the argument gives ApiAccessScope.Internet. The private setter keeps the
        /// scope fixed after construction.
        /// </summary>
        public ControllerApiAccessScopeAttribute(ApiAccessScope scope = ApiAccessScope.Internet)
        {
            AccessScope = scope;
        }
    }
}
