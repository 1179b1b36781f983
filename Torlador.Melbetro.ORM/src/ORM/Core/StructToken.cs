/*
 * Splits a token of the form Prefix:Key|Description into its three parts. Parse is the only way to
 * get an instance, because both constructors are private. CheckStructToken only tests the
 * positions of the separators and does not use Parse.
 */
using System;
using System.Text.Json;
using System.Xml.Serialization;

namespace Torlador.Melbetro.ORM.Core
{
    /// <summary>
    /// 结构型令牌
    /// </summary>
    public class StructToken
    {
        /// <summary>
        /// 有效成员前缀
        /// </summary>
        public string? Prefix { get; private set; }


        /// <summary>
        /// 有效成员主Token
        /// </summary>
        public string? Key { get; private set; }


        /// <summary>
        /// 描述
        /// </summary>
        public string? Description { get; private set; }


        /// <summary>
        /// Used only for null or empty input; it leaves all three properties null.
        /// </summary>
        private StructToken()
        {

        }


        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="prefix">有效成员前缀</param>
        /// <param name="key">成员key</param>
        /// <param name="desc">key描述</param>
        private StructToken(string prefix, string key, string desc)
        {
            Prefix = prefix;

            Key = key;

            Description = desc;
        }


        /// <summary>
        /// 解析结构化字符标记
        /// </summary>
        /// <param name="structToken">结构型令牌字符串</param>
        /// <returns>返回一个结构型令牌实例</returns>
        public static StructToken Parse(string? structToken)
        {
            if (string.IsNullOrEmpty(structToken))
            {
                // A null or empty input gives an instance whose Prefix, Key and Description are
                // null, not empty strings.
                return new StructToken();
            }

            // Only the first ':' and the first '|' are used; later ones stay inside the key or
            // description.
            var indexPrefix = structToken.IndexOf(':');
            var indexDesc = structToken.IndexOf('|');

            var prefix = "";
            var key = "";
            var desc = "";

            // With neither separator, the whole string is the key; for example, "Dept" gives key
            // "Dept", with empty prefix and description.
            if (indexPrefix < 0 && indexDesc < 0)
            {
                key = structToken;
            }
            else if (indexPrefix >= 0 && indexDesc > indexPrefix)
            {
                prefix = structToken.Substring(0, indexPrefix);
                // Example: "ORG:Dept|Department" gives prefix "ORG", key "Dept" and description
                // "Department". If '|' comes before ':', the token is parsed as having no prefix
                // below.
                key = structToken.Substring(indexPrefix + 1, indexDesc - indexPrefix - 1);
                desc = structToken.Substring(indexDesc + 1);
            }

            // With '|' present and ':' absent or after it, the prefix stays empty. For example,
            // "A|B:C" gives key "A" and description "B:C".
            if ((indexPrefix < 0 || indexPrefix > indexDesc) && indexDesc >= 0)
            {
                key = structToken.Substring(0, indexDesc);
                desc = structToken.Substring(indexDesc + 1);
            }

            // With only ':' present, there is no description. For example, "ORG:a:b" gives prefix
            // "ORG" and key "a:b".
            if (indexPrefix >= 0 && indexDesc < 0)
            {
                prefix = structToken.Substring(0, indexPrefix);
                key = structToken.Substring(indexPrefix + 1);
            }
            return new StructToken(prefix, key, desc);
        }
        

        /// <summary>
        /// 根据结构性令牌格式检查token。
        /// 结构型令牌格式为：Prefix:Token|Description
        /// 其中:Prefix为令牌前缀。|Description为令牌描述。
        /// </summary>
        /// <param name="structToken">结构化字符串</param>
        /// <returns>符合结构化格式返回true，否则返回false</returns>
        public static bool CheckStructToken(string structToken)
        {
            var indexPrefix = structToken.IndexOf(':');
            var indexDesc = structToken.IndexOf('|');

            // Both separators must be present and neither may be at position 0, in any order. So
            // "Dept" and ":Dept|x" fail, while "A|B:C" passes even though Parse reads it without a
            // prefix. A null argument throws NullReferenceException.
            return indexPrefix > 0 && indexDesc > 0;
        }
    }
}
