/*
 * Reads a dictionary entry converted to T, returning default(T) when the key is missing or its
 * value is null.
 */
namespace Torlador.Melbetro.Extensions
{
    public static class IDictionaryExtension
    {
        public static T? GetValue<T>(this IDictionary<string, object?> dictionary, string key)
        {
            object? value = null;
            if (!dictionary.TryGetValue(key, out value))
            {
                return default;
            }
            if (value == null)
            {
                return default;
            }
            // Conversion goes through ConvertTo, with default(T) passed as the fallback.
            return value.ConvertTo<T?>(default);
        }
    }
}
