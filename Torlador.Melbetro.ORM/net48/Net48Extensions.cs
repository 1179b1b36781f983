// net48 only: the newer string members that 008's src/ calls and .NET Framework 4.8 lacks, doing what they do on net10.0.
global using Torlador.Melbetro.ORM.Net48;

namespace Torlador.Melbetro.ORM.Net48
{
    internal static class Net48Extensions
    {
        public static bool StartsWith(this string str, char value) => str.Length != 0 && str[0] == value;

        extension(string)
        {
            public static string Join<T>(char separator, IEnumerable<T> values) => string.Join(separator.ToString(), values);
        }
    }
}
