/*
 * Marks an action parameter for binding from the dependency injection container. It adds no
 * behaviour to FromServicesAttribute and is sealed.
 */
using Microsoft.AspNetCore.Mvc;
using System;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// 方法参数通过服务容器获取
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = true)]
    public sealed class ServiceAttribute : FromServicesAttribute
    {
        public ServiceAttribute()
        {

        }
    }
}
