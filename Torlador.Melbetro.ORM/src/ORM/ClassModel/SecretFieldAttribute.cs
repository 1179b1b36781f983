using System;

namespace Torlador.Melbetro.ORM.ClassModel
{
    /// <summary>
    /// 属性脱敏，与隐私注释一样，只是一目了然。实际上可以用隐私特性替代。
    /// 这是标记一个模型属性的值必须脱敏的属性注释
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SecretFieldAttribute : PropertyBaseAttribute
    {
        /// <summary>
        /// 属性脱敏，与隐私注释一样，只是一目了然。实际上可以用隐私特性替代。
        /// </summary>
        public SecretFieldAttribute()
        {
        }
    }
}
