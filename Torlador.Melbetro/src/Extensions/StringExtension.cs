/*
 * Provides thin string wrappers over JsonHelper and StringHelper for JSON parsing, GZip to Base64
 * and back, and xxHash values. It also decodes URLs through HttpUtility and replaces placeholders
 * in URL templates.
 */
using Torlador.Melbetro.Helpers;

namespace Torlador.Melbetro.Extensions
{
    public static class StringExtension
    {
        /// <summary>
        /// 格式化JSON字符串为JsonObject
        /// </summary>
        public static Core.JsonObject FormatJsonString(this string jsonString)
        {
            return JsonHelper.FormatJsonString(jsonString);
        }
        /// <summary>
        /// GZip压缩，返回Base64字符串
        /// </summary>
        public static string GZipCompressString(this string str, Encoding encoding = null)
        {
            // A null encoding falls back to UTF-8.
            return StringHelper.GZipCompressString(str, encoding ?? Encoding.UTF8);
        }
        /// <summary>
        /// 解压GZipCompressString生成的Base64字符串
        /// </summary>
        public static string GZipDecompressString(this string str, Encoding encoding)
        {
            // No fallback is applied here: the encoding is passed on as given, so the caller must
            // choose the one used when compressing.
            return StringHelper.GZipDecompress(str, encoding);
        }
        /// <summary>
        /// xxHash64，对输入字符进行HASH计算
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static ulong GetXxHash3(this string str)
        {
            // Returns a 64-bit value, where GetXxHash32 returns 32 bits.
            return StringHelper.GetXxHash3(str);
        }
        /// <summary>
        /// xxHash32，对输入字符进行HASH计算
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static uint GetXxHash32(this string str)
        {
            return StringHelper.GetXxHash32(str);
        }
        /// <summary>
        /// URL解码（UTF-8）
        /// </summary>
        public static string UrlDecode(this string str)
        {
            // HttpUtility.UrlDecode decodes percent escapes as UTF-8 and turns + into a space.
            return System.Web.HttpUtility.UrlDecode(str);
        }
        /// <summary>
        /// 替换URL地址中的特定字符串
        /// 字符串例如"index.html?pageIndex={pageIndex}"
        /// </summary>
        /// <param name="urlFormat">URL地址，为避免问题，请将URL统一使用小写</param>
        /// <param name="paraName">要替换的占位符文本例如"pageIndex"</param>
        /// <param name="paraValue">具体要替换的参数值,结果为字符串如果为null则返回""</param>
        /// <returns>带有具体内容的URL地址</returns>
        public static string FormatUrl(this string urlFormat, string paraName, object paraValue)
        {
            // Both the template and the placeholder name are lowercased, so matching ignores case,
            // but the whole returned URL is lowercase except the inserted value.
            // List.html?Page={Page} with page and 3 gives list.html?page=3.
            string url = urlFormat.ToLower();
            string key = "{"+paraName.ToLower()+"}";
            // Replace substitutes every occurrence. A null value inserts an empty string, and
            // other values use their ToString.
            return url.Replace(key, $"{paraValue??""}");
        }
    }
}
