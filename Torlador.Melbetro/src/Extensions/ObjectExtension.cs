/*
 * Adds small helpers usable on any object: base-36 text for integers, JSON text, value conversion
 * through ValueConverter, and lookups of methods on the current call stack. The stack helpers
 * build a new StackTrace inside themselves, so frame 0 is the helper itself and the lay argument
 * counts outward from it. The object they extend is not read.
 */
using Torlador.Melbetro.Core;
using System.Diagnostics;
using System.Reflection;

namespace Torlador.Melbetro.Extensions
{
    public static class ObjectExtension
    {
        /// <summary>
        /// 以0-9A-Z表示的数值(负数取绝对值)，如1000000为"LFLS"
        /// </summary>
        public static string ToBase36(this int value)
        {
            // Widening to long before negating keeps int.MinValue in range, because its absolute
            // value 2147483648 does not fit in an int. The sign is dropped, so 35 and -35 both
            // give Z.
            var n = value < 0 ? (ulong)(-(long)value) : (ulong)value;
            var s = "";
            // The do-while emits at least one digit, so 0 gives "0". Each pass prepends the
            // remainder's digit, so 36 gives "10".
            do
            {
                s = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ"[(int)(n % 36)] + s;
                n /= 36;
            } while (n > 0);
            return s;
        }

        /// <summary>
        /// 转换为Json字符串
        /// </summary>
        public static string GetJsonString(this object obj)
        {
            return Helpers.JsonHelper.GetJsonString(obj);
        }
        /// <summary>
        /// 值按指定的类型转换，失败时为该类型的默认值
        /// </summary>
        public static T? ConvertTo<T>(this object? obj)
        {
            // default(T) is the fallback, which is 0 for ConvertTo<int> and null for
            // ConvertTo<string>.
            return obj.ConvertTo<T>(default(T));
        }
        /// <summary>
        /// 得到引用类型
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="refType"></param>
        /// <param name="refMethod"></param>
        /// <param name="lay">值说明大于0</param>
        /// <returns></returns>
        public static bool GetReference(this object obj,out string refType,out string refMethod,int lay = 3)
        {
            refType = "";
            refMethod = "";
            StackTrace stackTrace = new StackTrace();//创建巡访堆栈对象实例
            // Frame 0 is GetReference itself and frame 1 its caller, so the default 3 names the
            // method three calls up. A lay of FrameCount or more leaves both out values empty and
            // returns false.
            if (lay < stackTrace.FrameCount)
            {
                var method = stackTrace.GetFrame(lay).GetMethod();//0表示最近的调用当前方法的方法
                refType = method.ReflectedType.FullName;
                refMethod = method.Name;
                return true;
            }
            else
            {
                return false;
            }           
        }

        /// <summary>
        /// 得到栈中的方法
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="lay">值说明大于0</param>
        public static MethodBase? GetReferenceMethod(this object obj,  int lay = 2)
        {
            StackTrace stackTrace = new StackTrace();//创建巡访堆栈对象实例
            // The default 2 is the caller of the method that called GetReferenceMethod; the result
            // is null when the stack is shallower.
            if (lay < stackTrace.FrameCount)
            {
                return stackTrace.GetFrame(lay).GetMethod();//0表示最近的调用当前方法的方法                                          
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 得到栈中的方法
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="lay">值说明大于0</param>
        /// <returns></returns>
        public static MethodBase?[] GetReferenceMethodStack(this object obj,int lay = 5)
        {
            List<MethodBase> mbs = new List<MethodBase>();
            StackTrace stackTrace = new StackTrace();//创建巡访堆栈对象实例
            // Frames are taken from 0, so the first entry is GetReferenceMethodStack itself. A
            // stack shorter than lay yields fewer entries.
            for (int i = 0; i < lay && (i < stackTrace.FrameCount); i++)
            {
                StackFrame fr = stackTrace.GetFrame(i);
                mbs.Add(fr.GetMethod());
            }
            return mbs.ToArray();
        }

        /// <summary>
        /// 值按指定的类型进行强制目标类型的转换，系统转换失败才用设定的默认值
        /// </summary>
        /// <typeparam name="T">目标类型</typeparam>
        /// <param name="obj">当前类型的值</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>目标类型</returns>
        public static T? ConvertTo<T>(this object? obj, T? defaultValue)
        {
            return ValueConverter.New().ConvertToValue<T>(obj, defaultValue);
        }
        public static object? ConvertTo(this object? obj,Type target, object? defaultValue)
        {
            return ValueConverter.New().ConvertToValue(obj, target, defaultValue);
        }
        /// <summary>
        /// 值转换为运行时给定的类型（转换失败为null）；没有它，value.ConvertTo(type)会绑定到ConvertTo&lt;Type&gt;
        /// </summary>
        public static object? ConvertTo(this object? obj, Type target)
        {
            return obj.ConvertTo(target, null);
        }
    }
}
