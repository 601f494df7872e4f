using System;
using System.Collections.Generic;
using System.Globalization;

namespace ObnoNex.Utils
{
    /// <summary>
    /// Typed reads from the dictionaries that the JSON reader gives (numbers may come as any
    /// numeric type, dates and times as text, enums as names or numbers).
    /// </summary>
    public static class DictionaryExtensions
    {
        /// <summary>
        /// The value under key converted to T, or defaultValue when the key is missing, the value
        /// is null or it can not be converted.
        /// </summary>
        public static T TryGetValue<T>(this IDictionary<string, object> dictionary, string key, T defaultValue = default(T))
        {
            object value;
            if (dictionary == null || key == null || !dictionary.TryGetValue(key, out value) || value == null)
            {
                return defaultValue;
            }
            T result;
            return TryConvert(value, out result) ? result : defaultValue;
        }

        public static bool TryConvert<T>(object value, out T result)
        {
            result = default(T);
            if (value is T)
            {
                result = (T)value;
                return true;
            }
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            try
            {
                object converted;
                string text = value as string;
                if (type.IsEnum)
                {
                    converted = text != null ? Enum.Parse(type, text, true) : Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
                }
                else if (type == typeof(DateTime))
                {
                    converted = text != null ? DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) : new DateTime(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                }
                else if (type == typeof(TimeSpan))
                {
                    converted = text != null ? TimeSpan.Parse(text, CultureInfo.InvariantCulture) : new TimeSpan(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                }
                else if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                {
                    converted = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                }
                else
                {
                    return false;
                }
                result = (T)converted;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
