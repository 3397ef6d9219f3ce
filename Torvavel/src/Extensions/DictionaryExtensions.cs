/*
 * Lookup helpers for IDictionary that return a fallback, or insert one, when the key is absent.
 */
using System;
using System.Collections.Generic;

namespace Torvavel.Extensions
{
    public static class DictionaryExtensions
    {
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue defaultValue = default(TValue))
        {
            TValue value;
            return dict.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, Func<TValue> factory)
        {
            TValue value;
            // The factory runs only when the key is missing; its value is stored and returned, so
            // later calls get that same stored value.
            if (!dict.TryGetValue(key, out value))
                dict[key] = value = factory();
            return value;
        }

        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue defaultValue)
        {
            return dict.GetOrAdd(key, () => defaultValue);
        }
    }
}
