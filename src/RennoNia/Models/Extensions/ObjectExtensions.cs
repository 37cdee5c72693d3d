/*
 * Converts a loosely typed value, such as a boxed field or a string, to a requested type T. It
 * returns default(T) for null and unwraps Nullable targets before converting.
 */
using System;

namespace RennoNia.Models.Extensions
{
    public static class ObjectExtensions
    {
        public static T GetValue<T>(this object value)
        {
            if (value != null)
            {
                var type = typeof(T);
                var underlyingType = Nullable.GetUnderlyingType(type);
                if (value.GetType() == type)
                {
                    return (T)value;
                }
                // A Nullable target converts to its underlying type, so "42" to int? gives 42.
                // Convert.ChangeType uses the current culture and throws on values it cannot
                // convert.
                if (underlyingType != null)
                {
                    return (T)Convert.ChangeType(value, underlyingType);
                }
                return (T)Convert.ChangeType(value, type);
            }
            return default(T);
        }

        public static T GetValue<T>(this string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return GetValue<T>((object)value);
            }
            // An empty input stays empty only when T is string; other targets get default(T), so
            // "" gives null for int? and 0 for int.
            if (typeof(T) == typeof(string))
            {
                return (T)((object)value);
            }
            return default(T);
        }
    }
}
