/*
 * Returns a type's attributes of one kind as a typed array, which is empty when there are none.
 */
using System.Reflection;

namespace Torlador.Melbetro.Extensions
{
    public static class TypeExtension
    {
        /// <summary>
        /// 返回类型的自定义属性集合，使用泛型来限定属性类型
        /// </summary>
        /// <typeparam name="T">自定义属性类型</typeparam>
        /// <param name="type">类型</param>
        /// <param name="inherit">是否搜寻基类</param>
        /// <returns></returns>
        public static T[] GetCustomAttributes<T>(this Type type, bool inherit = true) where T : Attribute
        {
            // With inherit true, attributes from base classes are also collected, subject to each
            // attribute's own inheritance setting.
            object[] oatts = type.GetCustomAttributes(typeof(T), inherit);
            List<T> list = new List<T>();
            foreach (object oatt in oatts)
            {
                list.Add((T)oatt);
            }
            return list.ToArray();
        }
    }
}
