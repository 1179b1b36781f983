// net48 only: the newer BCL members that 013's src/ calls and .NET Framework 4.8 lacks, doing what they do on net10.0.
global using Torlador.Melbetro.Net48;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace Torlador.Melbetro.Net48
{
    internal static class Net48Extensions
    {
        public static bool TryAdd<TKey, TValue>(this Dictionary<TKey, TValue> dic, TKey key, TValue value)
        {
            if (dic.ContainsKey(key)) return false;
            dic.Add(key, value);
            return true;
        }

        public static bool Remove<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dic, TKey key, out TValue value) => dic.TryRemove(key, out value);

        public static TValue GetValueOrDefault<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dic, TKey key) => dic.TryGetValue(key, out var value) ? value : default;

        /// <summary>Removes the key only while it still holds the given value (atomic, as on net10.0).</summary>
        public static bool TryRemove<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dic, KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)dic).Remove(item);

        public static void Clear<T>(this ConcurrentQueue<T> queue)
        {
            while (queue.TryDequeue(out _)) { }
        }

        public static string[] Split(this string str, char separator, StringSplitOptions options) => str.Split(new[] { separator }, options);

        public static Task WriteAsync(this Stream stream, ReadOnlyMemory<byte> buffer, CancellationToken cancellationToken = default)
        {
            if (MemoryMarshal.TryGetArray(buffer, out var segment))
            {
                return stream.WriteAsync(segment.Array, segment.Offset, segment.Count, cancellationToken);
            }
            var array = buffer.ToArray();
            return stream.WriteAsync(array, 0, array.Length, cancellationToken);
        }

        public static Task<byte[]> ReadAsByteArrayAsync(this HttpContent content, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return content.ReadAsByteArrayAsync();
        }

        extension(IPAddress address)
        {
            /// <summary>fc00::/7</summary>
            public bool IsIPv6UniqueLocal => address.AddressFamily == AddressFamily.InterNetworkV6 && (address.GetAddressBytes()[0] & 0xFE) == 0xFC;
        }

        extension(string)
        {
            public static string Join<T>(char separator, IEnumerable<T> values) => string.Join(separator.ToString(), values);
        }

        extension(Environment)
        {
            public static int ProcessId => Process.GetCurrentProcess().Id;
            public static string ProcessPath => Process.GetCurrentProcess().MainModule?.FileName;
        }

        extension(File)
        {
            public static async Task AppendAllTextAsync(string path, string contents)
            {
                using (var writer = new StreamWriter(path, true))
                {
                    await writer.WriteAsync(contents);
                }
            }
        }

        extension(System.Reflection.BindingFlags)
        {
            // .NET Framework has no such flag and wraps what the invoked method throws in a TargetInvocationException
            public static System.Reflection.BindingFlags DoNotWrapExceptions => System.Reflection.BindingFlags.Default;
        }

        extension(SHA256)
        {
            public static byte[] HashData(byte[] source)
            {
                using (var sha = SHA256.Create()) return sha.ComputeHash(source);
            }
        }

        extension(RandomNumberGenerator)
        {
            /// <summary>A string of the given length, each char drawn uniformly from choices.</summary>
            public static string GetString(string choices, int length)
            {
                if (string.IsNullOrEmpty(choices)) throw new ArgumentException("choices is empty", nameof(choices));
                if (length < 0) throw new ArgumentOutOfRangeException(nameof(length));
                var result = new char[length];
                var bytes = new byte[4];
                using (var rng = RandomNumberGenerator.Create())
                {
                    // rejection sampling keeps every choice equally likely
                    uint limit = uint.MaxValue - uint.MaxValue % (uint)choices.Length;
                    for (int i = 0; i < length; i++)
                    {
                        uint n;
                        do
                        {
                            rng.GetBytes(bytes);
                            n = BitConverter.ToUInt32(bytes, 0);
                        } while (n >= limit);
                        result[i] = choices[(int)(n % (uint)choices.Length)];
                    }
                }
                return new string(result);
            }
        }

        extension(Convert)
        {
            public static string ToHexString(byte[] data) => BitConverter.ToString(data).Replace("-", "");

            public static string ToHexStringLower(byte[] data) => Convert.ToHexString(data).ToLowerInvariant();

            public static byte[] FromHexString(string hex)
            {
                if (hex.Length % 2 != 0) throw new FormatException("The input is not a valid hex string as its length is not a multiple of 2.");
                var result = new byte[hex.Length / 2];
                for (int i = 0; i < result.Length; i++)
                {
                    if (!Uri.IsHexDigit(hex[2 * i]) || !Uri.IsHexDigit(hex[2 * i + 1])) throw new FormatException("The input is not a valid hex string as it contains a non-hex character.");
                    result[i] = (byte)(Uri.FromHex(hex[2 * i]) * 16 + Uri.FromHex(hex[2 * i + 1]));
                }
                return result;
            }

            public static bool TryFromBase64String(string s, Span<byte> bytes, out int bytesWritten)
            {
                bytesWritten = 0;
                byte[] decoded;
                try
                {
                    decoded = Convert.FromBase64String(s);
                }
                catch (FormatException)
                {
                    return false;
                }
                if (decoded.Length > bytes.Length) return false;
                decoded.CopyTo(bytes);
                bytesWritten = decoded.Length;
                return true;
            }
        }
    }

    /// <summary>net10.0's System.Net.IPNetwork: an address and a prefix length (CIDR), parsed and matched the same way.</summary>
    internal readonly struct IPNetwork
    {
        public IPAddress BaseAddress { get; }
        public int PrefixLength { get; }

        public IPNetwork(IPAddress baseAddress, int prefixLength)
        {
            BaseAddress = baseAddress;
            PrefixLength = prefixLength;
        }

        /// <summary>false for a bad address or prefix; bits past the prefix are cleared (192.168.1.1/24 is 192.168.1.0/24), as on net10.0</summary>
        public static bool TryParse(string s, out IPNetwork result)
        {
            result = default;
            int slash = s?.IndexOf('/') ?? -1;
            if (slash < 0 || !IPAddress.TryParse(s.Substring(0, slash), out var address)
                || !int.TryParse(s.Substring(slash + 1), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out var prefix))
            {
                return false;
            }
            var bytes = address.GetAddressBytes();
            if (prefix > bytes.Length * 8) return false;
            for (int i = prefix; i < bytes.Length * 8; i++)
            {
                bytes[i / 8] &= (byte)~(0x80 >> (i % 8));
            }
            result = new IPNetwork(new IPAddress(bytes), prefix);
            return true;
        }

        public bool Contains(IPAddress address)
        {
            if (address == null || BaseAddress == null || address.AddressFamily != BaseAddress.AddressFamily) return false;
            var a = address.GetAddressBytes();
            var b = BaseAddress.GetAddressBytes();
            for (int i = 0; i < PrefixLength; i++)
            {
                int mask = 0x80 >> (i % 8);
                if ((a[i / 8] & mask) != (b[i / 8] & mask)) return false;
            }
            return true;
        }
    }
}
