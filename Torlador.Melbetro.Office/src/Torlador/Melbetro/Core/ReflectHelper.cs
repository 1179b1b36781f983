using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// Reflection helpers for T: the property a member expression such as p => p.Name names.
    /// </summary>
    public static class ReflectHelper<T>
    {
        /// <summary>
        /// Value-type properties come wrapped in a conversion to object, which is unwrapped first.
        /// </summary>
        public static PropertyInfo GetProperty(Expression<Func<T, object>> propertyExpression)
        {
            var body = propertyExpression.Body is UnaryExpression unary ? unary.Operand : propertyExpression.Body;
            if (body is MemberExpression member && member.Member is PropertyInfo property)
            {
                return property;
            }
            throw new ArgumentException($"{propertyExpression} is not a property of {typeof(T).Name}");
        }
    }
}
