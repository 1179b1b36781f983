/*
 * Routing attributes for controllers. ControllerRouteAttribute derives from ASP.NET Core's
 * RouteAttribute and builds its template from an optional area path, an optional controller alias
 * and the [Controller]/[Action] tokens. It also records the description, the area path and, where
 * given, the access level, access scope and usage type that IControllerRoute exposes.
 * ControllerApiAccessLevelAttribute is a ControllerAttribute that only sets a controller's access
 * level, which defaults to Public.
 */
using Microsoft.AspNetCore.Mvc;
using System;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// 控制器路由属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class ControllerRouteAttribute : RouteAttribute, IControllerRoute
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="description"></param>
        public ControllerRouteAttribute(string description = "")
            : base("[Controller]/[Action]")
        {
            // The template is "[Controller]/[Action]", so OrderController's List action is routed
            // at Order/List.
            this.Description = description;
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="areaPath">区域控制器</param>
        /// <param name="description">描述</param>
        public ControllerRouteAttribute(string areaPath, string description)
             : base(areaPath.Trim('/') + "/[Controller]/[Action]")
        {
            // Slashes are trimmed only in the template: areaPath "/admin/" gives
            // "admin/[Controller]/[Action]", while AreaPath keeps "/admin/".
            this.AreaPath = areaPath;
            this.Description = description;
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="areaPath">区域控制器路径</param>
        /// <param name="controllerAlias">控制器别名路径</param>
        /// <param name="description">描述</param>
        public ControllerRouteAttribute(string areaPath, string controllerAlias, string description)
             : base(areaPath.Trim('/') + "/" + controllerAlias.Trim('/') + "/[Action]")
        {
            // An empty alias, or one made only of slashes such as "/", is rejected here with
            // ArgumentNullException.
            if (string.IsNullOrEmpty(controllerAlias) || (string.IsNullOrEmpty(controllerAlias.Trim('/'))))
                throw new ArgumentNullException("controllerAlias", "ControllerRoute参数controllerAlias不允许为空或为/字符");

            this.AreaPath = areaPath;
            this.Description = description;
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="areaPath">区域控制器路径</param>
        /// <param name="controllerAlias">控制器别名路径</param>
        /// <param name="action">方法名</param>
        /// <param name="description">描述</param>
        public ControllerRouteAttribute(string areaPath, string controllerAlias, string action, string description)
             : base(areaPath.Trim('/') + "/" + controllerAlias.Trim('/') + (string.IsNullOrEmpty(action) ? "" : ("/" + action)))
        {
            // An empty action leaves the template as area/alias, so "api", "user", "" gives
            // "api/user". A non-empty action is appended as given, without trimming.
            this.AreaPath = areaPath;
            this.Description = description;
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="areaPath">区域控制器路径</param>
        /// <param name="controllerAlias">控制器别名路径</param>
        /// <param name="accessLevel">访问级别（控制器未设置ControllerApiAccessLevel时采用）</param>
        public ControllerRouteAttribute(string areaPath, string controllerAlias, ApiAccessLevel accessLevel)
             : this(areaPath, controllerAlias, "")
        {
            // Delegates to the area/alias/description constructor with an empty description, so
            // the same alias check applies.
            this.AccessLevel = accessLevel;
        }

        /// <summary>
        /// 构造（Admin插件011：访问级别与描述，[Controller]/[Action]；ClientLogger插件012只给访问级别）
        /// </summary>
        /// <param name="accessLevel">访问级别</param>
        /// <param name="description">描述</param>
        public ControllerRouteAttribute(ApiAccessLevel accessLevel, string description = "")
             : this(description)
        {
            // Takes the "[Controller]/[Action]" template from the description-only constructor.
            this.AccessLevel = accessLevel;
        }

        /// <summary>
        /// 构造（Admin插件011：访问级别、描述、访问范围、使用类型与路由模板）
        /// </summary>
        public ControllerRouteAttribute(ApiAccessLevel accessLevel, string description, ApiAccessScope accessScope, ApiUsingType usingType, string template)
             : base(template)
        {
            // The template reaches RouteAttribute unchanged, without the area or token handling of
            // the other constructors.
            this.Description = description;
            this.AccessLevel = accessLevel;
            this.AccessScope = accessScope;
            this.UsingType = usingType;
        }

        /// <summary>
        /// 访问范围、使用类型（未设置为null；控制器未设置ControllerApiAccessScope、ControllerApiUsingType时采用）
        /// </summary>
        public ApiAccessScope? AccessScope { get; }
        /// <summary>
        /// UsingType, like AccessScope, is set only by the five-argument constructor and is null
        /// otherwise.
        /// </summary>
        public ApiUsingType? UsingType { get; }

        /// <summary>
        /// 区域控制器名称
        /// </summary>
        public string AreaPath { get; }

        /// <summary>
        /// 访问级别（未设置为null）
        /// </summary>
        public ApiAccessLevel? AccessLevel { get; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Explicit implementation that exposes RouteAttribute's Order, which can be set as a named
        /// argument on the attribute.
        /// </summary>
        int IControllerRoute.Order => base.Order;
    }

    /// <summary>
    /// 控制器API访问级别属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class ControllerApiAccessLevelAttribute : ControllerAttribute
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="level"></param>
        public ControllerApiAccessLevelAttribute(ApiAccessLevel level = ApiAccessLevel.Public)
        {
            // The parameter default and the property initializer are both Public, so leaving the
            // argument out gives Public.
            this.AccessLevel = level;
        }

        /// <summary>
        /// 访问级别
        /// </summary>
        public ApiAccessLevel AccessLevel { get; private set; } = ApiAccessLevel.Public;
    }
}
