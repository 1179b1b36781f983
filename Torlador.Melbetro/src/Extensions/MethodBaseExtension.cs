/*
 * Reads typed attributes from a method and runs each parameter's ParameterRuleAttribute against
 * the matching argument.
 */
using Torlador.Melbetro.Attributes;
using System.Reflection;

namespace Torlador.Melbetro.Extensions
{
    public static class MethodBaseExtension
    {
        /// <summary>
        /// 返回方法的自定义属性集合，使用泛型来限定属性类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="method"></param>
        /// <param name="inherit">是否搜寻基类</param>
        /// <returns></returns>
        public static T[] GetCustomAttributes<T>(this MethodBase method, bool inherit = true) where T : Attribute
        {
            // With inherit true, attributes declared on an overridden base method are included; no
            // match gives an empty array.
            object[] oatts = method.GetCustomAttributes(typeof(T), inherit);
            List<T> list = new List<T>();
            foreach (object oatt in oatts)
            {
                list.Add((T)oatt);
            }
            return list.ToArray();
        }

        /// <summary>
        /// 使用方法的参数规则，验证指定的参数集合
        /// </summary>
        /// <param name="method"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static bool CheckParameters(this MethodBase method, params object[] args)
        {
            // Arguments pair with parameters by position: args[0] goes with the first parameter,
            // and so on. args needs more items than the index of the last parameter carrying a
            // rule, or args[len] throws IndexOutOfRangeException.
            ParameterInfo[] pis = method.GetParameters();
            int len = 0;
            foreach (ParameterInfo pi in pis)
            {
                ParameterRuleAttribute? attr = pi.GetCustomAttribute<ParameterRuleAttribute>();
                if (attr != null)
                {
                    attr.Validate(args[len]);
                }
                len += 1;
            }
            // Anything Validate returns is ignored. The method reports true once every rule has
            // run, so a failed check can only surface as an exception.
            return true;
        }
    }
}
