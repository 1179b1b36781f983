using System.Collections;
using System.Globalization;

namespace Torlador.Melbetro.Helpers
{
    /// <summary>
    /// PHP serialize()/unserialize() 格式的序列化器
    /// <para>null → N; bool → b; integers → i; floating point → d; string → s (length in UTF-8
    /// bytes); dictionaries, lists and other objects (public readable properties) → a.
    /// Deserialize gives arrays and objects as Dictionary&lt;object, object&gt;.</para>
    /// </summary>
    public class PHPSerializer
    {
        /// <summary>
        /// 序列化为PHP字符串
        /// </summary>
        public string Serialize(object obj)
        {
            var sb = new StringBuilder();
            Write(sb, obj);
            return sb.ToString();
        }

        /// <summary>
        /// 反序列化PHP字符串
        /// </summary>
        public object Deserialize(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return null;
            }
            var bytes = Encoding.UTF8.GetBytes(str);
            int pos = 0;
            return Read(bytes, ref pos);
        }

        private static void Write(StringBuilder sb, object obj)
        {
            switch (obj)
            {
                case null:
                    sb.Append("N;");
                    return;
                case bool b:
                    sb.Append("b:").Append(b ? 1 : 0).Append(';');
                    return;
                case sbyte or byte or short or ushort or int or uint or long or ulong:
                    sb.Append("i:").Append(Convert.ToString(obj, CultureInfo.InvariantCulture)).Append(';');
                    return;
                case float or double or decimal:
                    sb.Append("d:").Append(Convert.ToString(obj, CultureInfo.InvariantCulture)).Append(';');
                    return;
                case Enum e:
                    sb.Append("i:").Append(Convert.ToInt64(e)).Append(';');
                    return;
                case string or char or DateTime or Guid:
                    var s = obj is DateTime dt ? dt.ToString("yyyy-MM-dd HH:mm:ss") : obj.ToString();
                    sb.Append("s:").Append(Encoding.UTF8.GetByteCount(s)).Append(":\"").Append(s).Append("\";");
                    return;
                case IDictionary dic:
                    sb.Append("a:").Append(dic.Count).Append(":{");
                    foreach (DictionaryEntry item in dic)
                    {
                        Write(sb, item.Key is int || item.Key is long ? item.Key : item.Key.ToString());
                        Write(sb, item.Value);
                    }
                    sb.Append('}');
                    return;
                case IEnumerable list:
                    var items = list.Cast<object>().ToArray();
                    sb.Append("a:").Append(items.Length).Append(":{");
                    for (int i = 0; i < items.Length; i++)
                    {
                        Write(sb, i);
                        Write(sb, items[i]);
                    }
                    sb.Append('}');
                    return;
                default:
                    var props = obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToArray();
                    sb.Append("a:").Append(props.Length).Append(":{");
                    foreach (var p in props)
                    {
                        Write(sb, p.Name);
                        Write(sb, p.GetValue(obj));
                    }
                    sb.Append('}');
                    return;
            }
        }

        private static object Read(byte[] s, ref int pos)
        {
            char type = (char)s[pos];
            switch (type)
            {
                case 'N':
                    pos += 2;
                    return null;
                case 'b':
                    return ReadUntil(s, ref pos, 2, ';') == "1";
                case 'i':
                    var i = ReadUntil(s, ref pos, 2, ';');
                    return int.TryParse(i, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : long.Parse(i, CultureInfo.InvariantCulture);
                case 'd':
                    var d = ReadUntil(s, ref pos, 2, ';');
                    return d switch { "INF" => double.PositiveInfinity, "-INF" => double.NegativeInfinity, "NAN" => double.NaN, _ => double.Parse(d, CultureInfo.InvariantCulture) };
                case 's':
                    int len = int.Parse(ReadUntil(s, ref pos, 2, ':'));
                    var str = Encoding.UTF8.GetString(s, pos + 1, len);
                    pos += len + 3;
                    return str;
                case 'a':
                    return ReadArray(s, ref pos, 2);
                case 'O':
                    int nameLen = int.Parse(ReadUntil(s, ref pos, 2, ':'));
                    pos += nameLen + 3;
                    return ReadArray(s, ref pos, 0);
                default:
                    throw new FormatException($"PHP序列化格式错误：位置{pos}的类型'{type}'无法识别");
            }
        }

        private static Dictionary<object, object> ReadArray(byte[] s, ref int pos, int skip)
        {
            int count = int.Parse(ReadUntil(s, ref pos, skip, ':'));
            pos++; // '{'
            var result = new Dictionary<object, object>();
            for (int i = 0; i < count; i++)
            {
                var key = Read(s, ref pos);
                result[key] = Read(s, ref pos);
            }
            pos++; // '}'
            return result;
        }

        private static string ReadUntil(byte[] s, ref int pos, int skip, char end)
        {
            int start = pos + skip;
            int stop = Array.IndexOf(s, (byte)end, start);
            pos = stop + 1;
            return Encoding.ASCII.GetString(s, start, stop - start);
        }
    }
}
