/*
 * Keeps static caches of localized text for enum members and of prepared enum descriptions. On
 * first use of a type, FormatResultCodeText and GetResultCodeText call AddResultCodeEnum, which
 * reads each member's TextAttribute or DescriptionAttribute into _errorCodeLangs under keys of the
 * form "FullName.member_lang". FormatResultCodeText then asks a registered ILangService for
 * missing keys, and both lookups fall back to zh_CN. Separately, InitialEnum builds EnumType
 * objects on a background thread into _enum_cache, and the GetEnum* methods only read that cache,
 * so they return null until the thread has stored the type. GetMonitorInfo dumps the text cache
 * into a DataTable.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Relations;

namespace Torlador.Melbetro.Containers
{
    using Exception = System.Exception;
    /// <summary>
    /// 枚举代码容器
    /// </summary>
    [MyClass("枚举代码容器，包含：错误代码枚举和其他枚举", MyClassAttribute.ClassType.Container, MyClassAttribute.UsingMode.Manual)]
    public class EnumsContainer : IResultCodesContainer
    {
        #region 私有变量

        /// <summary>
        /// 结果集代码容器，Key为：EnumsContainer.type.code_Lang, Value为：Lang的Enum.Text
        /// </summary>
        private static ConcurrentDictionary<string, string> _errorCodeLangs
            = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// 代码缓存
        /// </summary>
        private static ConcurrentDictionary<string, EnumType> _enum_cache
            = new ConcurrentDictionary<string, EnumType>();

        /// <summary>
        /// HASH
        /// </summary>
        private static ConcurrentDictionary<string, string> _hasCache
            = new ConcurrentDictionary<string, string>();

        #endregion 私有变量

        #region 私有方法

        /// <summary>
        /// 私有构造器
        /// </summary>
        private EnumsContainer()
        {
        }

        /// <summary>
        /// 添加一种结果代码的多语言文本
        /// </summary>
        /// <param name="type">枚举类型</param>
        /// <param name="code">代码</param>
        /// <param name="lang">语言</param>
        /// <param name="text">文本</param>
        public static void AddResultCodeLang(Type type, string code, LangCode lang, string text)
        {
            // Key is built from the enum's full name, member name and language name, e.g. type
            // Demo.Codes, code "E1", zh_CN gives "Demo.Codes.E1_zh_CN"; every lookup below
            // rebuilds it the same way.
            string key = type.FullName + "." + code + "_" + lang.ToString();
            // The first text stored for a key is kept: later calls with the same key are ignored
            // rather than overwriting it.
            if (!_errorCodeLangs.ContainsKey(key))
                _errorCodeLangs.TryAdd(key, text);
        }

        /// <summary>
        /// 加载一个结果代码枚举类型的各项文本
        /// </summary>
        /// <param name="type">枚举类型</param>
        /// <exception cref="Exception">类型不是枚举</exception>
        private static void AddResultCodeEnum(Type type)
        {
            // Only enums carry member attributes to read, so any other type aborts the load and
            // the calling lookup with an exception.
            if (!type.IsEnum)
            {
                throw new Exception("type is not a enum type.");
            }

            // _hasCache is keyed on the string form of type.TypeGuid() and makes the field scan
            // run once per type; two threads arriving together may both scan, but
            // AddResultCodeLang keeps just one text per key.
            var fullName = type.TypeGuid().ToString();
            if (_hasCache.ContainsKey(fullName))
                return;

            _hasCache.TryAdd(fullName, type.FullName);
            // For an enum, GetFields also returns the instance backing field "value__", which has
            // no text and is skipped below.
            var fs = type.GetFields();
            object[] arr = null;
            DescriptionAttribute daAttr;
            foreach (var f in fs)
            {
                if (f.Name == "value__")
                    continue;

                // 通过该类型的TextAttribute标记的描述性特性加载代码文本
                arr = f.GetCustomAttributes(typeof(TextAttribute), false);
                // Each TextAttribute on a member adds one language, so a member marked for zh_CN
                // and en_US gets two keys.
                if (arr.Length > 0)
                {
                    // 若一个字段定义了多个不同语言，比如 TextAttribute(Lang=LangCode.zh_CN......)、TextAttribute(Lang=LangCode.en_US......)
                    foreach (var a in arr)
                    {
                        TextAttribute ea = (TextAttribute)a;
                        AddResultCodeLang(type, f.Name, ea.Lang, ea.Text);
                    }
                }
                else
                {
                    // 没有找到自定义的描述性特性，则尝试使用DescriptionAttribute
                    arr = f.GetCustomAttributes(typeof(DescriptionAttribute), false);

                    // The DescriptionAttribute fallback registers only zh_CN; a member with
                    // neither attribute gets an empty string, which the lookups treat as not
                    // found.
                    daAttr = arr.Length > 0 ? (DescriptionAttribute)arr[0] : null;
                    AddResultCodeLang(type, f.Name, LangCode.zh_CN, daAttr != null ? daAttr.Description : "");
                }
            }
        }

        #endregion 私有方法

        #region IResultCodesContainer implications

        /// <summary>
        /// 默认语言，默认为 zh-cn
        /// </summary>
        public static LangCode DefaultLang { get; set; } = LangCode.zh_CN;

        /// <summary>
        /// 格式化结果枚举代码的具体文本
        /// </summary>
        /// <param name="code">结果枚举代码</param>
        /// <param name="lang">语言</param>
        /// <param name="args">文本格式化参数</param>
        /// <returns>对应语言下的文本</returns>
        internal static string FormatResultCodeText<T>(T code, LangCode lang = LangCode.zh_CN, params object?[]? args) where T : Enum
        {
            // The key uses the member name from ToString(), so a value with no named member yields
            // a key that is not in the cache.
            return FormatResultCodeText(typeof(T), code.ToString(), lang, args);
        }

        /// <summary>
        /// 格式化结果枚举代码的具体文本
        /// </summary>
        /// <param name="type">类型</param>
        /// <param name="code">枚举项名称</param>
        /// <param name="lang">语言</param>
        /// <param name="args">文本格式化参数</param>
        /// <returns>对应语言下的文本</returns>
        internal static string FormatResultCodeText(Type type, string code, LangCode lang = LangCode.zh_CN, params object?[]? args)
        {
            // Loads the type's attribute texts first so the dictionary check below can find them.
            AddResultCodeEnum(type);

            // Default is the only value replaced by DefaultLang. Any other language is used as it
            // is.
            if (lang == LangCode.Default)
                lang = DefaultLang;

            var argList = new List<string>();

            // Collects each rendered argument followed by a space inside brackets, e.g. args (5,
            // null) give "[5 null ]"; it is only read in the catch block.
            var sbPleft = new StringBuilder();
            sbPleft.Append("[");

            // 构建格式化参数
            if (args != null)
            {
                string x;
                foreach (var arg in args)
                {
                    // Null becomes the word "null", DateTime uses a fixed "yyyy-MM-dd HH:mm:ss"
                    // pattern, and anything else uses ToString().
                    if (arg is null)
                        x = "null";
                    else if (arg is DateTime)
                        x = ((DateTime)arg).ToString("yyyy-MM-dd HH:mm:ss");
                    else
                        x = arg.ToString() ?? "";
                    sbPleft.Append(x + " ");
                    // Leading and trailing commas, periods and exclamation marks (ASCII and
                    // full-width) are trimmed before formatting, e.g. "done." becomes "done" while
                    // "a,b" stays as is.
                    argList.Add(x.Trim(new char[] { ',', '.', '，', '。', '!', '!' }));
                }
            }
            sbPleft.Append("]");

            var key = type.FullName + "." + code + "_" + lang.ToString();
            string srctext = "";
            string dsttext = "";
            try
            {
                if (_errorCodeLangs.ContainsKey(key))
                {
                    srctext = _errorCodeLangs[key];
                    // string.Format throws FormatException when the text has a placeholder index
                    // beyond the argument count; the catch below then leaves dsttext empty.
                    dsttext = string.Format(srctext, argList.ToArray());
                }
                else
                {
                    // 如果配置了语言服务，则尝试从语言服务中找
                    var lngSvc = ServicesContainer.GetService<ILangService>();
                    // Text found by the language service is cached through AddResultCodeLang, so
                    // later calls for the same key are served from the dictionary.
                    if (lngSvc is not null)
                    {
                        srctext = lngSvc.GetEnumText(type, code, lang);
                        if (!string.IsNullOrEmpty(srctext))
                        {
                            AddResultCodeLang(type, code, lang, srctext);
                            dsttext = string.Format(srctext, argList.ToArray());
                        }
                    }
                }

                // 如果还没找到，则退回到中文（保底）
                if (string.IsNullOrEmpty(dsttext))
                {
                    // Retries once in zh_CN; the inner call cannot recurse again, so a member with
                    // no zh_CN text yields an empty string.
                    if (lang != LangCode.zh_CN)
                    {
                        dsttext = FormatResultCodeText(type, code, LangCode.zh_CN, args);
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is logged with MetaCodes.S131, the member name and the exception
                // text, and the method still returns whatever dsttext held, usually "".
                srctext += Environment.NewLine + sbPleft.ToString();
                ServicesContainer.GetService<ILogService>().Error(MetaCodes.S131, new string[] { code.ToString(), ex.ToString() });
            }

            return dsttext;
        }

        /// <summary>
        /// 结果枚举代码的文本（不格式化），找不到时退回到中文
        /// </summary>
        internal static string GetResultCodeText(Type type, string code, LangCode lang)
        {
            // Same key and fallback as FormatResultCodeText, but without argument formatting and
            // without the language service.
            AddResultCodeEnum(type);
            if (lang == LangCode.Default)
                lang = DefaultLang;
            // TryGetValue leaves text null when the key is absent, so a member missing in zh_CN as
            // well returns null.
            _errorCodeLangs.TryGetValue(type.FullName + "." + code + "_" + lang.ToString(), out var text);
            return string.IsNullOrEmpty(text) && lang != LangCode.zh_CN ? GetResultCodeText(type, code, LangCode.zh_CN) : text;
        }

        #endregion IResultCodesContainer implications

        #region Enums

        /// <summary>
        /// 初始化一个枚举类型的信息（根据枚举类型的签名缓存）
        /// </summary>
        /// <typeparam name="T">枚举类型</typeparam>
        /// <param name="lang">语言</param>
        public static void InitialEnum<T>(LangCode lang = LangCode.zh_CN) where T : struct
        {
            // Passes typeof(T); the struct constraint admits non-enum types, which the overload
            // ignores.
            InitialEnum(typeof(T), lang);
        }

        /// <summary>
        /// 初始化一个枚举类型的信息（根据枚举类型的签名缓存）
        /// </summary>
        /// <param name="type">枚举类型</param>
        /// <param name="lang">语言</param>
        public static void InitialEnum(Type type, LangCode lang = LangCode.zh_CN)
        {
            // 校验类型是否为空，若为空不能初始化
            if (type == null)
                return;

            // 确认包含枚举
            if (!type.IsEnum)
                return;

            // Lower-casing the key lets GetEnumType(string) match type names case-insensitively.
            var key = type.FullName.ToLower();
            // 若没有缓存
            if (!_enum_cache.ContainsKey(key))
            {
                // 因性能太低，启用线程加载。
                System.Threading.Thread thread = new System.Threading.Thread(
                    delegate ()
                    {
                        try
                        {
                            // EnumType construction runs off the caller's thread, so lookups made
                            // right after this call may still return null; repeated calls before
                            // it finishes can start several threads, TryAdd keeps the first
                            // result, and a failed construction is swallowed, leaving the type
                            // uncached so a later call tries again.
                            _enum_cache.TryAdd(key, new EnumType(type, lang));
                        }
                        catch { }
                    });
                thread.Start();// 启动线程
            }
        }

        /// <summary>
        /// 通过枚举类型返回一个结果集
        /// </summary>
        /// <typeparam name="T">枚举类型</typeparam>
        /// <returns>枚举值、编码、描述</returns>
        public static EnumTypeItem[]? GetEnumItems<T>() where T : struct
        {
            // Returns null for non-enum types and for enums InitialEnum has not yet cached.
            return GetEnumItems(typeof(T));
        }

        /// <summary>
        /// 通过枚举类型返回一个结果集
        /// </summary>
        /// <param name="type">枚举类型</param>
        /// <returns>枚举值、编码、描述</returns>
        public static EnumTypeItem[]? GetEnumItems(Type type)
        {
            // 不是枚举退出
            if (!type.IsEnum)
                return null;

            // 获取类型
            var et = GetEnumType(type);
            // 无结果退出
            if (et == null)
                return null;

            // 结果集
            EnumTypeItem[] items = new EnumTypeItem[et.Items.Length];
            // Returns a new array, so replacing elements in the result leaves the cached Items
            // array unchanged.
            et.Items.CopyTo(items, 0);
            return items;
        }

        /// <summary>
        /// 通过枚举类型和枚举值返回一个描述信息
        /// </summary>
        /// <typeparam name="T">枚举类型</typeparam>
        /// <param name="value">枚举值</param>
        /// <param name="lang">语言</param>
        /// <returns>枚举值、编码、描述</returns>
        public static EnumTypeItem? GetEnumItem<T>(T value, LangCode lang = LangCode.zh_CN) where T : struct
        {
            // 获取类型
            var et = GetEnumType(typeof(T));
            // Looks the item up by the value's ToString() form, which for an enum is the member
            // name.
            if (et != null)
                return et.GetEnumItem(value.ToString(), lang);

            return null;
        }

        /// <summary>
        /// 通过枚举类型和枚举值返回一个描述信息
        /// </summary>
        /// <param name="type">枚举类型</param>
        /// <param name="value">枚举值</param>
        /// <param name="lang">语言</param>
        /// <returns>枚举值、编码、描述</returns>
        public static EnumTypeItem? GetEnumItem(Type type, string value, LangCode lang = LangCode.zh_CN)
        {
            // 获取类型
            var et = GetEnumType(type);
            if (et != null)
                return et.GetEnumItem(value, lang);

            return null;
        }

        /// <summary>
        /// 通过枚举类型返回一个枚举结构
        /// </summary>
        /// <param name="typeName">类型名称</param>
        /// <param name="lang">语言</param>
        /// <returns>EnumType</returns>
        public static EnumType? GetEnumType(string typeName, LangCode lang = LangCode.zh_CN)
        {
            // Reads only the cache filled by InitialEnum; nothing is built here on a miss.
            string key = typeName.ToLower();
            if (_enum_cache.ContainsKey(key)) // 校验type是否在 _enum_cache
                return _enum_cache[key];
            else
                return null;
        }

        /// <summary>
        /// 通过枚举类型返回一个枚举结构
        /// </summary>
        /// <param name="type">枚举类型</param>
        /// <param name="lang">语言</param>
        /// <returns>EnumType</returns>
        public static EnumType? GetEnumType(Type type, LangCode lang = LangCode.zh_CN)
        {
            if (type == null)
                return null;

            // 是否包含枚举
            if (!type.IsEnum)
                return null;

            // Matches the lower-cased full name used as the cache key in InitialEnum.
            return GetEnumType(type.FullName, lang);
        }

        /// <summary>
        /// 返回所有类型的描述
        /// </summary>
        /// <returns>已缓存的枚举结构</returns>
        public static EnumType[] GetEnumTypes()
        {
            // Returns a snapshot of the EnumType objects stored so far; types still being built on
            // a background thread are absent.
            return _enum_cache.Values.ToArray();
        }

        #endregion Enums

        #region Info

        /// <summary>
        /// Builds one row per cached text key, pairing the "FullName.member_lang" key with its
        /// stored text.
        /// </summary>
        public static DataTable GetMonitorInfo()
        {
            DataTable dt = new DataTable();
            dt.Columns.AddRange(new DataColumn[] { 
                new DataColumn("FullName"), // 全名
                new DataColumn("Text")});  // 文本

            // No code here removes keys, so the indexer lookup for each enumerated key finds its
            // entry.
            foreach (var key in _errorCodeLangs.Keys)
            {
                dt.Rows.Add(key, _errorCodeLangs[key]);
            }

            return dt;
        }

        #endregion Info
    }
}
