using System.IO.Compression;
using System.IO.Hashing;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.Helpers
{
    /// <summary>
    /// 字符串帮助类
    /// </summary>
    public static class StringHelper
    {
        private const string Base26Chars = "abcdefghijklmnopqrstuvwxyz";
        private const string Base62Chars = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>
        /// SHA256（小写十六进制）
        /// </summary>
        public static string GetSHA256(string str)
        {
            return Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(str ?? "")));
        }

        /// <summary>
        /// xxHash3（64位），UTF-8编码
        /// </summary>
        public static ulong GetXxHash3(string str)
        {
            return XxHash3.HashToUInt64(Encoding.UTF8.GetBytes(str ?? ""));
        }

        /// <summary>
        /// xxHash32，UTF-8编码
        /// </summary>
        public static uint GetXxHash32(string str)
        {
            return XxHash32.HashToUInt32(Encoding.UTF8.GetBytes(str ?? ""));
        }

        /// <summary>
        /// 按格式类型（Value特性中的格式）输出日期时间
        /// </summary>
        public static string GetFormatTimeString(DateTime time, DateTimeFormatType formatType)
        {
            return time.ToString(formatType.GetValue());
        }

        /// <summary>
        /// 按字符串格式类型转换
        /// </summary>
        public static string GetFormatString(string str, StringFormatType formatType)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            switch (formatType)
            {
                case StringFormatType.Lower:
                    return str.ToLower();
                case StringFormatType.Upper:
                    return str.ToUpper();
                case StringFormatType.FirstLower:
                    return char.ToLower(str[0]) + str.Substring(1);
                case StringFormatType.FirstUpper:
                    return char.ToUpper(str[0]) + str.Substring(1);
                case StringFormatType.RemoveLineAndFirstLower:
                    var s = CHConvert(str);
                    return s.Length == 0 ? s : char.ToLower(s[0]) + s.Substring(1);
                case StringFormatType.RemoveLineAndFirstUpper:
                    return CHConvert(str);
                default:
                    return str;
            }
        }

        /// <summary>
        /// 命名转换：
        /// <para>无分隔符时，下划线命名转为首字母大写的驼峰命名（log_p_entry → LogPEntry）</para>
        /// <para>有分隔符时，驼峰命名转为小写并以分隔符连接（UserName → user_name）</para>
        /// </summary>
        public static string CHConvert(string str, string separator = "")
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            var sb = new StringBuilder();
            if (string.IsNullOrEmpty(separator))
            {
                foreach (var part in str.Split(new[] { '_', '-', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    sb.Append(char.ToUpper(part[0])).Append(part.Substring(1));
                }
                return sb.ToString();
            }
            for (int i = 0; i < str.Length; i++)
            {
                var c = str[i];
                if (char.IsUpper(c))
                {
                    // A word starts at an upper-case letter after a lower-case letter or digit, or
                    // at the last capital of a run followed by a lower-case letter (HTTPServer → http_server).
                    bool start = i > 0 && (char.IsLower(str[i - 1]) || char.IsDigit(str[i - 1])
                        || (char.IsUpper(str[i - 1]) && i + 1 < str.Length && char.IsLower(str[i + 1])));
                    if (start && !sb.ToString().EndsWith(separator))
                    {
                        sb.Append(separator);
                    }
                    sb.Append(char.ToLower(c));
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 仅保留ASCII字符
        /// </summary>
        public static string AsciiFilter(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            return new string(str.Where(c => c < 128).ToArray());
        }

        /// <summary>
        /// 以26个小写字母表示的数值（0 → a）
        /// </summary>
        public static string ToBase26(ulong value)
        {
            return ToBase(value, Base26Chars);
        }

        /// <summary>
        /// 以26个小写字母表示的数值（负数取绝对值）
        /// </summary>
        public static string ToBase26(long value)
        {
            return ToBase(value < 0 ? (ulong)(-(value + 1)) + 1 : (ulong)value, Base26Chars);
        }

        /// <summary>
        /// 以0-9a-zA-Z表示的数值
        /// </summary>
        public static string ToBase62(ulong value)
        {
            return ToBase(value, Base62Chars);
        }

        private static string ToBase(ulong value, string chars)
        {
            var n = (ulong)chars.Length;
            var sb = new StringBuilder();
            do
            {
                sb.Insert(0, chars[(int)(value % n)]);
                value /= n;
            } while (value > 0);
            return sb.ToString();
        }

        /// <summary>
        /// 随机字符串
        /// </summary>
        /// <param name="length">长度</param>
        /// <param name="useNum">包含数字</param>
        /// <param name="useLow">包含小写字母</param>
        /// <param name="useUpp">包含大写字母</param>
        /// <param name="useSpe">包含特殊字符</param>
        /// <param name="custom">自定义的字符</param>
        public static string GetRandomString(int length, bool useNum = true, bool useLow = true, bool useUpp = true, bool useSpe = false, string custom = "")
        {
            var chars = custom ?? "";
            if (useNum) chars += "0123456789";
            if (useLow) chars += "abcdefghijklmnopqrstuvwxyz";
            if (useUpp) chars += "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            if (useSpe) chars += "!\"#$%&'()*+,-./:;<=>?@[\\]^_`{|}~";
            if (chars.Length == 0 || length <= 0)
            {
                return "";
            }
            return RandomNumberGenerator.GetString(chars, length);
        }

        /// <summary>
        /// 是否为Base64字符串
        /// </summary>
        public static bool IsBase64(string str)
        {
            if (string.IsNullOrEmpty(str) || str.Length % 4 != 0 || str.Any(char.IsWhiteSpace))
            {
                return false;
            }
            return Convert.TryFromBase64String(str, new byte[str.Length], out _);
        }

        /// <summary>
        /// 是否为整数（可带正负号，不限长度）
        /// </summary>
        public static bool IsInt(string str)
        {
            return !string.IsNullOrEmpty(str) && Regex.IsMatch(str, @"^[+-]?\d+$");
        }

        /// <summary>
        /// 是否为http(s)地址（015 HttpRequestTimerProvider以扩展方法调用）
        /// </summary>
        public static bool IsUrl(this string str)
        {
            return Uri.TryCreate(str, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// 合并字符串数组（逗号分隔）
        /// </summary>
        public static string MergeString(string[] list)
        {
            return list == null ? "" : string.Join(",", list);
        }

        /// <summary>
        /// 将\uXXXX转义还原为字符
        /// </summary>
        public static string Deunicode(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            return Regex.Replace(str, @"\\u([0-9a-fA-F]{4})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
        }

        /// <summary>
        /// 字节转为十六进制字符串
        /// </summary>
        public static string ToHex(byte[] data)
        {
            return data == null ? "" : Convert.ToHexString(data);
        }

        /// <summary>
        /// 十六进制字符串转为字节
        /// </summary>
        public static byte[] UnHex(string hex)
        {
            return string.IsNullOrEmpty(hex) ? Array.Empty<byte>() : Convert.FromHexString(hex);
        }

        /// <summary>
        /// GZip压缩，返回Base64字符串
        /// </summary>
        public static string GZipCompressString(string str, Encoding encoding)
        {
            var bytes = (encoding ?? Encoding.UTF8).GetBytes(str ?? "");
            using var ms = new MemoryStream();
            using (var gzip = new GZipStream(ms, CompressionMode.Compress))
            {
                gzip.Write(bytes, 0, bytes.Length);
            }
            return Convert.ToBase64String(ms.ToArray());
        }

        /// <summary>
        /// 解压GZipCompressString生成的Base64字符串
        /// </summary>
        public static string GZipDecompress(this string str, Encoding encoding)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            using var input = new MemoryStream(Convert.FromBase64String(str));
            using var gzip = new GZipStream(input, CompressionMode.Decompress);
            using var output = new MemoryStream();
            gzip.CopyTo(output);
            return (encoding ?? Encoding.UTF8).GetString(output.ToArray());
        }
    }
}
