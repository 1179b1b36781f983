/*
 * Defines parameter-level marker attributes that all derive from the abstract PramaAttribute, so
 * one base type finds them all. Each may be applied at most once per parameter. Only
 * RequestPramaAttribute and NullKeyAttribute carry data: a required parameter name and a
 * NullKeyPramaTypes value.
 */
using System;
using System.Runtime.CompilerServices;

namespace Torlador.Melbetro.Web.Prama
{
    /// <summary>
    /// 参数标记
    /// </summary>
    public abstract class PramaAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Parameter, Inherited = true, AllowMultiple = false)]
    public sealed class LoggerAttribute : PramaAttribute
    {
    }

    /// <summary>
    /// 请求JSON类型
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, Inherited = true, AllowMultiple = false)]
    public sealed class RequestJsonAttribute : PramaAttribute
    {
    }

    /// <summary>
    /// 请求数据参数
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, Inherited = true, AllowMultiple = false)]
    public sealed class RequestPramaAttribute : PramaAttribute
    {
        /// <summary>
        /// 参数名称
        /// </summary>
        public string PramaName
        {
            get;
            // Set only by the constructor, so the name cannot change once the attribute exists.
            private set;
        }

        #region 构造函数

        /// <param name="pramaName">参数名称</param>
        public RequestPramaAttribute(string pramaName)
        {
            // A null or empty name throws ArgumentNullException when the attribute is created
            // through reflection, not when the code is compiled.
            if (string.IsNullOrEmpty(pramaName))
            {
                throw new ArgumentNullException("pramaName", "RequestPramaAttribute特性必须制定pramaName的值。");
            }
            PramaName = pramaName;
        }

        #endregion
    }

    /// <summary>
    /// 请求数据的全部参数
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, Inherited = true, AllowMultiple = false)]
    public sealed class RequestModelAttribute : PramaAttribute
    {
    }

    /// <summary>
    /// 服务
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, Inherited = true, AllowMultiple = false)]
    public sealed class ServiceAttribute : PramaAttribute
    {
    }

    /// <summary>
    /// 空的Key检查
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, Inherited = true, AllowMultiple = false)]
    public sealed class NullKeyAttribute : PramaAttribute
    {
        /// <summary>
        /// Holds NullKeyPramaTypes.All when the attribute is applied without an argument.
        /// </summary>
        public NullKeyPramaTypes Type
        {
            get;
            private set;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="type">类型</param>
        public NullKeyAttribute(NullKeyPramaTypes type = NullKeyPramaTypes.All)
        {
            Type = type;
        }
    }
}
