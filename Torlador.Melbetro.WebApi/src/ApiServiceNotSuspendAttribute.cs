/*
 * Marker attribute that carries no data and may appear at most once on a method; its meaning lies
 * only in whether it is present.
 */
using System;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// 阻止挂起
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class ApiServiceNotSuspendAttribute : Attribute
    {
        public ApiServiceNotSuspendAttribute()
        {
        }
    }
}
