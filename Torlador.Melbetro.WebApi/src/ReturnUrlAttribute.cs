/*
 * Attaches a URL template to a class or method. It may appear only once per target, since
 * AllowMultiple defaults to false. Unlike the neighbouring attributes, the template can be
 * reassigned after construction.
 */
using System;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// 自动返回指定URL, 并JSON化URL里面的参数
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class ReturnUrlAttribute : Attribute
    {
        /// <summary>
        /// Url模板, 例如: "/e/member/signupStep1.shtm?__formData__={__locatorKey__}"
        /// </summary>
        public string UrlTemplate { get; set; }

        public ReturnUrlAttribute(string urlTemplate)
        {
            this.UrlTemplate = urlTemplate;
        }
    }
}
