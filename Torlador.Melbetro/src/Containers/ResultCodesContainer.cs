/*
 * Keeps a process-wide, thread-safe table of localized texts for enum result codes, keyed by the
 * enum type's full name, the member name and a language code. Enum types are loaded lazily: the
 * generic formatting call reflects over the enum's fields, guarded by a set keyed on a GUID string
 * taken from the type, and stores each member's text. Formatting looks up the template, then asks
 * a language service, then falls back to zh_CN, and fills the placeholders with the stringified
 * arguments. A monitoring table exposes every stored key and text.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Text;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Log;

namespace Torlador.Melbetro.Containers
{
    using Exception = System.Exception;
    /// <summary>
    /// 错误代码容器
    /// </summary>
    [MyClass("错误代码容器", MyClassAttribute.ClassType.Container)]
    public class ResultCodesContainer : IResultCodesContainer
    {
        /// <summary>
        /// 默认语言
        /// </summary>
        public static LangCode DefaultLang { get; set; } = LangCode.zh_CN;

        /// <summary>
        /// 错误代码容器
        /// 使用 Type 的 fullname+"."+code+"_"+LangCode 作为 key
        /// </summary>
        private static ConcurrentDictionary<string, string> _errorCodeLangs = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// 是否已经初始化
        /// </summary>
        private static ConcurrentDictionary<string, string> _hasCache = new ConcurrentDictionary<string, string>();

        private ResultCodesContainer()
        {
        }

        private ResultCodesContainer(Type type)
        {
            // Registers the enum's codes as a side effect of construction, so this throws when the
            // type is not an enum.
            AddResultCodeEnum(type);
        }

        /// <summary>
        /// 添加错误码文本
        /// </summary>
        public static void AddResultCodeLang(Type type, string code, LangCode lang, string text)
        {
            // 说明：将代码和Enum Value Data Annotations特性锁定到键值 Type.fullname + Code．
            string key = type.FullName + "." + code + "_" + lang.ToString();
            // The first text stored for a key wins, and later calls for the same key are ignored.
            // For example, member Failed of enum Ns.Codes in zh_CN gives the key
            // "Ns.Codes.Failed_zh_CN".
            if (!_errorCodeLangs.ContainsKey(key))
            {
                _errorCodeLangs.TryAdd(key, text);
            }
        }

        /// <summary>
        /// 添加错误码
        /// </summary>
        private static void AddResultCodeEnum<T>() where T : struct
        {
            AddResultCodeEnum(typeof(T));
        }


        /// <summary>
        /// 添加错误码
        /// </summary>
        private static void AddResultCodeEnum(Type type)
        {
            if (!type.IsEnum)
            {
                throw new Exception("type is not a enum type.");
            }

            //----2021-08-13 使用 Guid 来判断是否已经初始化
            string guidKey = type.TypeGuid().ToString();
            // Two threads may both pass this check and both reflect the enum; the repeated texts
            // are dropped because AddResultCodeLang keeps the first value for a key.
            if (_hasCache.ContainsKey(guidKey))
            {
                // 已经初始化完成．
                return;
            }

            // 设置为已经初始化．
            _hasCache.TryAdd(guidKey, type.FullName);

            //----enum反射----
            FieldInfo[] fields = type.GetFields();
            object[] objs = null;
            foreach (FieldInfo field in fields)
            {
                // value__ is the instance field that holds an enum's underlying value, and
                // GetFields returns it alongside the members.
                if (field.Name == "value__")
                {
                    continue;
                }

                objs = field.GetCustomAttributes(typeof(TextAttribute), false);
                // Members with TextAttribute get one entry per attribute's language. Otherwise a
                // single zh_CN entry is stored from the Description, or an empty string when there
                // is none.
                if (objs.Length > 0)
                {
                    foreach (TextAttribute attribute in objs)
                    {
                        AddResultCodeLang(type, field.Name, attribute.Lang, attribute.Text);
                    }
                }
                else
                {
                    objs = field.GetCustomAttributes(typeof(DescriptionAttribute), false);
                    DescriptionAttribute dsa = objs.Length > 0 ? (DescriptionAttribute)(objs[0]) : null;
                    AddResultCodeLang(type, field.Name, LangCode.zh_CN, dsa != null ? dsa.Description : "");
                }
            }
        }

        /// <summary>
        /// 格式化代码说明
        /// </summary>
        public static string FormatCodeText<T>(T code, LangCode lang = LangCode.zh_CN, params object[] args) where T : struct
        {
            //---2021-05-18 自动添加该类型---
            AddResultCodeEnum<T>();

            // For a defined value, ToString gives the member name, which matches the keys built
            // from field.Name. An undefined numeric value gives digits and finds no key.
            return FormatCodeText(typeof(T), code.ToString(), lang, args);
        }

        /// <summary>
        /// 格式化代码说明
        /// </summary>
        public static string FormatCodeText(Type type, string code, LangCode lang = LangCode.zh_CN, params object[] args)
        {
            LangCode langCode = lang;
            // None means the caller did not choose a language, so DefaultLang is used.
            if (langCode == LangCode.None)
            {
                langCode = DefaultLang;
            }

            var keyAsParam = new System.Collections.Generic.List<string>();

            // 构造日志模板 带 [] 客观一般带[]的中括号有特殊作用．替换前 避免日志出错
            StringBuilder resultSb = new StringBuilder();
            resultSb.Append("[");
            if (args != null)
            {
                foreach (var obj in args)
                {
                    // Null becomes "null", a DateTime uses a fixed format, and the result is
                    // trimmed of edge punctuation. For example, "done." becomes "done" before it
                    // fills a placeholder.
                    var value = "";
                    if (obj == null)
                    {
                        value = "null";
                    }
                    else if (obj is DateTime)
                    {
                        value = ((DateTime)obj).ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    else
                    {
                        value = obj.ToString();
                    }

                    resultSb.Append(value + " ");
                    keyAsParam.Add(value.Trim(',', '.', '，', '。', '!', '!'));
                }
            }

            resultSb.Append("]");
            string key = type.FullName + "." + code + "_" + langCode.ToString();
            string oldString = "";
            string tranString = "";
            try
            {
                if (_errorCodeLangs.ContainsKey(key))
                {
                    oldString = _errorCodeLangs[key];
                    // If the template refers to an index beyond the number of arguments,
                    // string.Format throws. The catch below logs this, and an empty string is
                    // returned.
                    tranString = string.Format(oldString, args: keyAsParam.ToArray());
                }
                else
                {
                    // 说明：根据当前容器找不到翻译，则调用贯穿在系统中的语言翻译服务
                    var langService = ServicesContainer.GetService<ILangService>();
                    if (langService != null)
                    {
                        oldString = langService.GetEnumText(type, code, langCode);
                        if (!string.IsNullOrEmpty(oldString))
                        {    // 添加到字典中
                            // The service's text is cached here, so later calls for this key are
                            // answered from the dictionary.
                            AddResultCodeLang(type, code, langCode, oldString);
                            tranString = string.Format(oldString, args: keyAsParam.ToArray());
                        }
                    }
                }

                if (string.IsNullOrEmpty(tranString))
                {
                    // An empty result for any language other than zh_CN retries once in zh_CN. The
                    // zh_CN call does not recurse, so nothing found yields an empty string. A
                    // stored empty template also triggers this.
                    if (langCode != LangCode.zh_CN)
                    {
                        tranString = FormatCodeText(type, code, LangCode.zh_CN, args);
                    }
                }
            }
            catch (Exception ex)
            {
                oldString = oldString + Environment.NewLine + resultSb;
                ServicesContainer.GetService<ILogService>().Error(MetaCodes.S131, code.ToString(), ex.ToString());
            }

            return tranString;
        }

        /// <summary>
        /// 获取监控信息
        /// </summary>
        public static DataTable GetMonitorInfo()
        {
            DataTable monitor = new DataTable();
            monitor.Columns.AddRange(
                new[]{
                    new DataColumn("FullName"),
                    new DataColumn("Text")
                }
            );

            // Each row pairs a key such as "Ns.Codes.Failed_en_US" with its stored template text.
            foreach (string key in _errorCodeLangs.Keys)
            {
                monitor.Rows.Add(key, _errorCodeLangs[key]);
            }

            return monitor;
        }
    }
}
