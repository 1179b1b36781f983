/*
 * Reads metadata and display text from enum values. The attribute helpers find the public static
 * field whose name is the value's ToString and read attributes from that field; GetValue and
 * GetValueInt build on this to read ValueAttribute data. GetText tries a chain of text sources,
 * from the registered language service through EnumsContainer entries down to the enum name
 * itself.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Relations;
using System.ComponentModel;
using System.Reflection;

namespace Torlador.Melbetro.Extensions
{

    public static class EnumExtension
    {
        /// <summary>
        /// 格式化结果代码的文本
        /// </summary>
        public static string FormatResultCodeText<T>(this T code, LangCode lang = LangCode.zh_CN, params object[] args) where T : Enum
        {
            return EnumsContainer.FormatResultCodeText(code, lang, args);
        }


        /// <summary>
        /// 返回所有指定枚举上自定义属性
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="val">枚举值</param>
        /// <returns>定义属性列表</returns>
        public static T[] GetCustomAttributes<T>(this Enum val, bool inherit = true) where T : Attribute
        {
            // Only a value equal to a single named member has such a field. An undefined number or
            // a combination of flags prints as a number or a comma list, GetMember then returns an
            // empty array, and [0] throws IndexOutOfRangeException.
            MemberInfo info = val.GetType().GetMember(val.ToString(), MemberTypes.Field, BindingFlags.Static | BindingFlags.Public)[0];
            object[] oatts = info.GetCustomAttributes(typeof(T), inherit);
            List<T> list = new List<T>();
            foreach (object oatt in oatts)
            {
                list.Add((T)oatt);
            }
            return list.ToArray();
        }
        /// <summary>
        /// 返回指定枚举值的Description特性定义的描述
        /// </summary>
        /// <param name="val">枚举值</param>
        /// <returns>Description特性描述</returns>
        public static string GetDescription(this Enum val)
        {
            // The same single-member rule applies here: a value with no matching member makes [0]
            // throw.
            MemberInfo info = val.GetType().GetMember(val.ToString())[0];
            object[] oatts = info.GetCustomAttributes(typeof(DescriptionAttribute), false);
            // A member without a Description attribute falls back to its name, so an unannotated
            // Red returns Red.
            if (oatts == null || oatts.Length == 0)
            {
                return val.ToString();
            }
            return (oatts.Single() as DescriptionAttribute).Description;
        }

        /// <summary>
        /// 返回指定枚举值的多语言文本
        /// </summary>
        /// <param name="val">枚举值</param>
        /// <param name="lang">当前语言</param>
        /// <param name="args">自定义内容</param>
        /// <returns>多语言文本</returns>
        public static string GetText(this Enum val, LangCode lang = LangCode.zh_CN, params object[] args)
        {
            string txt = "";
            Type t = val.GetType();
            // A missing language service is allowed; the chain then starts at EnumsContainer.
            ILangService langService = ServicesContainer.GetService<ILangService>();
            if (langService != null)
            {
                txt = langService.GetEnumText(t, val.ToString(), lang, args);
            }
            // Each later source is tried only when the text so far is null or empty.
            if (string.IsNullOrEmpty(txt))
            {
                // This lookup takes no args, so its text is used without formatting.
                EnumTypeItem etItem = EnumsContainer.GetEnumItem(t, val.ToString(), lang);
                if (etItem != null)
                {
                    txt = etItem.Text;
                }
            }
            if (string.IsNullOrEmpty(txt))
            {
                // This step uses LangCode.Default rather than the requested lang, so a language
                // with no entry falls back to the default text.
                txt = EnumsContainer.FormatResultCodeText(t, val.ToString(), LangCode.Default, args);
            }
            if (string.IsNullOrEmpty(txt))
            {
                // The member name is the last resort, so the method never returns null or empty.
                txt = val.ToString();
            }
            return txt;
        }
        /// <summary>
        /// 返回指定枚举值指定成员的枚举值，当成员为“”时，返回枚举值的ToString
        /// </summary>
        /// <param name="val">枚举值</param>
        /// <param name="memberName">成员名称</param>
        /// <returns>MemberName特性描述</returns>
        public static string GetValue(this Enum val, string memberName = "")
        {
            ValueAttribute[] vas = val.GetCustomAttributes<ValueAttribute>();
            // The default empty memberName matches only attributes whose MemberName is also empty.
            // With no match, the member name is returned.
            ValueAttribute att = vas.Where(p => p.MemberName == memberName).FirstOrDefault();
            if (att != null)
            {
                return att.Data.ToString();
            }
            return val.ToString();
        }

        /// <summary>
        /// 返回指定枚举值的整数值
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static int GetValueInt(this Enum val)
        {
            ValueAttribute[] vas = val.GetCustomAttributes<ValueAttribute>();
            if (vas.Length > 0)
            {
                // Only the first ValueAttribute is consulted, and only a boxed int counts. Member
                // A = 3 with Value data 7 gives 7, while the same member with the string "7" as
                // data gives 3.
                if(vas[0].Data is int)
                {
                    return (int)vas[0].Data;
                }
            }
            // Convert.ToInt32 reads the enum's numeric value.
            return Convert.ToInt32(val);
        }
    }
}
