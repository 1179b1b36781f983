/*
 * Names, on a method, the type that performs the user permission check. The constructor requires
 * that type to implement Security.IUserPermissionCheckService.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using Torlador.Melbetro.Attributes;
using System;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// API用户检查服务设置特性
    /// </summary>
    [MyClass("API用户检查服务设置特性",MyClassAttribute.ClassType.Service)]
    [AttributeUsage(AttributeTargets.Method)]
    public class UserPermissionCheckAttribute:Attribute
    {
        public Type CheckServiceType { get; }

        public UserPermissionCheckAttribute(Type checkServiceType)
        {
            this.CheckServiceType = checkServiceType;
            // The interface is looked up by its full name. A type that lacks it makes the
            // constructor throw when the attribute is instantiated, for example when reflection
            // reads it, rather than at compile time.
            if(checkServiceType.GetInterface(typeof(Security.IUserPermissionCheckService).FullName) == null)
            {
                throw new System.Exception(checkServiceType.FullName + "不是继承接口IUserPermissionCheckService的类型");
            }
        }
    }
}
